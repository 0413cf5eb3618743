/*
 * Common base for full screens. It raises static show and dismiss events when a screen finishes
 * showing or dismissing, passes every show start to one registered callback, and refreshes on
 * unpause or logout. It also pauses the screen's playing particle systems while a popup is shown
 * and restarts them when a popup is dismissed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class ScreenBase : UIBase
{
	/// <summary>
	/// One slot shared by all screens: register_on_show replaces any earlier callback rather than
	/// adding to it. on_show_start invokes it directly, so it must be registered before any screen
	/// shows.
	/// </summary>
	private static Action<ScreenBase> on_show_start_callback = null;

	public static event Action<ScreenBase> on_screen_dismiss_event = null;
	public static event Action<ScreenBase> on_screen_show_event = null;

	[SerializeField] private bool m_widget_board_overlay = false;
	[SerializeField] private bool m_dismiss_all_popups = true;

	private List<ParticleSystem> m_particles_playing = new List<ParticleSystem>();

	public bool IsWidgetBoardOverlaid { get { return m_widget_board_overlay; } }
	public bool DismissAllPopups { get { return m_dismiss_all_popups; } }

	public static void register_on_show(Action<ScreenBase> callback)
	{
		on_show_start_callback = callback;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		on_show_start_callback(this);
	}

	/// <summary>
	/// Sealed, so every screen raises the show event at the same point after the base completion
	/// work.
	/// </summary>
	protected sealed override void on_show_complete()
	{
		base.on_show_complete();
		
		if (on_screen_show_event != null)
		{
			on_screen_show_event(this);
		}
	}

	protected sealed override void on_dismiss_complete()
	{
		base.on_dismiss_complete();
		
		if (on_screen_dismiss_event != null)
		{
			on_screen_dismiss_event(this);
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		GCFacebookManager.on_logout_complete_event -= on_logout_complete_listener;
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
	}

	protected override void on_main_unpause_listener()
	{
		// Skips the refresh while input is disabled or a purchase is pending, leaving the screen
		// as it is until a later refresh.
		if (IsInputDisabled || UIManager.IsPurchasePending)
		{
			return;
		}

		refresh();
	}

	private void on_logout_complete_listener()
	{
		refresh();
	}

	protected virtual void on_popup_dismiss_listener(PopupBase popup)
	{
		// Restarts only the systems recorded when the popup opened, then forgets them so they are
		// not restarted twice.
		UIHelper.play(m_particles_playing);
		m_particles_playing.Clear();
	}

	protected virtual void on_popup_show_listener(PopupBase popup)
	{
		for (int i = 0; i < m_particle_systems.Length; i++)
		{
			// Only systems that were playing are recorded. For example, if 2 of 5 are playing,
			// only those 2 are stopped and later restarted.
			ParticleSystem particle_system = m_particle_systems[i];

			if (particle_system.isPlaying)
			{
				m_particles_playing.Add(particle_system);
			}
		}

		UIHelper.stop(m_particles_playing, false);
	}
}
