/*
 * Fifth step of the egg chain, shown when TutorialEgg_03 is dismissed. It highlights the
 * accelerate button for the incubating egg and pauses the premium currency display on the top HUD
 * for as long as it is shown. Hatching any egg dismisses it, and starting the dismiss unpauses the
 * currency.
 */
using UnityEngine;

public class TutorialEgg_04 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_04>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		Egg.on_egg_hatched_event += on_egg_hatched_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Egg.on_egg_hatched_event -= on_egg_hatched_listener;
		return;
	}

	protected override Transform get_widget_transform()
	{
		return HUD.Bottom.TransformButtonProductEggAccelerate;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		HUD.Top.unpause(this, CurrencyType.Premium);
		return;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		Egg incubating_egg = EggManager.get_egg_incubating();

		// Without an incubating egg, or if the accelerate widget is missing, the tutorial
		// dismisses before pausing the currency or touching the widget.
		if (incubating_egg == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		WidgetProductEggAccelerate widget_accelerate = HUD.Bottom.WidgetEggMenu.WidgetProductEggAccelerate;

		if (widget_accelerate == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		// The pause is keyed to this tutorial, and the matching unpause runs in on_dismiss_start.
		HUD.Top.pause(this, CurrencyType.Premium);
		widget_accelerate.toggle_gift(true);
		return;
	}

	private void on_egg_hatched_listener(Egg egg, Animal animal)
	{
		dismiss(UISource.Tutorial);
		return;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_03)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// The listener is removed before showing, so this step is shown once per registration.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_04>();
		return;
	}
}
