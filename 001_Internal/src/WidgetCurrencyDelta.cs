/*
 * Fills a single currency reward or change into an icon, an amount or VIP label, a festival marker
 * and, for VIPTime, a timer. It keeps the CurrencyDelta so show_flyoffs can later hand it to
 * FlyoffManager, so populate must run first.
 */
using System;
using UnityEngine;

public class WidgetCurrencyDelta : WidgetBase
{
	[SerializeField]
	private GameObject m_display_currency_festival;

	[SerializeField]
	private Transform m_flyoff_origin;

	[SerializeField]
	private UILabel m_label_amount;

	[SerializeField]
	private UILabel m_label_timer;

	[SerializeField]
	private UILabel m_label_vip;

	[SerializeField]
	private WidgetIcon2D m_widget_icon;

	[SerializeField]
	private bool m_convert_to_hours;

	[SerializeField]
	private bool m_show_name;

	private CurrencyDelta m_currency_delta;

	public void populate(RewardCurrency reward)
	{
		if (reward == null)
		{
			NGUITools.SetActive(this, state: false);
		}
		else
		{
			populate(reward.CurrencyDelta);
		}
	}

	/// <summary>
	/// A null delta hides the widget. The icon shows only if set_sprite succeeds, and the amount
	/// label is hidden while the VIP label is active.
	/// </summary>
	public void populate(CurrencyDelta currency_delta, bool has_vip = false)
	{
		m_currency_delta = currency_delta;
		if (m_currency_delta == null)
		{
			NGUITools.SetActive(this, state: false);
		}
		else
		{
			bool state = false;
			CurrencyType currencyType = m_currency_delta.CurrencyType;
			string sprite_name = SpriteHelper.get_sprite_name(currencyType);
			if (m_widget_icon != null)
			{
				state = m_widget_icon.set_sprite(sprite_name);
			}
			NGUITools.SetActive(this, state: true);
			NGUITools.SetActive(m_widget_icon, state);
			NGUITools.SetActive(m_label_vip, has_vip);
			NGUITools.SetActive(m_label_amount, m_label_vip == null || !ZooHelper.is_active(m_label_vip, false));
			NGUITools.SetActive(m_display_currency_festival, EnumHelper.is_currency_festival(currencyType));
			if (m_convert_to_hours && EnumHelper.is_currency_soft(currencyType))
			{
				// Expresses a soft amount as hours of maximum profit, with the divisor held at 1
				// or more. For example, 7200 at 1 per second gives 2 and the text "2 hrs", while 1
				// gives "1 hr".
				double hours = Math.Round(m_currency_delta.Amount / Math.Max(1.0, HabitatManager.get_max_profit_per_second(currencyType) * 3600.0));
				UIHelper.set_value(m_label_amount, string.Format("{0} hr{1}", hours.ToString("N0"), (!(hours > 1.0)) ? string.Empty : "s"));
			}
			else
			{
				UIHelper.set_value(m_label_amount, m_show_name ? StringHelper.build_string(m_currency_delta) : StringHelper.to_string(m_currency_delta.Amount, 2));
			}
			UIHelper.set_value(m_label_vip, m_currency_delta.Amount, 2);
			if (currencyType == CurrencyType.VIPTime)
			{
				// VIPTime amounts are treated as hours and converted to seconds for the timer.
				UIHelper.set_timer(m_label_timer, m_currency_delta.Amount * 3600.0);
			}
		}
	}

	public float show_flyoffs(float delay = 0f)
	{
		// The flyoff starts at the widget's own transform when no origin is assigned.
		return FlyoffManager.show_currency_flyoffs(this, m_currency_delta, delay, m_flyoff_origin ?? base.transform);
	}
}
