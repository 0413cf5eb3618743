/*
 * Map bubble showing one candy's info. Bubbles that are showing are tracked in a static list, so
 * is_active can tell whether any bubble displays a given candy. A bubble dismisses itself when the
 * map toggles feed mode or an animal radial menu shows, and static events report each show and
 * dismiss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetMapAnimalBubble : WidgetMap
{
	public static event Action<WidgetMapAnimalBubble> on_widget_map_animal_bubble_dismiss_event = null;
	public static event Action<WidgetMapAnimalBubble> on_widget_map_animal_bubble_show_event = null;

	[SerializeField]
	private WidgetCandyInfo m_widget_candy_info;

	public Candy Candy { get; private set; }

	public static bool is_active(Candy candy)
	{
		if (candy == null)
		{
			return false;
		}

		for (int i = 0; i < s_widgets.Count; ++i)
		{
			if (s_widgets[i].Candy == candy)
			{
				return true;
			}
		}

		return false;
	}

	public void populate(Candy candy)
	{
		Candy = candy;
		if (Candy == null)
		{
			// A null candy hides the object directly instead of playing a dismiss.
			NGUITools.SetActive(this, false);
			return;
		}

		// Resets both tween sets so a reused bubble starts from a clean state.
		UIHelper.reset(m_tweens_dismiss, true);
		UIHelper.reset(m_tweens_show, true);

		m_widget_candy_info.populate(Candy);
		refresh();
	}

	///
	/// WidgetBase overrides
	///
	protected override void add_listeners()
	{
		base.add_listeners();

		ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event += on_widget_map_animal_radial_show_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event -= on_widget_map_animal_radial_show_listener;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Candy is cleared before the event fires, so listeners see a null Candy.
		Candy = null;
		s_widgets.Remove(this);

		if (on_widget_map_animal_bubble_dismiss_event != null)
		{
			on_widget_map_animal_bubble_dismiss_event(this);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		s_widgets.Add(this);

		if (on_widget_map_animal_bubble_show_event != null)
		{
			on_widget_map_animal_bubble_show_event(this);
		}
	}

	///
	/// Event handlers
	///
	private void on_screen_map_feed_mode_listener(bool is_feed_mode)
	{
		dismiss(false);
	}

	private void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
	{
		dismiss(false);
	}

	/// <summary>
	/// Initial capacity only; the list grows past three.
	/// </summary>
	private static List<WidgetMapAnimalBubble> s_widgets = new List<WidgetMapAnimalBubble>(3);
}
