/// <summary>
/// Follow-up shown when TutorialIronSource_00 is dismissed; if no video is available, it is skipped
/// instead of shown. A watch-video click runs the base handling, then adds m_currency as offer wall
/// points and marks PopupRewardVault as pending for IronSource. on_incent_complete returns true and
/// does nothing else.
/// </summary>
public class TutorialIronSource_01 : TutorialBase
{
	[UnityEngine.SerializeField]
	private CurrencyDelta m_currency;

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIronSource_01>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	public override void on_watch_video_click()
	{
		base.on_watch_video_click();
		
		IncentivizeManager.add_offer_wall_points(m_currency);

		PopupRewardVault.Pending = IncentType.IronSource;
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Do nothing.
		return true;
	}

	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIronSource_00)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		if (!IncentivizeManager.IsVideoAvailable)
		{
			TutorialManager.skip<TutorialIronSource_01>();
			return;
		}

		TutorialManager.show<TutorialIronSource_01>();
	}
}
