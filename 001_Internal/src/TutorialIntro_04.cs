/// <summary>
/// Feed step shown straight after TutorialIntro_03 is dismissed; the listener unsubscribes before
/// showing, so the show is requested once. The candy handed to the base class is whatever
/// BoardManager.find returns for 0. After the base show start, a null m_animal dismisses the step;
/// otherwise the text names that animal.
/// </summary>
public class TutorialIntro_04 : TutorialFeed
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_04>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	// *** VIRTUALS *** //
	
	protected override Candy get_candy()
	{
		return BoardManager.find<Candy>(0);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		UIHelper.set_loc(m_label_text_step, "TUTORIAL_INTRO_04", m_animal.DisplayName);
	}

	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_03)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_04>();
	}
}
