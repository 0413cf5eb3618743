/*
 * Ninth step of the egg chain, shown when TutorialEgg_07 is dismissed. It highlights the HUD map
 * button and closes as soon as any screen shows.
 */
using UnityEngine;

public class TutorialEgg_08 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_08>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		// This is an instance subscription, added and removed through the listener hooks of
		// TutorialBase, unlike the static one in register.
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		return HUD.Bottom.TransformButtonMap;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_07)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_08>();
		return;
	}

	/// <summary>
	/// Any screen showing counts, not only the map.
	/// </summary>
	private void on_screen_show_listener(ScreenBase screen)
	{
		dismiss(UISource.Tutorial);
		return;
	}
}
