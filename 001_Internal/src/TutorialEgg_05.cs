/*
 * Sixth step of the egg chain. It is triggered by the animal info screen showing, not by a
 * tutorial dismissal, and only after TutorialEgg_04 is complete. It highlights the animal's world
 * object on that screen.
 */
using UnityEngine;

public class TutorialEgg_05 : TutorialInteractionHighlight
{
	[SerializeField] private RenderQueueTarget m_render_target;

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_05>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		ScreenAnimalInfo screen_animal_info = ScreenManager.get<ScreenAnimalInfo>();

		if (screen_animal_info == null)
		{
			return null;
		}

		// Fetching the transform also places the animal in m_render_target at the front of the
		// queue, so each call has this side effect.
		screen_animal_info.set_render_target(m_render_target, QueuePosition.Front);
		return screen_animal_info.TransformWorldObjectAnimal;
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenAnimalInfo && TutorialManager.is_complete<TutorialEgg_04>())
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// Unsubscribing first means later openings of the animal info screen do not show it again.
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialManager.show<TutorialEgg_05>();
		return;
	}
}
