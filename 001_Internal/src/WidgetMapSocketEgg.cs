/*
 * Shows one habitat's egg on the map. populate fetches the egg, returns every pooled object to its
 * pool and rebuilds them: the egg model, plus an incubator with a countdown label while the egg
 * incubates. refresh then sets the nest and empty displays, the attach point offset, the sound and
 * the timer. A click shows or hides a lazily created egg widget, or opens a hatch screen once the
 * egg is ready. Static egg, level, map-mode and widget events are handled by listeners, and each
 * egg listener acts only when the egg's HabitatType matches this socket.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetMapSocketEgg : WidgetMapSocket
{
	[SerializeField]
	private Vector3 m_offset_incubation = Vector3.zero;

	[SerializeField]
	private GameObject m_display_empty;

	[SerializeField]
	private GameObject m_display_nest;

	private WidgetMapEgg m_widget_map_egg;

	private WidgetMapEggAssign m_widget_map_egg_assign;

	private WorldObjectIncubator m_world_object_incubator;

	public static event Action<WidgetMapSocketEgg> on_widget_map_socket_egg_click_event;

	public Egg Egg { get; private set; }

	public HabitatType HabitatType { get; private set; }

	public bool IsTweenSkipped { get; set; }

	public WorldObjectEgg WorldObjectEgg { get; private set; }

	public Transform TransformNest
	{
		get
		{
			// Uses Unity's overloaded != so a destroyed nest object also yields null.
			return (!(m_display_nest != null)) ? null : m_display_nest.transform;
		}
	}

	public override void on_click()
	{
		Egg egg = Egg;
		// Starts as the opposite of the widget's current state, so a click flips it: hidden
		// becomes shown. It is then forced false with no egg, with an Invalid habitat, or when the
		// egg is already WidgetEgg.CurrentEgg.
		bool active = !ZooHelper.is_active(m_widget_map_egg);
		if (egg == null || egg.HabitatType == HabitatType.Invalid || egg == WidgetEgg.CurrentEgg)
		{
			active = false;
		}
		// With no egg after unlock, the missing-egg popup appears and the widget stays hidden
		// because active was already forced false.
		if (egg == null && EggManager.IsUnlocked)
		{
			PopupManager.show<PopupEggMissing>(UISource.WidgetMapSocketEgg);
		}
		// A ready egg opens the hatch screen instead of the info widget.
		if (egg != null && egg.IsReadyToHatch)
		{
			active = false;
			hatch();
		}
		toggle_widget_egg(active);
		// Raised after every click, whichever branch ran above.
		if (WidgetMapSocketEgg.on_widget_map_socket_egg_click_event != null)
		{
			WidgetMapSocketEgg.on_widget_map_socket_egg_click_event(this);
		}
	}

	public void dismiss_widgets()
	{
		if (m_widget_map_egg != null)
		{
			m_widget_map_egg.dismiss();
		}
	}

	public List<RenderQueueTarget> get_render_targets()
	{
		// Capacity is 3, but only the socket's own render target is added.
		List<RenderQueueTarget> list = new List<RenderQueueTarget>(3);
		list.Add(base.RenderTarget);
		return list;
	}

	/// <summary>
	/// A widget counts as active while idle or still showing; any other type argument returns
	/// false.
	/// </summary>
	public bool is_active<T>() where T : WidgetBase
	{
		Type typeFromHandle = typeof(T);
		if (typeFromHandle == typeof(WidgetMapEgg))
		{
			return m_widget_map_egg != null && (m_widget_map_egg.IsIdle || m_widget_map_egg.IsShowInProgress);
		}
		if (typeFromHandle == typeof(WidgetMapEggAssign))
		{
			return m_widget_map_egg_assign != null && (m_widget_map_egg_assign.IsIdle || m_widget_map_egg_assign.IsShowInProgress);
		}
		return false;
	}

	/// <summary>
	/// HabitatType is stored first because the private populate and every listener compare eggs
	/// against it.
	/// </summary>
	public void populate(HabitatType habitat_type)
	{
		HabitatType = habitat_type;
		populate(HabitatManager.get_egg(HabitatType));
	}

	public override void refresh()
	{
		base.refresh();
		// Before eggs unlock, both displays are hidden and the widget dismissed; the timer and
		// sound steps are skipped.
		if (!EggManager.IsUnlocked)
		{
			NGUITools.SetActive(m_display_empty, false);
			NGUITools.SetActive(m_display_nest, false);
			dismiss_widgets();
			return;
		}
		if (m_widget_map_egg != null)
		{
			m_widget_map_egg.refresh();
		}
		// With an incubator, the egg model moves to the serialized offset. Without one it goes
		// back to zero, so removing the incubator restores the position on the next refresh.
		if (m_world_object_incubator != null)
		{
			AttachPointWorldObject.transform.localPosition = m_offset_incubation;
		}
		else
		{
			AttachPointWorldObject.transform.localPosition = Vector3.zero;
		}
		// The empty marker shows only when there is no egg; the nest shows whenever eggs are
		// unlocked.
		NGUITools.SetActive(m_display_empty, Egg == null);
		NGUITools.SetActive(m_display_nest, true);
		if (Egg != null && Egg.IsReadyToHatch)
		{
			SoundManager.play_sound_looping(SoundType.UIEggReadyToHatch);
		}
		// The timer needs both the incubator's label and an egg; get_timer_seconds returns the
		// same remaining seconds for that label.
		if (m_world_object_incubator != null && Egg != null)
		{
			start_timer(m_world_object_incubator.LabelTimer, Egg.SecondsRemaining);
		}
	}

	public void toggle_cutout(bool is_visible)
	{
		if (!(m_widget_map_egg == null))
		{
			m_widget_map_egg.toggle_cutout(is_visible);
		}
	}

	/// <summary>
	/// Only showing creates the widget; hiding never creates one, so dismiss runs only on an
	/// existing widget.
	/// </summary>
	public void toggle_widget_egg(bool is_visible)
	{
		if (is_visible)
		{
			create_widget_egg();
		}
		if (!(m_widget_map_egg == null))
		{
			if (is_visible)
			{
				m_widget_map_egg.show(IsTweenSkipped);
			}
			else
			{
				m_widget_map_egg.dismiss();
			}
		}
	}

	public void toggle_widget_egg_assign(bool is_visible)
	{
		// Feed mode, move mode or an animal in the bottom HUD basket force the assign widget
		// hidden, whatever the caller asked.
		if (ScreenMap.IsFeedMode || ScreenMap.IsMoveMode || HUD.Bottom.BasketAnimal != null)
		{
			is_visible = false;
		}
		if (is_visible)
		{
			create_widget_egg_assign();
		}
		if (!(m_widget_map_egg_assign == null))
		{
			if (is_visible)
			{
				m_widget_map_egg_assign.show(IsTweenSkipped);
			}
			else if (ZooHelper.is_active(m_widget_map_egg_assign))
			{
				m_widget_map_egg_assign.dismiss();
			}
		}
	}

	/// <summary>
	/// These are static events, so each += needs its -= in remove_listeners, or a pooled socket
	/// would keep receiving them.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();
		Egg.on_egg_accelerated_event += on_egg_accelerated_listener;
		Egg.on_egg_habitat_changed_event += on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event += on_egg_hatched_listener;
		Egg.on_egg_incubation_event += on_egg_incubation_listener;
		EggManager.on_egg_ready_to_hatch_event += on_egg_ready_to_hatch_listener;
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		ScreenMap.on_screen_map_egg_mode_event += on_screen_map_egg_mode_listener;
		ScreenMap.on_screen_map_feed_mode_event += on_screen_map_feed_mode_listener;
		ScreenMap.on_screen_map_move_mode_event += on_screen_map_move_mode_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event += on_widget_map_animal_radial_show_listener;
		WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event += on_widget_map_habitat_info_click_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		Egg.on_egg_accelerated_event -= on_egg_accelerated_listener;
		Egg.on_egg_habitat_changed_event -= on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event -= on_egg_hatched_listener;
		Egg.on_egg_incubation_event -= on_egg_incubation_listener;
		EggManager.on_egg_ready_to_hatch_event -= on_egg_ready_to_hatch_listener;
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
		ScreenMap.on_screen_map_egg_mode_event -= on_screen_map_egg_mode_listener;
		ScreenMap.on_screen_map_feed_mode_event -= on_screen_map_feed_mode_listener;
		ScreenMap.on_screen_map_move_mode_event -= on_screen_map_move_mode_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event -= on_widget_map_animal_radial_show_listener;
		WidgetMapHabitatInfo.on_widget_map_habitat_info_egg_click_event -= on_widget_map_habitat_info_click_listener;
	}

	/// <summary>
	/// Only the incubator's timer label gets a value; any other label gets 0.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		if (m_world_object_incubator != null && label == m_world_object_incubator.LabelTimer && Egg != null)
		{
			return Egg.SecondsRemaining;
		}
		return 0.0;
	}

	private void create_widget_egg()
	{
		if (!(m_widget_map_egg != null))
		{
			// Created under AttachPoint2D and left inactive until toggle_widget_egg calls show.
			m_widget_map_egg = ResourceManager.create<WidgetMapEgg>(UIPrefabReferences.get_resource_id<WidgetMapEgg>(), AttachPoint2D, true);
			m_widget_map_egg.assign_scroll_view(ScrollView);
			m_widget_map_egg.populate(this);
			NGUITools.SetActive(m_widget_map_egg, false);
		}
	}

	private void create_widget_egg_assign()
	{
		if (!(m_widget_map_egg_assign != null))
		{
			m_widget_map_egg_assign = ResourceManager.create<WidgetMapEggAssign>(UIPrefabReferences.get_resource_id<WidgetMapEggAssign>(), AttachPointWidget, true);
			m_widget_map_egg_assign.assign_scroll_view(ScrollView);
			m_widget_map_egg_assign.populate(this);
			NGUITools.SetActive(m_widget_map_egg_assign, false);
			// Creating the assign widget also moves the egg model's render target to the front.
			set_render_targets();
		}
	}

	private void create_world_object_egg()
	{
		// At most one egg model, and only when there is an egg; its prefab comes from
		// Egg.WorldObjectID.
		if (!(WorldObjectEgg != null) && Egg != null)
		{
			WorldObjectEgg = ResourceManager.create<WorldObjectEgg>(Egg.WorldObjectID, AttachPointWorldObject, true);
			WorldObjectEgg.assign(Egg);
			NGUITools.SetActive(WorldObjectEgg, true);
			WorldObjectEgg.play_tweens();
		}
	}

	private void create_world_object_incubator()
	{
		// An incubator exists only while the egg incubates; hybrid eggs use a separate incubator
		// prefab.
		if (!(m_world_object_incubator != null) && Egg != null && Egg.IsIncubating)
		{
			if (Egg.IsHybrid)
			{
				m_world_object_incubator = ResourceManager.create<WorldObjectIncubator>(EggManager.WorldObjectIncubatorHybrid, AttachPointWorldObject, true);
			}
			else
			{
				m_world_object_incubator = ResourceManager.create<WorldObjectIncubator>(EggManager.WorldObjectIncubator, AttachPointWorldObject, true);
			}
			NGUITools.SetActive(m_world_object_incubator, true);
		}
	}

	private void hatch()
	{
		Egg egg = Egg;
		if (!(egg == null) && egg.IsReadyToHatch)
		{
			if (egg.IsHybrid)
			{
				ScreenManager.show<ScreenEggHatchHybrid>(egg, UISource.WidgetMapSocketEgg);
			}
			else
			{
				ScreenManager.show<ScreenEggHatch>(egg, UISource.WidgetMapSocketEgg);
			}
		}
	}

	private void populate(Egg egg)
	{
		// Running coroutines such as a timer are stopped before the egg changes. Everything is
		// then removed and rebuilt so refresh reads the new objects. A null egg leaves an empty
		// socket.
		TimeHelper.stop_all_coroutines(this);
		Egg = egg;
		remove_all();
		create_world_object_egg();
		create_world_object_incubator();
		refresh();
	}

	private void remove_all()
	{
		remove_widget_egg();
		remove_widget_egg_assign();
		remove_world_object_egg();
		remove_world_object_incubator();
	}

	private void remove_widget_egg_assign()
	{
		if (!(m_widget_map_egg_assign == null))
		{
			m_widget_map_egg_assign.return_to_pool(true);
			m_widget_map_egg_assign = null;
		}
	}

	private void remove_widget_egg()
	{
		if (!(m_widget_map_egg == null))
		{
			m_widget_map_egg.return_to_pool(true);
			m_widget_map_egg = null;
		}
	}

	private void remove_world_object_egg()
	{
		if (!(WorldObjectEgg == null))
		{
			WorldObjectEgg.return_to_pool(true);
			WorldObjectEgg = null;
		}
	}

	private void remove_world_object_incubator()
	{
		if (!(m_world_object_incubator == null))
		{
			m_world_object_incubator.return_to_pool(true);
			m_world_object_incubator = null;
		}
	}

	private void set_render_targets()
	{
		if (!(WorldObjectEgg == null))
		{
			WorldObjectEgg.set_render_target(get_render_targets(), QueuePosition.Front);
		}
	}

	private void start_countdown()
	{
		if (!(m_world_object_incubator == null) && Egg != null)
		{
			double num = Egg.SecondsRemaining;
			// After a video acceleration the label starts higher and counts down to the real
			// remaining time. With 100 seconds left and a variable value of 60, it would start at
			// 160, then call refresh when done.
			if (Egg.AccelerationType == AccelerationType.Video)
			{
				num += ABVariables.EGG_VIDEO_ACCELERATION_SECONDS.Value;
			}
			UIHelper.increment_timer(m_world_object_incubator.LabelTimer, num, Egg.SecondsRemaining, 5f, true, refresh);
		}
	}

	private void on_egg_accelerated_listener(Egg egg)
	{
		if (!(egg == null) && egg.HabitatType == HabitatType)
		{
			// A ready egg refreshes the socket and opens the hatch screen; otherwise the countdown
			// animates and the widget is shown.
			if (egg.IsReadyToHatch)
			{
				refresh();
				hatch();
			}
			else
			{
				start_countdown();
				toggle_widget_egg(true);
			}
		}
	}

	private void on_egg_habitat_changed_listener(Egg egg)
	{
		if (!(egg == null) && egg.HabitatType == HabitatType)
		{
			// An egg moved into this habitat rebuilds the socket around it and shows the widget.
			populate(egg);
			toggle_widget_egg(true);
		}
	}

	private void on_egg_hatched_listener(Egg egg, Animal animal)
	{
		if (!(egg == null) && egg.HabitatType == HabitatType)
		{
			// After hatching the socket is cleared, leaving only the empty display.
			populate(null);
		}
	}

	private void on_egg_incubation_listener(Egg egg)
	{
		if (!(egg == null) && egg.HabitatType == HabitatType)
		{
			// Creates the incubator, which happens only if the egg now incubates. The later
			// refresh then applies the incubation offset and starts the timer.
			create_world_object_incubator();
			if (m_world_object_incubator != null)
			{
				m_world_object_incubator.play_tweens_show();
			}
			if (WorldObjectEgg != null)
			{
				WorldObjectEgg.play_tweens();
			}
			VisualEffectsManager.spawn(VisualEffectType.IncubationStart, TransformNest);
			refresh();
			toggle_widget_egg(true);
		}
	}

	private void on_egg_ready_to_hatch_listener(Egg egg)
	{
		if (!(egg == null) && egg.HabitatType == HabitatType)
		{
			if (WorldObjectEgg != null)
			{
				WorldObjectEgg.play_tweens();
			}
			// With the incubator gone, the following refresh resets the attach point to zero and
			// starts no timer.
			remove_world_object_incubator();
			toggle_widget_egg_assign(false);
			toggle_widget_egg(true);
			refresh();
		}
	}

	private void on_player_level_changed_listener(int level_previous, int level_new)
	{
		// Refreshes only on crossing the requirement: with 10, a change from 9 to 10 refreshes,
		// but one from 10 to 11 does not.
		if (level_previous < EggManager.PlayerLevelRequirement && level_new >= EggManager.PlayerLevelRequirement)
		{
			refresh();
		}
	}

	private void on_screen_map_egg_mode_listener(bool is_egg_mode)
	{
		// Leaving egg mode hides both widgets; entering it changes nothing.
		if (!is_egg_mode)
		{
			toggle_widget_egg(false);
			toggle_widget_egg_assign(false);
		}
	}

	private void on_screen_map_feed_mode_listener(bool is_feed_mode)
	{
		// Any feed-mode change, on or off, hides both widgets; the move-mode listener does the
		// same.
		toggle_widget_egg(false);
		toggle_widget_egg_assign(false);
	}

	private void on_screen_map_move_mode_listener(bool is_move_mode)
	{
		toggle_widget_egg(false);
		toggle_widget_egg_assign(false);
	}

	private void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
	{
		if (!(widget == null))
		{
			toggle_widget_egg(false);
			toggle_widget_egg_assign(false);
		}
	}

	private void on_widget_map_habitat_info_click_listener(Egg egg)
	{
		// A habitat-info egg click acts as a click on this socket only for the matching habitat.
		if (egg != null && egg.HabitatType == HabitatType)
		{
			on_click();
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The egg is fetched again on each enable, using the HabitatType kept from the last
		// populate.
		Egg egg = HabitatManager.get_egg(HabitatType);
		populate(egg);
	}
}
