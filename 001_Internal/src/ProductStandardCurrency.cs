/*
 * Sells a fixed currency amount held in m_currency_delta, which also supplies CurrencyType and
 * IsCurrencySoft; these report Invalid or false when it is unset. finalize_purchase charges the
 * price, then adds Delta to the player's currency unless the purchase is a gift. After a
 * successful charge it runs the base flow in either case.
 */
using UnityEngine;

public abstract class ProductStandardCurrency : ProductStandard
{
	[SerializeField]
	private CurrencyDelta m_currency_delta;

	public override string ConfirmDescription_00
	{
		get
		{
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_GENERIC_00", new object[2]
			{
				m_display_name_localized,
				StringHelper.build_string(Price)
			});
		}
	}

	public override string ConfirmDescription_01
	{
		get
		{
			// The second line names what the player receives, built from CurrencyType and the
			// subclass's Amount.
			return Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_GENERIC_01", new object[1] { StringHelper.build_string(CurrencyType, Amount) });
		}
	}

	public override CurrencyType CurrencyType
	{
		get
		{
			if (m_currency_delta != null)
			{
				return m_currency_delta.CurrencyType;
			}
			return CurrencyType.Invalid;
		}
	}

	public CurrencyDelta Delta
	{
		get
		{
			return m_currency_delta;
		}
		protected set
		{
			m_currency_delta = value;
		}
	}

	public bool IsCurrencySoft
	{
		get
		{
			if (m_currency_delta != null)
			{
				return m_currency_delta.IsCurrencySoft;
			}
			return false;
		}
	}

	public override void finalize_purchase(params object[] args)
	{
		if (finalize_purchase_price(args))
		{
			PurchaseType enum_ = ZooHelper.get_enum(args, PurchaseType.Invalid);
			if (enum_ != PurchaseType.Gift)
			{
				CurrencyManager.add_amount(Delta);
			}
			base.finalize_purchase(args);
		}
	}
}
