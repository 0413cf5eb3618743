/// <summary>
/// Quick-buy step shown after TutorialIntro_02, worded around the oldest animal.
/// </summary>
public class TutorialIntro_03 : TutorialQuickBuy
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_03>())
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
			// An empty text is returned when no animal exists rather than formatting with a null
			// name.
			return string.Empty;
		}
		
		return Localization.Format("TUTORIAL_INTRO_03", animal.DisplayName);
	}

	// *** VIRTUALS *** //

	protected override void on_show_start()
	{
		base.on_show_start();
		
		HUD.Top.show_widget(CurrencyType.XP);
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_02)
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
		
		TutorialManager.show<TutorialIntro_03>();
	}
}
