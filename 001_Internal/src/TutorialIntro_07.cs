/// <summary>
/// Merge step shown straight after TutorialIntro_06 is dismissed. The listener unsubscribes before
/// showing, so the show is requested only once.
/// </summary>
public class TutorialIntro_07 : TutorialMerge
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_07>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_06)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_07>();
	}
}
