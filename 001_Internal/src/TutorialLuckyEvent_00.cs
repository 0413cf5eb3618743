/// <summary>
/// Highlights the lucky event toast and re-arms itself after repeated expiries. register does
/// nothing once 20 lucky events have been collected. Otherwise it tracks lineage changes, accepts
/// and expiries, and, if the step is not complete, also waits on the heartbeat. s_expired_counter
/// counts expiries since the last accept or lineage change: four expiries, an accept, then five
/// more resets the tutorial on the fifth. Each beat needs a non-busy UI, an idle map and an active
/// toast, then unsubscribes and shows, or skips the chain at the limit. While shown, the step is
/// dismissed when the toast stops being relevant or its tweens dismiss.
/// </summary>
public class TutorialLuckyEvent_00 : TutorialInteractionHighlight
{
	private const int ACCEPTED_LIMIT = 20;
	private const int EXPIRE_LIMIT = 5;

	private static int s_expired_counter = 0;

	public static void register()
	{
		if (Statistics.get_num_lucky_events_collected() >= ACCEPTED_LIMIT)
		{
			return;
		}

		LineageManager.on_lineage_changed_event += on_lineage_changed_listener;

		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_expired_event += on_lucky_event_expired_listener;
		
		if (TutorialManager.is_complete<TutorialLuckyEvent_00>())
		{
			return;
		}

		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		
		// Tweens.
		ToastBase.on_toast_tweens_dismiss_event += on_toast_tweens_dismiss_listener;
	}
	
	protected override void remove_listeners()
	{
		base.remove_listeners();

		// Tweens.
		ToastBase.on_toast_tweens_dismiss_event -= on_toast_tweens_dismiss_listener;
	}

	// *** VIRTUALS *** //
	
	protected override UnityEngine.Transform get_widget_transform()
	{
		ToastLuckyEvent toast_lucky_event = HUD.Toaster.get<ToastLuckyEvent>();
		return toast_lucky_event.transform;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		
		// Set ultra priority.
		HUD.Toaster.get<ToastLuckyEvent>().set_to_ultra_priority();
	}

	private void on_lucky_event_available_listener(bool available)
	{
		if (!available)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	private void on_toast_tweens_dismiss_listener(ToastBase toast)
	{
		if (toast is ToastLuckyEvent)
		{
			dismiss(UISource.TutorialListener);
		}
	}

	void Update()
	{
		// Has toast.
		ToastLuckyEvent toast = HUD.Toaster.get<ToastLuckyEvent>();
		if (toast == null)
		{
			return;
		}
		
		// If not relevant anymore, dismiss.
		if (!toast.is_relevant())
		{
			dismiss(UISource.TutorialListener);
		}
	}
	
	private static void on_lineage_changed_listener(LineageType previous_lineage, LineageType new_lineage)
	{
		s_expired_counter = 0;
	}
	
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		s_expired_counter = 0;
	}
	
	private static void on_lucky_event_expired_listener(LuckyEvent lucky_event)
	{
		s_expired_counter = s_expired_counter + 1;
		if (s_expired_counter < EXPIRE_LIMIT)
		{
			return;
		}
		
		s_expired_counter = 0;
		
		TutorialManager.reset<TutorialLuckyEvent_00>();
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
		
		if (!HUD.Toaster.is_active<ToastLuckyEvent>())
		{
			return;
		}

		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		if (Statistics.get_num_lucky_events_collected() >= ACCEPTED_LIMIT)
		{
			TutorialManager.skip_tutorial_chain<TutorialLuckyEvent_00>();
		}
		else
		{
			TutorialManager.show<TutorialLuckyEvent_00>();
		}
	}
}
