/*
 * Repeatable merge prompt. Once registered, it checks on each repeatable heartbeat whether its own
 * cooldown is over, the board is idle and a merge pair exists. It then shows a hint widget if the
 * player has reached the helper level, or the full tutorial otherwise, and restarts its cooldown
 * on dismissal.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialMerge_00 : TutorialMerge
{
	[SerializeField] private float m_cooldown_duration;

	private static CooldownVolatile s_cooldown = null;

	public static void register()
	{
		// Nothing is set up once complete, so s_cooldown stays null in that case.
		if (TutorialManager.is_complete<TutorialMerge_00>())
		{
			return;
		}

		TutorialMerge_00.s_cooldown = new CooldownVolatile();

		TutorialManager.register_repeatable<TutorialMerge_00>();
		TutorialManager.on_tutorial_repeatable_heartbeat_event += on_tutorial_repeatable_heartbeat_listener;
	}

	public static void start_cooldown(float duration)
	{
		s_cooldown.start(duration);
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		start_cooldown(m_cooldown_duration);
	}

	private static void on_tutorial_repeatable_heartbeat_listener()
	{
		show_tutorial();
	}

	private static void show_tutorial()
	{
		if (s_cooldown.IsActive)
		{
			return;
		}

		if (!HUD.Bottom.is_idle<WidgetBoard>())
		{
			return;
		}

		KeyValuePair<Candy, Candy> candy_pair = BoardManager.find_merge_pair();

		if (candy_pair.Key == null || candy_pair.Value == null)
		{
			return;
		}

		if (TutorialManager.IsUnlockedHelper)
		{
			TutorialManager.show_helper<TutorialMerge_00, WidgetHintMerge>();
		}
		else
		{
			TutorialManager.show<TutorialMerge_00>();
		}
	}
}
