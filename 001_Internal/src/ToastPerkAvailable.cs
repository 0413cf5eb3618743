/// <summary>
/// Shown while perks are available for the active lineage or a wait still runs; clicking opens the
/// perks screen.
/// </summary>
public class ToastPerkAvailable : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastPerkAvailable::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	public override void on_click()
	{
		base.on_click();

		// Show
		ScreenManager.show<ScreenPerks>(UISource.ToastPerkAvailable);
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		return PerkManager.get_num_perks_available(LineageManager.ActiveLineageType) > 0;
	}
}
