/// <summary>
/// Shows an update prompt after a pending flag is set. Every check clears the flag, even when the
/// prompt is skipped. The prompt only opens when the update flag is on, the session count is at
/// least 2, the player level is at least 9 and at least one Earth animal is unlocked. Confirming
/// opens the market address.
/// </summary>
public class PopupVersionUpdate : PopupBase
{
	public const int PLAYER_LEVEL_REQUIREMENT = 9;

	public const int SESSION_REQUIREMENT = 2;

	public static bool IsPending
	{
		get;
		set;
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		IsPending = false;
		if (!ABVariables.SYSTEM_IS_UPDATE_AVAILABLE.Value || Main.Session < SESSION_REQUIREMENT || PlayerManager.Level < PLAYER_LEVEL_REQUIREMENT || Statistics.get_num_animals_unlocked(LineageType.Earth) == 0)
		{
			return false;
		}
		PopupManager.show<PopupVersionUpdate>(new object[]
		{
			source
		});
		return true;
	}

	public void on_confirm_click()
	{
		dismiss(UISource.PopupVersionUpdateButtonConfirm);
		UIManager.open_url(Main.WebAddressMarket);
	}
}
