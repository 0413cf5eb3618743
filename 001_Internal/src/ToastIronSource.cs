/// <summary>
/// Banner leading to the IronSource incent, from player level 7 and only while online.
/// </summary>
public class ToastIronSource : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastIronSource::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	public override void on_click()
	{
		base.on_click();

		// Check for tutorial
		if (!TutorialManager.is_complete<TutorialIronSource_01>())
		{
			// The first tap runs the tutorial; the incent opens only after the tutorial is
			// complete.
			TutorialManager.show<TutorialIronSource_01>();
		}
		// Show incent
		else
		{
			UIManager.incent_redirect(HUD.Toaster, IncentType.IronSource);
		}
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check for internet
		if (!NetworkStateManager.isConnected)
		{
			return false;
		}

		// Check for minimum player level
		return PlayerManager.Level >= 7;
	}
}
