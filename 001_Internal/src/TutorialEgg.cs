/*
 * Guides the player in placing an egg from the bottom HUD board into a habitat nest on the map. On
 * show it finds the map screen, picks a habitat with a free egg socket, scrolls to it and looks
 * for an egg and an egg box. If the map screen is missing, or neither an egg nor a box is found,
 * it dismisses. When there is an egg, it builds a WidgetMapEgg under m_widget_attach and stops the
 * egg from being moved or donated. Each position_interaction starts a one-frame coroutine that
 * plays a prompt tween from the board socket to the nest. Starting a drag hides the prompt, and
 * ending one either dismisses, once the habitat has an egg, or replays the prompt.
 */
using System.Collections;
using UnityEngine;

public abstract class TutorialEgg : TutorialInteractionHighlight
{
	[SerializeField] protected Transform m_widget_attach;
	[SerializeField] protected TweenPosition m_tween_position;
	[SerializeField] protected UITweener[] m_tweens_prompt;
	/// <summary>
	/// While this is non-null, position_interaction will not start a second coroutine.
	/// egg_coroutine and on_stop_all_coroutines both clear it.
	/// </summary>
	protected Coroutine m_coroutine_egg;
	protected Egg m_egg;
	protected EggBox m_egg_box;
	protected WidgetMapEgg m_widget_map_egg;
	protected WidgetMapSocketEgg m_widget_map_socket_egg;
	/// <summary>
	/// This stays Invalid until on_show_start sets it, and get_egg reads it, so that assignment
	/// must come before get_egg.
	/// </summary>
	protected HabitatType m_habitat_type = HabitatType.Invalid;

	protected override void add_listeners()
	{
		base.add_listeners();
		WidgetEgg.on_widget_egg_drag_drop_start_event += on_widget_egg_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event += on_widget_egg_drag_drop_end_listener;
		return;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		WidgetEgg.on_widget_egg_drag_drop_start_event -= on_widget_egg_drag_drop_start_listener;
		WidgetEgg.on_widget_egg_drag_drop_end_event -= on_widget_egg_drag_drop_end_listener;
		return;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		// A stopped coroutine never reaches the line that clears the handle, so it is cleared here
		// to let position_interaction start a new one.
		m_coroutine_egg = null;
		return;
	}

	protected virtual Egg get_egg()
	{
		// Returns the first non-null egg in this order: tutorial source, tutorial box source, the
		// egg for m_habitat_type, objective source, then the parameterless BoardManager.get_egg
		// call.
		return BoardManager.get_egg(EggSource.Tutorial) ??
		       BoardManager.get_egg(EggSource.TutorialBox) ??
		       HabitatManager.get_egg(m_habitat_type) ??
		       BoardManager.get_egg(EggSource.Objective) ??
		       BoardManager.get_egg();
	}

	protected virtual EggBox get_egg_box()
	{
		// Only the two tutorial sources are checked, and any other box gives null.
		EggBox egg_box = BoardManager.get_egg_box(EggSource.Tutorial);

		if (egg_box != null)
		{
			return egg_box;
		}

		egg_box = BoardManager.get_egg_box(EggSource.TutorialBox);

		if (egg_box != null)
		{
			return egg_box;
		}

		return null;
	}

	protected override Transform get_widget_transform()
	{
		if (m_egg == null && m_egg_box == null)
		{
			return null;
		}

		// The egg widget is preferred and the egg box widget is the fallback.
		WidgetEgg widget_egg = HUD.Bottom.get_widget_egg(m_egg);

		if (widget_egg != null)
		{
			return widget_egg.transform;
		}

		WidgetEggBox widget_egg_box = HUD.Bottom.get_widget_egg_box(m_egg_box);

		if (widget_egg_box != null)
		{
			return widget_egg_box.transform;
		}

		return null;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Restrictions are cleared only while the egg is still on the board.
		if (m_egg != null && m_egg.IsOnBoard)
		{
			m_egg.clear_restrictions();
		}

		return;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		m_habitat_type = HabitatManager.get_habitat_with_available_socket_egg();
		screen_map.scroll_to_habitat(m_habitat_type, null);
		m_egg = get_egg();
		m_egg_box = get_egg_box();

		if (m_egg == null && m_egg_box == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		populate_egg();
		// The prompt stays hidden until egg_coroutine calls play_tween_prompt.
		NGUITools.SetActive(m_tween_position, false);
	}

	protected override void position_interaction()
	{
		base.position_interaction();

		if (m_coroutine_egg != null)
		{
			return;
		}

		TimeHelper.start_coroutine(this, egg_coroutine(), ref m_coroutine_egg);
		return;
	}

	private void play_tween_prompt()
	{
		// Without a WidgetMapEgg, for instance when only an egg box was found, no prompt plays.
		if (m_tween_position == null || m_widget_map_egg == null)
		{
			return;
		}

		NGUITools.SetActive(m_tween_position, true);
		WidgetBoardSocket widget_board_socket = HUD.Bottom.get_widget_board_socket(m_egg);

		// If no board socket widget is found, the tween keeps whatever from value and worldSpace
		// setting it already had.
		if (widget_board_socket != null)
		{
			m_tween_position.worldSpace = true;
			m_tween_position.from = widget_board_socket.transform.position;
		}

		m_tween_position.to = m_widget_map_egg.TransformNest.position;

		m_tween_position.play(true, true);
		m_tweens_prompt.play(true, true);
		return;
	}

	private void populate_egg()
	{
		if (m_egg == null)
		{
			// Without an egg, no map egg or socket widget is created, so the drag listeners do
			// nothing and no prompt tween plays.
			return;
		}

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		m_widget_map_socket_egg = screen_map.get_socket_egg(m_habitat_type);

		m_egg.CanMove = false;
		m_egg.CanDonate = false;

		m_widget_map_egg = ResourceManager.create<WidgetMapEgg>(UIPrefabReferences.get_resource_id<WidgetMapEgg>(), m_widget_attach);
		m_widget_map_egg.populate(m_widget_map_socket_egg, m_egg);
		m_widget_map_egg.show(false);
		m_widget_map_egg.toggle_cutout(false);
		m_widget_map_egg.disable_input(this);

		m_widget_map_socket_egg.toggle_cutout(false);
		m_widget_map_socket_egg.IsTweenSkipped = true;
		return;
	}

	private IEnumerator egg_coroutine()
	{
		play_tween_prompt();
		yield return null;

		// m_coroutine_egg is still set here, so this call moves the highlight without starting
		// another coroutine. The handle is cleared only afterwards.
		position_interaction();
		m_coroutine_egg = null;
		yield break;
	}

	private void on_widget_egg_drag_drop_start_listener(WidgetEgg widget)
	{
		// Drags are ignored until populate_egg has set the socket widget.
		if (m_widget_map_socket_egg == null)
		{
			return;
		}

		NGUITools.SetActive(m_tween_position, false);
		return;
	}

	private void on_widget_egg_drag_drop_end_listener(WidgetEgg widget)
	{
		if (m_widget_map_socket_egg == null)
		{
			return;
		}

		// A drop that leaves an egg in the habitat ends the tutorial, and any other drop replays
		// the prompt.
		if (HabitatManager.has_egg(m_habitat_type))
		{
			dismiss(UISource.Tutorial);
			return;
		}

		play_tween_prompt();
		return;
	}
}
