/*
 * Shows one localized unlock message for each flag set in a SystemType value, or hides the widget
 * when the value is Invalid. The nine flags are tested in a fixed order, and the phrase for each
 * match is added to a single label text on its own line.
 */
using System.Text;
using UnityEngine;

public class WidgetSystemUnlocked: WidgetBase 
{
	#region SerializeFields
	[SerializeField]
	UILabel			m_label_display;
	#endregion
	public void populate(SystemType system)
	{
		if (system == SystemType.Invalid)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		NGUITools.SetActive(this, true);
		StringBuilder sb = new StringBuilder(32);
		if (ZooHelper.has_flag((int)system, (int)SystemType.AnimalGacha))
		{
			// A newline goes in only before the second and later phrases. For example, AnimalGacha
			// plus Eggs gives exactly two lines, with no leading or trailing break.
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_GACHA_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.Eggs))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_EGGS_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.LuckyEvents))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_LUCKY_EVENTS_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.Perks))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_PERKS_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.ProductCandy))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_CANDY_SHOP_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.ProductCandyQueue))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_PRODUCT_CANDY_QUEUE_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.RandomCandy))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_RANDOM_CANDY_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.MergeCombo))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_MERGE_COMBO_UNLOCKED"));
		}
		if (ZooHelper.has_flag((int)system, (int)SystemType.HabitatUpgrade))
		{
			sb.Append(sb.Length > 0 ? "\n" : string.Empty);
			sb.Append(Localization.Get("PHRASE_HABITAT_UPGRADE_UNLOCKED"));
		}
		// If none of the listed flags is set, the widget stays active and the label is set to an
		// empty string.
		UIHelper.set_value(m_label_display, sb.ToString());
	}
}
