/*
 * Starts the egg tutorial chain. register subscribes to the heartbeat and to screen dismissals
 * unless TutorialManager.is_complete reports both TutorialEgg_00 and TutorialEgg_04. The tutorial
 * is shown only when eggs are unlocked, the UI and the map are idle, and some habitat has a free
 * egg socket.
 */
using UnityEngine;

public class TutorialEgg_00 : TutorialBase
{
	public static Animal Animal { get; private set; }

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialEgg_00, TutorialEgg_04>())
		{
			return;
		}

		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
		return;
	}

	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (screen is ScreenPlayerLevelUp)
		{
			unsubscribe_and_show();
		}

		return;
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	/// <summary>
	/// Each failed check returns while still subscribed, so a later heartbeat or level-up dismissal
	/// tries again.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		if (!EggManager.IsUnlocked)
		{
			return;
		}

		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (PopupManager.is_any_active(false))
		{
			return;
		}

		if (!ScreenMap.IsMapIdle)
		{
			return;
		}

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map == null)
		{
			return;
		}

		if (!HUD.Bottom.is_idle<WidgetBoard>())
		{
			return;
		}

		HabitatType habitat_type = HabitatManager.get_habitat_with_available_socket_egg();

		if (habitat_type == HabitatType.Invalid)
		{
			return;
		}

		HUD.Bottom.toggle_board(true);
		screen_map.scroll_to_habitat(habitat_type, null);

		// If eggs have been socketed before, TutorialManager is asked to skip the chain, and the
		// unsubscribe and show below still run.
		if (Statistics.get_num_eggs_socketed() > 0)
		{
			TutorialManager.skip_tutorial_chain<TutorialEgg_00>();
		}

		// Both subscriptions are removed before showing, so the tutorial is shown once.
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialEgg_00>();
		return;
	}
}
