/// <summary>
/// Shows the video-not-ready popup once per pending flag. A pending reward vault incent clears the
/// flag and suppresses the popup.
/// </summary>
public class PopupVideoNotReady : PopupTimed
{
	public static bool IsPending
	{
		get;
		set;
	}

	public static bool show_if_pending(UISource source)
	{
		if (PopupRewardVault.Pending != IncentType.Invalid)
		{
			IsPending = false;
		}
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupVideoNotReady>(new object[]
		{
			source
		});
		IsPending = false;
		return true;
	}
}
