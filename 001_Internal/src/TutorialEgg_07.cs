/*
 * Eighth step of the egg chain, shown when TutorialEgg_06 is dismissed. It highlights the name
 * confirm button on the animal info screen and closes when any animal's name changes.
 */
using UnityEngine;

public class TutorialEgg_07 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_07>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		Animal.on_animal_name_changed_event += on_animal_name_changed_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Animal.on_animal_name_changed_event -= on_animal_name_changed_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		// If the animal info screen has closed, this returns null.
		ScreenAnimalInfo screen_animal_info = ScreenManager.get<ScreenAnimalInfo>();

		if (screen_animal_info == null)
		{
			return null;
		}

		return screen_animal_info.TransformButtonNameConfirm;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_06)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// Unsubscribing before showing keeps repeat dismissals of TutorialEgg_06 from showing it
		// again.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_07>();
		return;
	}

	/// <summary>
	/// Any animal's rename dismisses this step, whatever the before and after names are.
	/// </summary>
	private void on_animal_name_changed_listener(Animal animal, string name_before, string name_after)
	{
		dismiss(UISource.Tutorial);
		return;
	}
}
