/// <summary>
/// Shown once perks are unlocked and the soft-currency perk product is affordable, or while a wait
/// runs. The product is refreshed before its price is checked, and clicking opens the perks screen.
/// </summary>
public class ToastProductCurrencyPerk : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastProductCurrencyPerk::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	public override void on_click()
	{
		base.on_click();

		// Show screen
		ScreenManager.show<ScreenPerks>(UISource.ToastProductCurrencyPerk);
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check for unlock
		if (!PerkManager.IsUnlocked)
		{
			return false;
		}

		// Check for affordability
		var product = ProductManager.ProductCurrencyPerkSoft;
		product.refresh();

		return CurrencyManager.has_amount(product.Price);
	}
}
