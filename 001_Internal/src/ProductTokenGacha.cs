/*
 * Sells gacha tokens of the tier and amount held in Delta. The product is available once
 * AnimalGachaManager unlocks the gacha and is gated by its player level. localize_strings names
 * the product from the token tier and amount, then builds the confirmation title from that name.
 */
using System;

public class ProductTokenGacha : ProductStandardCurrency
{
	public override double Amount
	{
		get
		{
			return Delta.Amount;
		}
	}

	public override string ConfirmDescription_01
	{
		get
		{
			// Tokens have no second confirmation line, replacing the generic received-amount text.
			return string.Empty;
		}
	}

	public override CurrencySource CurrencySource
	{
		get
		{
			return CurrencySource.ProductTokenGacha;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return AnimalGachaManager.IsUnlocked;
		}
	}

	public override int PlayerLevelRequirement
	{
		get
		{
			return AnimalGachaManager.PlayerLevelRequirement;
		}
	}

	public static event Action<ProductTokenGacha, ValidationBehavior> on_product_token_gacha_purchased_event;

	public override void localize_strings()
	{
		base.localize_strings();
		string text = null;
		// Only bronze, silver and gold tokens have a name key; any other currency formats with a null
		// key.
		switch (base.CurrencyType)
		{
		case CurrencyType.TokenGachaBronze:
			text = "DISPLAY_NAME_PRODUCT_TOKEN_GACHA_BRONZE";
			break;
		case CurrencyType.TokenGachaSilver:
			text = "DISPLAY_NAME_PRODUCT_TOKEN_GACHA_SILVER";
			break;
		case CurrencyType.TokenGachaGold:
			text = "DISPLAY_NAME_PRODUCT_TOKEN_GACHA_GOLD";
			break;
		}
		// E.g. a bronze delta of amount 5 formats the bronze name key with 5, and localize_title
		// then wraps that name.
		m_display_name_localized = Localization.Format(text, new object[1] { Amount });
		localize_title(m_display_name_localized);
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (ProductTokenGacha.on_product_token_gacha_purchased_event != null)
		{
			ProductTokenGacha.on_product_token_gacha_purchased_event(this, source);
		}
	}
}
