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
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		// A busy map leaves the listener in place, so this step waits for another dismiss of
		// TutorialIntro_02.
		if (!ScreenMap.IsMapIdle)
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_03>();
	}
}
