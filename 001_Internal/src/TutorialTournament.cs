using UnityEngine;

#region TutorialMainMenuEnroll
/// <summary>
/// Prompts enrolling from the tournament timer toast. Re-offered after a 3-day cooldown until the
/// player earns a tournament reward.
/// </summary>
public class TutorialTournament_00 : TutorialInteractionHighlight
{
	private const string SAVE_KEY_TIME_AVAILABLE = "TutorialTournament00::TimeAvailable";
	/// <summary>
	/// 259200 s = 3 days × 86400 s.
	/// </summary>
	private const double TIME_TILL_NEXT_TUTORIAL = 259200.0;

	public static double TimeAvailable
	{
		// Defaults to 0, so before it is first saved any current time passes the cooldown check.
		get { return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE, 0.0); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value); }
	}

	public static void register()
	{
		//reset all tutorials and hope for the best
		if (Statistics.NumTournamentRewards == 0 && Main.CurrentTime >= TimeAvailable)
		{
			// No tournament reward yet and the cooldown has passed, so the whole series is cleared
			// and offered again.
			TutorialManager.reset<TutorialTournament_00>();
			TutorialManager.reset<TutorialTournament_01>();
			TutorialManager.reset<TutorialTournament_02>();
			TutorialManager.reset<TutorialTournament_03>();
			TutorialManager.reset<TutorialTournament_04>();
			TutorialManager.reset<TutorialTournament_05>();
		}

		//if we completed this series or all of them ignore
		if (TutorialManager.is_complete<TutorialTournament_00, TutorialTournament_05>())
		{
			return;
		}
		
		// Three triggers feed the same gated show; whichever fires first once every condition
		// holds wins.
		TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
		ToastBase.on_toast_tweens_show_event += on_toast_tweens_show_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}
	
	protected override void add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_show_event += this.on_popup_show_listener;
		ScreenBase.on_screen_show_event += this.on_screen_show_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_show_event -= this.on_popup_show_listener;
		ScreenBase.on_screen_show_event -= this.on_screen_show_listener;
	}
	
	protected override Transform get_widget_transform()
	{
		ToastTournamentTimer toast_tournament_timer = HUD.Toaster.get<ToastTournamentTimer>();
		UIHelper.restore_buttons(toast_tournament_timer);
		// Only called after is_active<ToastTournamentTimer> has passed in unsubscribe_and_show.
		return toast_tournament_timer.transform;
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		//if the popup on show was the state screen, dismiss as the player is
		//not on the state screen to enroll (according to the tutorial intent at least)
		if (popup is PopupTournamentState)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		//if we see the quick or official tournament screen, dismiss because
		//player is on the screen
		if (screen is ScreenTournamentLauncher || screen is ScreenTournamentLeaderboard)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private static void on_toast_tweens_show_listener(ToastBase toast)
	{
		if (toast is ToastTournamentTimer)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void on_tournament_state_changed_listener()
	{
		unsubscribe_and_show();
	}
	
	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}
	
	private static void unsubscribe_and_show()
	{
		//test for tournament state
		if (TournamentManager.FeatureState != FeatureState.Active || TournamentManager.IsWaitingForServer)
		{
			return;
		}
		
		//if the UI is busy, try later
		if (TutorialManager.is_ui_busy())
		{
			return;
		}
		
		//if user is not in the map, do not fire
		if (!ScreenMap.IsMapIdle)
		{
			return;
		}

		//if the tournament is different from the player environment, don't fire
		if (TournamentManager.ActiveLineage != LineageManager.ActiveLineageType)
		{
			return;
		}

		//we must enrollment
		if (!TournamentManager.is_enroll_available(LineageManager.ActiveLineageType))
		{
			return;
		}
		
		//if the timer is not active, bail
		if (!HUD.Toaster.is_active<ToastTournamentTimer>())
		{
			return;
		}
		
		//disable all listeners
		TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
		ToastBase.on_toast_tweens_show_event -= on_toast_tweens_show_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		//if player is enrolled, skip all tutorials
		if (TournamentManager.IsEnrolled)
		{
			// An enrolled player skips 00-04. 05 is left alone, so its completion is not forced
			// here.
			TutorialManager.skip<TutorialTournament_00>();
			TutorialManager.skip<TutorialTournament_01>();
			TutorialManager.skip<TutorialTournament_02>();
			TutorialManager.skip<TutorialTournament_03>();
			TutorialManager.skip<TutorialTournament_04>();
		}
		else
		{
			//start the cooldown timer
			TimeAvailable = Main.CurrentTime + TIME_TILL_NEXT_TUTORIAL;

			TutorialManager.show<TutorialTournament_00>();
		}
	}
}
#endregion

