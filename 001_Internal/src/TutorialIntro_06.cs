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
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		// If the map is busy the listener stays subscribed and waits for another dismiss of
		// TutorialIntro_05.
		if (!ScreenMap.IsMapIdle)
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_06>();
	}
}
