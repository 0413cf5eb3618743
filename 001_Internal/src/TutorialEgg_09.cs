/// <summary>
/// Last step of the egg chain, shown when TutorialEgg_08 is dismissed. It uses only the text steps
/// and events from TutorialBase.
/// </summary>
public class TutorialEgg_09 : TutorialBase
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_09>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_08)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_09>();
		return;
	}
}
