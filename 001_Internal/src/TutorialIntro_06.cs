/// <summary>
/// Second quick-buy step after TutorialIntro_05, asking for two candies so a merge can follow.
/// </summary>
public class TutorialIntro_06 : TutorialQuickBuy
{
	protected override int NumCandies
	{
		get { return 2; }
	}
	
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_06>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	protected override string get_text()
	{
		Animal animal = AnimalManager.get_animal_oldest();
		if (animal == null)
		{
			return string.Empty;
		}
		
		return Localization.Format("TUTORIAL_INTRO_06", animal.DisplayName);
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_05)
		{
			// The dismiss comes once, so a busy map at that moment leaves the step to the
			// heartbeat, which tries again every second.
			TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
			unsubscribe_and_show();
		}
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		// If the map is busy or another tutorial is up, the listeners stay subscribed, and the
		// heartbeat shows this step once the map is idle and no tutorial is up.
		if (!ScreenMap.IsMapIdle || TutorialManager.is_any_active())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		TutorialManager.show<TutorialIntro_06>();
	}
}
