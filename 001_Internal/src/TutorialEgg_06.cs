/*
 * Seventh step of the egg chain, shown when TutorialEgg_05 is dismissed. It highlights the name
 * button on the animal info screen and closes when name editing is toggled.
 */
using UnityEngine;

public class TutorialEgg_06 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_06>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ScreenAnimalInfo.on_toggle_name_edit_event += on_toggle_name_edit_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		ScreenAnimalInfo.on_toggle_name_edit_event -= on_toggle_name_edit_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		// If the animal info screen is gone, this returns null.
		ScreenAnimalInfo screen_animal_info = ScreenManager.get<ScreenAnimalInfo>();

		if (screen_animal_info == null)
		{
			return null;
		}

		return screen_animal_info.TransformButtonName;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_05)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// The listener is removed before showing, so only one dismissal of TutorialEgg_05 triggers
		// a show.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_06>();
		return;
	}

	/// <summary>
	/// Toggling name editing on or off dismisses, since is_active is ignored.
	/// </summary>
	private void on_toggle_name_edit_listener(bool is_active)
	{
		dismiss(UISource.Tutorial);
		return;
	}
}
