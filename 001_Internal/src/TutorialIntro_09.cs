/// <summary>
/// Like TutorialIntro_05, this step starts when a ScreenAnimalLevelUp is shown and is dismissed
/// when that screen closes. The show, however, waits for TutorialIntro_08 to be complete. A
/// level-up screen shown before then leaves the screen-show listener subscribed, so a later
/// level-up shows the step.
/// </summary>
public class TutorialIntro_09 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_09>())
		{
			return;
		}
		
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}
	
	protected override void add_listeners()
	{
		base.add_listeners();
		
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
	}

	// *** LISTENERS *** //
	
	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (screen is ScreenAnimalLevelUp)
		{
			dismiss(UISource.Tutorial);
		}
	}
	
	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenAnimalLevelUp)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		if (!TutorialManager.is_complete<TutorialIntro_08>())
		{
			return;
		}

		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		
		TutorialManager.show<TutorialIntro_09>();
	}
}
