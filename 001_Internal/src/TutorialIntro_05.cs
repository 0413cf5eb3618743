/// <summary>
/// Intro step triggered by a screen rather than by a tutorial. Unless the step is complete,
/// register listens for screen shows, and the first ScreenAnimalLevelUp shown unsubscribes that
/// listener and shows the step. While the step is up, add_listeners and remove_listeners pair a
/// screen-dismiss handler, so closing the level-up screen dismisses it. On show it closes the grand
/// opening widget and names the oldest animal, dismissing itself if there is none.
/// </summary>
public class TutorialIntro_05 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_05>())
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

	// *** VIRTUALS *** //
	
	protected override void on_show_start()
	{
		base.on_show_start();

		WidgetGrandOpening.dismiss_widget();
		
		Animal animal = AnimalManager.get_animal_oldest();
		if (animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		UIHelper.set_loc(m_label_text_step, "TUTORIAL_INTRO_05", animal.DisplayName);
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
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		
		TutorialManager.show<TutorialIntro_05>();
	}
}
