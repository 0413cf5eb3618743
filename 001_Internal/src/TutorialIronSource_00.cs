/// <summary>
/// Highlights the IronSource toast. Unless is_complete returns true for IronSource_00 and
/// IronSource_01, register subscribes to the heartbeat. Each beat checks, in order, that the UI is
/// not busy, the map is idle, there is no cooldown, TutorialRewardCrates_08 is complete and the
/// toast is active; any failed check keeps the subscription for the next beat. Once all checks
/// pass, the step unsubscribes, then either skips itself if IronSource points already exist or
/// shows. While shown, it raises the toast to ultra priority and restores the toast's buttons. It
/// is dismissed when the toast is clicked or its tweens dismiss.
/// </summary>
public class TutorialIronSource_00 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialIronSource_00, TutorialIronSource_01>())
		{
			return;
		}
		
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		// Buttons.
		ToastBase.on_toast_click_event += on_toast_clicked_listener;

		// Tweens.
		ToastBase.on_toast_tweens_dismiss_event += on_toast_tweens_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		// Buttons.
		ToastBase.on_toast_click_event -= on_toast_clicked_listener;

		// Tweens.
		ToastBase.on_toast_tweens_dismiss_event -= on_toast_tweens_dismiss_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		
		// Set ultra priority for iron source.
		HUD.Toaster.get<ToastIronSource>().set_to_ultra_priority();
	}

	// *** VIRTUALS *** //

	protected override UnityEngine.Transform get_widget_transform()
	{
		ToastIronSource toast_iron_source = HUD.Toaster.get<ToastIronSource>();
		UIHelper.restore_buttons(toast_iron_source);
		return toast_iron_source.transform;
	}

	// *** LISTENERS *** //

	private void on_toast_clicked_listener(ToastBase toast)
	{
		if (toast is ToastIronSource)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private void on_toast_tweens_dismiss_listener(ToastBase toast)
	{
		if (toast is ToastIronSource)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!ScreenMap.IsMapIdle)
		{
			return;
		}

		if (TutorialManager.is_on_cooldown())
		{
			return;
		}

		if (!TutorialManager.is_complete<TutorialRewardCrates_08>())
		{
			return;
		}

		if (!HUD.Toaster.is_active<ToastIronSource>())
		{
			return;
		}

		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		if (IncentivizeManager.has_points(IncentType.IronSource))
		{
			TutorialManager.skip<TutorialIronSource_00>();
			return;
		}
		
		TutorialManager.show<TutorialIronSource_00>();
	}
}
