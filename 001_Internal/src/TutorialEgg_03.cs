/*
 * Fourth step of the egg chain, shown when TutorialEgg_02 is dismissed. It highlights the
 * incubation start button and closes on the first incubation event.
 */
using UnityEngine;

public class TutorialEgg_03 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_03>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		Egg.on_egg_incubation_event += on_egg_incubation_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Egg.on_egg_incubation_event -= on_egg_incubation_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		return HUD.Bottom.TransformButtonIncubationStart;
	}

	/// <summary>
	/// Any egg that starts incubating dismisses this step, not only the tutorial egg.
	/// </summary>
	private void on_egg_incubation_listener(Egg egg)
	{
		dismiss(UISource.Tutorial);
		return;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_02)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// The listener is removed first, so only one dismissal of TutorialEgg_02 triggers a show.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_03>();
		return;
	}
}