#region TutorialQuickTournamentStateIntroButton
/// <summary>
/// Highlights the reward widget on the launcher. Triggered by the launcher showing or by 00 being
/// dismissed.
/// </summary>
public class TutorialTournament_01 : TutorialInteractionHighlight
{
	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTournament_01>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//tutoral highlight specifics
	//==================================================

	protected override Transform get_widget_transform()
	{
		ScreenTournamentLauncher screen_launcher = ScreenManager.get<ScreenTournamentLauncher>();
		if (screen_launcher == null)
		{
			return null;
		}

		return screen_launcher.TransformWidgetTournamentReward;
	}
	
	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenTournamentLauncher)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialTournament_00)
		{
			unsubscribe_and_show();
		}
	}
	
	/// <summary>
	/// Both listeners stay until the launcher is active and the UI is idle.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		//if the UI is busy, try later
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		//if the screen launcher is not active, bail
		if (!ScreenManager.is_active<ScreenTournamentLauncher>())
		{
			return;
		}
		
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialTournament_01>();
	}
}
#endregion

#region TutorialMainMenuEnroll
/// <summary>
/// Highlights the enroll button on the launcher.
/// </summary>
public class TutorialTournament_02 : TutorialInteractionHighlight
{
	//==================================================
	//at execution
	//==================================================
	
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTournament_02>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//listeners
	//==================================================

	protected override void add_listeners()
	{
		base.add_listeners();
		
		ScreenBase.on_screen_dismiss_event += this.on_screen_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		ScreenBase.on_screen_dismiss_event -= this.on_screen_dismiss_listener;
	}
	
	//==================================================
	//tutoral highlight specifics
	//==================================================
	
	protected override Transform get_widget_transform()
	{
		ScreenTournamentLauncher screen_launcher = ScreenManager.get<ScreenTournamentLauncher>();
		if (screen_launcher == null)
		{
			return null;
		}
		
		return screen_launcher.TransformButtonEnroll;
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		//this tutorial requires the enroll button tween to show.  If anything
		//in the launcher breaks, dismiss
		dismiss(UISource.TutorialListener);
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialTournament_01)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialTournament_02>();
	}
}
#endregion

#region TutorialQuickTournamentStateWidget
/// <summary>
/// Has no widget; the first popup dismiss ends it.
/// </summary>
public class TutorialTournament_03 : TutorialInteractionHighlight
{
	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTournament_03>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//listeners
	//==================================================

	protected override void add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
	}

	//==================================================
	//tutoral highlight specifics
	//==================================================

	protected override Transform get_widget_transform()
	{
		return null;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		//this tutorial requires the state popup determined by the enroll button.
		//If that button doesn't show and player is still enrolled, dismiss
		dismiss(UISource.TutorialListener);
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTournament_02)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialTournament_03>();
	}
}
#endregion

#region Tutorial Register
/// <summary>
/// Has no widget; any popup dismiss ends it.
/// </summary>
public class TutorialTournament_04 : TutorialInteractionHighlight
{
	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTournament_04>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//listeners
	//==================================================

	protected override void add_listeners()
	{
		base.add_listeners();

		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
	}

	//==================================================
	//tutoral highlight specifics
	//==================================================

	protected override Transform get_widget_transform()
	{
		return null;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		//this tutorial requires the register popup submit to fire see the enroll
		//button.  If that button doesn't show and player is still not enrolled,
		//dismiss
		dismiss(UISource.TutorialListener);
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTournament_03)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.show<TutorialTournament_04>();
	}
}
#endregion

// TutorialTournament_05 is built from its own file, TutorialTournament_05.cs: the step for enrolled
// players, which 00 leaves alone. This copy, shown after 04, stays out of the build.
#if false
#region TutorialQuestScroll
/// <summary>
/// Last step of the series. Completing it, along with 00, stops register from subscribing again.
/// </summary>
public class TutorialTournament_05 : TutorialInteractionHighlight
{	
	//==================================================
	//at execution
	//==================================================
	
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTournament_05>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//listeners
	//==================================================
	
	protected override void add_listeners()
	{
		base.add_listeners();
		
		PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
	}
	
	//==================================================
	//tutoral highlight specifics
	//==================================================

	protected override Transform get_widget_transform()
	{
		return null;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		//this tutorial requires the register popup submit to fire see the enroll
		//button.  If that button doesn't show and player is still not enrolled,
		//dismiss
		dismiss(UISource.TutorialListener);
	}
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTournament_04)
		{
			unsubscribe_and_show();
		}
	}
	
	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		TutorialManager.show<TutorialTournament_05>();
	}
}
#endregion
#endif
