/// <summary>
/// Feed step shown straight after TutorialIntro_07 is dismissed, with no map or busy checks. The
/// base class gets the candy BoardManager.find returns for 0. Unlike TutorialIntro_04, a null
/// m_animal does not dismiss the step; the step text is simply left unset.
/// </summary>
public class TutorialIntro_08 : TutorialFeed
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIntro_08>())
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
		
		if (m_animal != null)
		{
			UIHelper.set_loc(m_label_text_step, "TUTORIAL_INTRO_08", m_animal.DisplayName);
		}
	}
	
	// *** LISTENERS *** //
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialIntro_07)
		{
			unsubscribe_and_show();
		}
	}
	
	// *** STATICS *** //
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialIntro_08>();
	}
}
