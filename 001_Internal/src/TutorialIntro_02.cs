/// <summary>
/// Shows the next intro step as soon as TutorialIntro_01 is dismissed, with no map-idle or busy
/// check and no retry. On show it reveals the soft currency HUD widget, hides the bottom board,
/// refreshes the map if present, and fills the step text with the oldest animal's name. If there is
/// no animal, it dismisses itself. On dismiss, the board is turned back on.
/// </summary>
public class TutorialIntro_02 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	// *** VIRTUALS *** //
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		HUD.Top.show_widget(CurrencyType.Soft);

		// Disable widget board.
		HUD.Bottom.toggle_board(false);
		
		ScreenMap screen = ScreenManager.get<ScreenMap>();
		if (screen != null)
		{
			screen.refresh();
		}

		Animal animal = AnimalManager.get_animal_oldest();
		if (animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		UIHelper.set_loc(m_label_text_step, "TUTORIAL_INTRO_02", animal.DisplayName);
	}
	
	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		
		// Disable widget board.
		HUD.Bottom.toggle_board(true);
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_01)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_02>();
	}
}
