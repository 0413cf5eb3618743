/// <summary>
/// Third step of the egg chain, shown when TutorialEgg_01 is dismissed, using the egg flow and box
/// lookup from TutorialEgg. When any egg's habitat changes, it turns off the cutout and skips
/// tweens on the egg socket of the first lineage habitat.
/// </summary>
public class TutorialEgg_02 : TutorialEgg
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		return;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
		return;
	}

	private void on_egg_habitat_changed_listener(Egg egg)
	{
		// The egg argument is not used. If the map screen or the socket widget is missing, nothing
		// changes.
		ScreenMap screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map == null)
		{
			return;
		}

		HabitatType habitat_type = LineageManager.get_habitat_type_first();
		WidgetMapSocketEgg widget_map_socket = screen_map.get_socket_egg(habitat_type);

		if (widget_map_socket == null)
		{
			return;
		}

		widget_map_socket.toggle_cutout(false);
		widget_map_socket.IsTweenSkipped = true;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialEgg_01)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void unsubscribe_and_show()
	{
		// Unsubscribing before showing keeps this step to a single show.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialEgg_02>();
		return;
	}
}
