/*
 * Runs a two-step Tapjoy tutorial chain. TutorialTapjoy_00 listens to the tutorial heartbeat and
 * keeps retrying until the UI and map are idle, no cooldown is running and the Tapjoy toast is up.
 * It then either skips itself or highlights the toast until the toast is clicked or its dismiss
 * tweens end. Dismissing 00 triggers TutorialTapjoy_01, a watch-video step that is skipped when no
 * video is available.
 */
using UnityEngine;

public class TutorialTapjoy_00 : TutorialInteractionHighlight
{
	//==================================================
	//at execution
	//==================================================

	public static void register()
	{
		// When this check over 00 and 01 passes, no heartbeat listener is added, so 00 cannot
		// start this run.
		if (TutorialManager.is_complete<TutorialTapjoy_00, TutorialTapjoy_01>())
		{
			return;
		}

		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	//==================================================
	//listeners
	//==================================================

	protected override void add_listeners()
	{
		base.add_listeners();

		ToastBase.on_toast_tweens_dismiss_event += on_toast_tweens_dismiss_listener;
		ToastBase.on_toast_click_event += on_toast_clicked_event;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		ToastBase.on_toast_tweens_dismiss_event -= on_toast_tweens_dismiss_listener;
		ToastBase.on_toast_click_event -= on_toast_clicked_event;
	}

	//==================================================
	//tutoral highlight specifics
	//==================================================

	protected override Transform get_widget_transform()
	{
		ToastTapjoy toast_tapjoy = HUD.Toaster.get<ToastTapjoy>();
		// Reached only after unsubscribe_and_show found the toast active, so get is expected to
		// return it here.
		UIHelper.restore_buttons(toast_tapjoy);
		return toast_tapjoy.transform;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		HUD.Toaster.get<ToastTapjoy>().set_to_ultra_priority();
	}

	private void on_toast_clicked_event(ToastBase toast)
	{
		if (toast is ToastTapjoy)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private void on_toast_tweens_dismiss_listener(ToastBase toast)
	{
		if (toast is ToastTapjoy)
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
		// Each failed check returns while still subscribed, so the next heartbeat tries again.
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
		
		if (!HUD.Toaster.is_active<ToastTapjoy>())
		{
			return;
		}
		
		// Unsubscribed only after every check passes and before skip or show, so later heartbeats
		// cannot run this a second time.
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		// A player who already has Tapjoy points gets the step marked skipped instead of shown.
		if (IncentivizeManager.has_points(IncentType.Tapjoy))
		{
			TutorialManager.skip<TutorialTapjoy_00>();
		}
		else
		{
			TutorialManager.show<TutorialTapjoy_00>();
		}
	}
}

public class TutorialTapjoy_01 : TutorialBase
{
	//==================================================
	//fields
	//==================================================

	[SerializeField] private CurrencyDelta m_currency;

	//==================================================
	//at execution
	//==================================================
	
	public static void register()
	{
		if (TutorialManager.is_complete<TutorialTapjoy_01>())
		{
			return;
		}
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	//==================================================
	//tutorial specifics
	//==================================================

	public override void on_watch_video_click()
	{
		base.on_watch_video_click();

		// Clicking the video button credits the serialized currency as offer-wall points and marks
		// the reward vault as pending for Tapjoy.
		IncentivizeManager.add_offer_wall_points(this.m_currency);
		PopupRewardVault.Pending = IncentType.Tapjoy;
	}

	public override bool on_incent_complete(int points = 0)
	{
		return true;
	}

	//==================================================
	//listeners
	//==================================================
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTapjoy_00)
		{
			unsubscribe_and_show();
		}
	}
	
	/// <summary>
	/// This listener never unsubscribes. If no video is available, the step is skipped instead of shown.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		if (!IncentivizeManager.IsVideoAvailable)
		{
			TutorialManager.skip<TutorialTapjoy_01>();
			return;
		}
		
		TutorialManager.show<TutorialTapjoy_01>();
	}
}
