/*
 * Base class for UI views such as popups, screens and tutorials. It runs their show and dismiss
 * lifecycle, counts requests to disable input, records per-class show and dismiss times, drives
 * countdown labels and throttles flyoff text. show goes through invoke_show, which activates the
 * object, records times and calls on_show_start. That plays the show tweens and schedules two
 * callbacks: one adds the listeners, the other refreshes colliders. dismiss records times and
 * calls on_dismiss_start, which stops coroutines and listeners; on_dismiss_complete then
 * deactivates the object and restores input. tombstone hides an idle view, and resurrect can show
 * it again while keeping its original ShowSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class UIBase : ResourceBase {
	/// <summary>
	/// Static events shared by all instances, raised with the clicked view after
	/// UIManager.incent_redirect has run.
	/// </summary>
	public static event Action<UIBase> on_iron_source_clicked_event = null;
	public static event Action<UIBase> on_tapjoy_clicked_event = null;
	public static event Action<UIBase> on_watch_video_clicked_event = null;

	/// <summary>
	/// Keys into s_time_show and s_time_dismiss. Every show or dismiss writes its category key and
	/// the UIBase key as well as the view's own ClassName, so callers can ask when any popup was
	/// last shown.
	/// </summary>
	public static string CLASS_NAME_POPUP = "PopupBase";
	public static string CLASS_NAME_SCREEN = "ScreenBase";
	public static string CLASS_NAME_TUTORIAL = "TutorialBase";
	public static string CLASS_NAME_UI_BASE = "UIBase";
	/// <summary>
	/// One options object shared by every flyoff; show_flyoff_text resets it before filling it in.
	/// </summary>
	private static readonly Choreography.Options s_flyoff_text_options = new Choreography.Options();
	/// <summary>
	/// Maps a class or category name to Main.SecondsInGame at its last dismiss. It is static, so
	/// the times outlive any single instance.
	/// </summary>
	private static Dictionary<string, double> s_time_dismiss = new Dictionary<string, double>();
	private static Dictionary<string, double> s_time_show = new Dictionary<string, double>();
	/// <summary>
	/// Time.time before which new flyoff text is dropped. It is static, so one flyoff on any view
	/// blocks flyoffs on all views.
	/// </summary>
	private static float s_flyoff_cooldown_end = 0.0f;

	[HideInInspector]
	[SerializeField]
	protected UIButton[] m_buttons;
	/// <summary>
	/// GameObjects currently holding input off, each listed once. Adding the first turns input off;
	/// removing the last turns it back on.
	/// </summary>
	private List<GameObject> m_disable_input_requests = new List<GameObject>();
	private UIDragScrollView[] m_drag_scroll_view;
	protected UnityEngine.Coroutine m_coroutine_refresh;
	/// <summary>
	/// Timer coroutine per label. Stopped or finished timers leave a null entry rather than being
	/// removed.
	/// </summary>
	private Dictionary<UILabel, UnityEngine.Coroutine> m_label_coroutines;
	[HideInInspector]
	[SerializeField]
	protected ParticleSystem[] m_particle_systems;
	/// <summary>
	/// Requesters whose enable_input is deferred by the delayed overload; on_wait_to_enable_input
	/// drains the list.
	/// </summary>
	private List<GameObject> m_pending_input_requests;
	[SerializeField]
	protected bool m_pull_currency_perk = false;
	[SerializeField]
	protected bool m_pull_currency_premium = false;
	[SerializeField]
	protected bool m_pull_currency_soft = false;
	[SerializeField]
	protected bool m_pull_currency_xp = false;
	/// <summary>
	/// Arguments of the last show that activated the view. A show on an already active view
	/// refreshes it and leaves this field unchanged.
	/// </summary>
	protected object[] m_show_args;
	[HideInInspector]
	[SerializeField]
	protected UITweener[] m_tweens;
	[SerializeField]
	protected UITweener[] m_tweens_show;

	protected WidgetUnavailableInfo m_widget_unavailable_info;
	private UnityEngine.Coroutine m_wait_for_dismiss_complete;
	private UnityEngine.Coroutine m_wait_for_show_complete;
	private UnityEngine.Coroutine m_wait_for_show_tweens_complete;
	private UnityEngine.Coroutine m_wait_to_dismiss;
	private UnityEngine.Coroutine m_wait_to_enable_input;
	private UnityEngine.Coroutine m_wait_to_refresh;
	private UnityEngine.Coroutine m_wait_to_update_colliders;
	/// <summary>
	/// Source stored by wait_to_dismiss; on_wait_to_dismiss passes it to dismiss and then resets
	/// it.
	/// </summary>
	private UISource m_wait_to_dismiss_source = UISource.Invalid;

	public UISource DismissSource { get; private set; }
	public UISource ShowSource { get; private set; }

	public bool IsTombstoned { get; private set; }

	public bool PullPerk { get { return m_pull_currency_perk; } }
	public bool PullPremium { get { return m_pull_currency_premium; } }
	public bool PullSoft { get { return m_pull_currency_soft; } }
	public bool PullXP { get { return m_pull_currency_xp; } }

	public bool IsDismissInProgress { get { return (m_wait_for_dismiss_complete != null); } }
	/// <summary>
	/// True only while active with no show or dismiss callback pending; tombstone requires this.
	/// </summary>
	public bool IsIdle { get { return (gameObject.activeSelf && m_wait_for_dismiss_complete == null && m_wait_for_show_complete == null); } }
	/// <summary>
	/// Prunes destroyed or inactive requesters before counting, so reading this can itself turn
	/// input back on.
	/// </summary>
	public bool IsInputDisabled {
		get {
			validate_disable_input_requests();
			return (m_disable_input_requests.Count > 0);
		}
	}
	public bool IsShowInProgress { get { return (m_wait_for_show_complete != null); } }
	public bool IsTransitioning { get { return (m_wait_for_dismiss_complete != null || m_wait_for_show_complete != null); } }
	/// <summary>
	/// Unlike IsInputDisabled, this does not prune, so stale requesters are counted.
	/// </summary>
	public int NumDisableInputRequests { get { return m_disable_input_requests.Count; } }

	/// <summary>
	/// Returns 0 while the class is shown, because the last dismiss is not after the last show.
	/// Example: shown at 100, dismissed at 130, now 150 gives 20. If it was shown again at 140, 130
	/// &lt;= 140 gives 0. Never shown and never dismissed gives -1 &lt;= -1, so 0.
	/// </summary>
	public double SecondsSinceLastDismissed {
		get {
			double time_dismiss = get_time_dismiss(ClassName);
			double time_show = get_time_show(ClassName);

			if (time_dismiss <= time_show) {
				return 0.0;
			}

			return (Main.SecondsInGame - time_dismiss);
		}
	}

	/// <summary>
	/// If the last dismiss came after the last show, this is the length of that showing: shown 100,
	/// dismissed 130 gives 30. Otherwise it is the time since the show: shown 100, now 150 gives
	/// 50. With no records both times are -1, so the result is the current game seconds plus one.
	/// </summary>
	public double SecondsShown {
		get {
			double time_dismiss = get_time_dismiss(ClassName);
			double time_show = get_time_show(ClassName);

			if (time_dismiss > time_show) {
				return (time_dismiss - time_show);
			}

			return (Main.SecondsInGame - time_show);
		}
	}

	public double TimeDismissed { get { return get_time_dismiss(ClassName); } }
	public double TimeShown { get { return get_time_show(ClassName); } }
	/// <summary>
	/// Source that on_dismiss_click passes to dismiss; subclasses override it to label their close
	/// button.
	/// </summary>
	protected virtual UISource UISourceDismiss { get { return UISource.Invalid; } }

	#region GetTime Methods

	/// <summary>
	/// Returns -1 for an empty name or a name never dismissed, so -1 means no record.
	/// </summary>
	public static double get_time_dismiss(string class_name) {
		if (String.IsNullOrEmpty(class_name)) {
			return -1.0;
		}

		double time_dismiss = -1.0;

		if (!s_time_dismiss.TryGetValue(class_name, out time_dismiss)) {
			return -1.0;
		}

		return time_dismiss;
	}

	/// <summary>
	/// Converts the type to its key through StringCache and then uses the string lookup.
	/// </summary>
	public static double get_time_dismiss(Type type) {
		if (type == null) {
			return -1.0;
		}

		return get_time_dismiss(StringCache.get_string(type));
	}

	public static double get_time_dismiss(UIBase ui_base) {
		if (ui_base == null) {
			return -1.0;
		}

		return get_time_dismiss(ui_base.ClassName);
	}

	public static double get_time_dismiss<T>() where T : UIBase {
		return get_time_dismiss(typeof(T));
	}

	/// <summary>
	/// Time of the last dismiss of any PopupBase, because dismiss also writes this category key.
	/// </summary>
	public static double get_time_dismiss_popup() {
		return get_time_dismiss(CLASS_NAME_POPUP);
	}

	public static double get_time_dismiss_tutorial() {
		return get_time_dismiss(CLASS_NAME_TUTORIAL);
	}

	/// <summary>
	/// Same -1 sentinel as get_time_dismiss; the -1.0f literal converts to the same double.
	/// </summary>
	public static double get_time_show(string class_name) {
		if (String.IsNullOrEmpty(class_name)) {
			return -1.0;
		}

		double time_show = -1.0;

		if (!s_time_show.TryGetValue(class_name, out time_show)) {
			return -1.0f;
		}

		return time_show;
	}

	public static double get_time_show(Type type) {
		if (type == null) {
			return -1.0;
		}

		return get_time_show(StringCache.get_string(type));
	}

	public static double get_time_show(UIBase ui_base) {
		if (ui_base == null) {
			return -1.0;
		}

		return get_time_show(ui_base.ClassName);
	}

	public static double get_time_show<T>() where T : UIBase {
		return get_time_show(typeof(T));
	}

	public static double get_time_show_popup() {
		return get_time_show(CLASS_NAME_POPUP);
	}

	public static double get_time_show_tutorial() {
		return get_time_show(CLASS_NAME_TUTORIAL);
	}

	#endregion

	public virtual void on_dismiss_click() {
		dismiss(UISourceDismiss);
	}

	/// <summary>
	/// Offline shows an error; already logged in opens the social popup. Otherwise input is
	/// disabled, both login outcome events are subscribed and login starts, and a thrown exception
	/// is handled like a failed login. The 20 second enable is scheduled in every branch that
	/// reaches it, as a fallback if neither event fires.
	/// </summary>
	public virtual void on_game_social_click() {
		if (!NetworkStateManager.isConnected) {
			PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_NO_INTERNET"));
			return;
		}

		if (GameSocialManager.IsLoggedIn) {
			PopupManager.show<PopupGameSocial>(UISource.UIBaseButtonGameSocial);
			return;
		}

		try {
			disable_input(this);
			GameSocialManager.on_game_social_login_complete_event += on_game_social_login_complete_listener;
			GameSocialManager.on_game_social_login_failed_event += on_game_social_login_failed_listener;
			GameSocialManager.login();
		} catch (Exception) {
			on_game_social_login_failed_listener();
		}

		wait_to_enable_input(20.0f);
	}

	/// <summary>
	/// Does nothing while gameplay automation runs, and returns silently if Facebook is not
	/// initialized yet.
	/// </summary>
	public void on_facebook_connect_click() {
		if (GameplayAutomation.IsActive) {
			return;
		}

		if (!NetworkStateManager.isConnected) {
			PopupManager.show<PopupNoInternet>(UISource.UIBaseButtonFacebookConnect);
			return;
		}

		if (!GCFacebookManager.Instance.IsInitialized) {
			return;
		}

		PopupManager.show<PopupFacebookConnecting>(UISource.UIBaseButtonFacebookConnect);
	}

	public void on_facebook_inbox_click() {
		if (!NetworkStateManager.isConnected) {
			PopupManager.show<PopupNoInternet>(UISource.UIBaseButtonFacebookInbox);
			return;
		}

		if (GCFacebookManager.Instance.IsLoggedIn) {
			ScreenManager.show<ScreenFacebookInbox>(UISource.UIBaseButtonFacebookInbox);
		} else {
			PopupManager.show<PopupFacebookInfo>(UISource.UIBaseButtonFacebookInbox);
		}
	}

	/// <summary>
	/// The redirect runs before the static event, so listeners see the state after the redirect.
	/// </summary>
	public virtual void on_iron_source_click() {
		UIManager.incent_redirect(this, IncentType.IronSource);

		if (on_iron_source_clicked_event != null) {
			on_iron_source_clicked_event(this);
		}
	}

	public virtual void on_tapjoy_click() {
		UIManager.incent_redirect(this, IncentType.Tapjoy);

		if (on_tapjoy_clicked_event != null) {
			on_tapjoy_clicked_event(this);
		}
	}

	public virtual void on_watch_video_click() {
		UIManager.incent_redirect(this, IncentType.Video);

		if (on_watch_video_clicked_event != null) {
			on_watch_video_clicked_event(this);
		}
	}

	/// <summary>
	/// If invoke_show throws, the error is logged, the view is deactivated and navigation falls
	/// back to ScreenMap. When ScreenMap itself fails it only deactivates, so it does not try to go
	/// back to itself.
	/// </summary>
	public virtual void show(params object[] args) {
		try {
			invoke_show(args);
		} catch (Exception e) {
			ErrorManager.log(e);

			NGUITools.SetActive(this, false);

			if (this is ScreenMap) {
				return;
			}

			ScreenManager.go_back_to<ScreenMap>(UISource.UIBaseInvokeException);
		}
	}

	public void disable_input(MonoBehaviour requester) {
		if (requester != null) {
			disable_input(requester.gameObject);
		}
	}

	/// <summary>
	/// Ignored while inactive or for a duplicate requester. Only the first request turns input off:
	/// if A and then B disable input, it stays off until both are removed.
	/// </summary>
	public void disable_input(GameObject requester) {
		if (requester == null || !gameObject.activeSelf || m_disable_input_requests.Contains(requester)) {
			return;
		}

		m_disable_input_requests.Add(requester);

		if (m_disable_input_requests.Count > 1) {
			return;
		}

		toggle_input(false);
	}

	/// <summary>
	/// Ignored while a dismiss is pending, or while inactive unless tombstoned, since a tombstoned
	/// view is inactive but still counts as open. Any unavailable-info widget is returned to the
	/// pool before on_dismiss_start runs.
	/// </summary>
	public void dismiss(UISource source) {
		if (IsDismissInProgress) {
			return;
		}

		if (!gameObject.activeSelf && !IsTombstoned) {
			return;
		}

		DismissSource = source;

		double elapsed_seconds = Main.SecondsInGame;

		// Only one category key is written, checked in this order, and then the UIBase and own
		// class keys are written.
		if (this is PopupBase) {
			s_time_dismiss[CLASS_NAME_POPUP] = elapsed_seconds;
		} else if (this is ScreenBase) {
			s_time_dismiss[CLASS_NAME_SCREEN] = elapsed_seconds;
		} else if (this is TutorialBase) {
			s_time_dismiss[CLASS_NAME_TUTORIAL] = elapsed_seconds;
		}

		s_time_dismiss[CLASS_NAME_UI_BASE] = elapsed_seconds;
		s_time_dismiss[ClassName] = elapsed_seconds;

		if (m_widget_unavailable_info != null) {
			m_widget_unavailable_info.return_to_pool(true);
			m_widget_unavailable_info = null;
		}

		on_dismiss_start();
	}

	/// <summary>
	/// A null requester still prunes stale requests, which may turn input back on.
	/// </summary>
	public void enable_input(MonoBehaviour requester) {
		if (requester != null) {
			enable_input(requester.gameObject);
		} else {
			validate_disable_input_requests();
		}
	}

	/// <summary>
	/// An unknown requester, or an inactive view, falls back to pruning instead of removing
	/// anything.
	/// </summary>
	public void enable_input(GameObject requester) {
		if (requester == null || !gameObject.activeSelf || !m_disable_input_requests.Contains(requester)) {
			validate_disable_input_requests();
			return;
		}

		m_disable_input_requests.Remove(requester);

		if (m_disable_input_requests.Count > 0) {
			return;
		}

		toggle_input(true);
	}

	/// <summary>
	/// Uses the same handle field, m_wait_to_enable_input, as wait_to_enable_input.
	/// </summary>
	public void enable_input(MonoBehaviour requester, float delay) {
		if (requester != null) {
			enable_input(requester.gameObject, ref m_wait_to_enable_input, delay);
		} else {
			validate_disable_input_requests();
		}
	}

	/// <summary>
	/// Adds the requester to the pending list without duplicates and schedules the release through
	/// UIManager. The request itself is removed only when on_wait_to_enable_input runs.
	/// </summary>
	public void enable_input(GameObject requester, ref UnityEngine.Coroutine coroutine, float delay) {
		if (m_pending_input_requests == null) {
			m_pending_input_requests = new List<GameObject>();
		}

		m_pending_input_requests.add_unique(requester);

		UIManager.ui_wait_to_call(on_wait_to_enable_input, ref coroutine, delay);
	}

	public virtual bool on_incent_complete(int points = 0) {
		return false;
	}

	/// <summary>
	/// Clearing the cache makes the next toggle_input collect the buttons from the children again,
	/// so buttons of attached resources are included.
	/// </summary>
	public void on_resource_attached(GameObject resource) {
		m_buttons = null;
	}

	/// <summary>
	/// Clearing these handles stops IsShowInProgress, IsDismissInProgress and IsIdle from reporting
	/// transitions whose coroutines were stopped.
	/// </summary>
	public override void on_stop_all_coroutines() {
		base.on_stop_all_coroutines();

		m_coroutine_refresh = null;
		m_wait_for_dismiss_complete = null;
		m_wait_for_show_complete = null;
		m_wait_for_show_tweens_complete = null;
		m_wait_to_dismiss = null;
		m_wait_to_enable_input = null;
		m_wait_to_refresh = null;
	}

	/// <summary>
	/// Refuses back navigation while any live input-disable request remains. The return value tells
	/// the caller whether a dismiss was requested.
	/// </summary>
	public virtual bool navigate_backwards() {
		validate_disable_input_requests();

		if (m_disable_input_requests.Count > 0) {
			return false;
		}

		dismiss(UISource.NavigateBackwards);
		return true;
	}

	public virtual void on_purchase_complete(ProductBase product) {
	}

	public virtual void refresh() {
	}

	/// <summary>
	/// The default ignores the arguments; invoke_show calls this when shown while already active.
	/// </summary>
	public virtual void refresh(params object[] args) {
		refresh();
	}

	/// <summary>
	/// Works only on a tombstoned view that is not dismissing, and only from the two manager
	/// resurrect sources. IsTombstoned is still true inside invoke_show, so the original ShowSource
	/// is kept.
	/// </summary>
	public void resurrect(UISource source) {
		if (!IsTombstoned || IsDismissInProgress) {
			return;
		}

		if (source != UISource.PopupManagerResurrect && source != UISource.ScreenManagerResurrect) {
			return;
		}

		invoke_show(source);
	}

	public void show_facebook_request(CurrencyType currency_type) {
		if (!NetworkStateManager.isConnected) {
			PopupManager.show<PopupNoInternet>(UISource.UIBaseButtonFacebookRequest);
			return;
		}

		if (!GCFacebookManager.Instance.IsLoggedIn) {
			PopupManager.show<PopupFacebookInfo>(UISource.UIBaseButtonFacebookRequest);
			return;
		}

		if (FacebookRewardManager.can_send_requests(EnumCache.CURRENCY_TYPE[currency_type])) {
			ScreenManager.show<ScreenFacebookRequest>(currency_type, UISource.UIBaseButtonFacebookRequest);
		} else {
			PopupManager.show<PopupFacebookLimitReached>(false, UISource.UIBaseButtonFacebookRequest);
		}
	}

	public void show_widget_unavailable_info(Transform anchor, string text, Transform parent = null) {
		show_widget_unavailable_info<WidgetUnavailableInfo>(anchor, text, parent);
	}

	/// <summary>
	/// A widget of another type goes back to the pool. A widget of the same type on the same anchor
	/// is kept as is. One on a different anchor is dismissed, and its hide callback pools it later.
	/// A new widget is then created under the parent, which defaults to the anchor.
	/// </summary>
	public void show_widget_unavailable_info<T>(Transform anchor, string text, Transform parent = null) where T : WidgetUnavailableInfo {
		if (m_widget_unavailable_info != null && m_widget_unavailable_info.GetType() != typeof(T)) {
			m_widget_unavailable_info.return_to_pool(true);
			m_widget_unavailable_info = null;
		}

		if (m_widget_unavailable_info != null) {
			if (m_widget_unavailable_info.Anchor == anchor) {
				return;
			}

			m_widget_unavailable_info.dismiss(false);
		}

		if (parent == null) {
			parent = anchor;
		}

		m_widget_unavailable_info = ResourceManager.create<T>(UIPrefabReferences.get_resource_id<T>(), parent, true);
		m_widget_unavailable_info.show(anchor, text, on_widget_unavailable_info_hide_complete);
	}

	/// <summary>
	/// Only an idle view can be tombstoned. It is flagged first, then deactivated with input
	/// restored, and then on_tombstone stops its coroutines and listeners.
	/// </summary>
	public void tombstone() {
		if (!IsIdle || IsDismissInProgress) {
			return;
		}

		IsTombstoned = true;
		revert_states();

		on_tombstone();
	}

	/// <summary>
	/// Null entries go first because the second predicate reads activeInHierarchy. Destroyed Unity
	/// objects compare equal to null. Input is turned back on only if pruning empties a non-empty
	/// list.
	/// </summary>
	public void validate_disable_input_requests() {
		if (m_disable_input_requests.Count == 0) {
			return;
		}

		m_disable_input_requests.RemoveAll((x) => { return x == null; });
		m_disable_input_requests.RemoveAll((x) => { return x.activeInHierarchy == false; });

		if (m_disable_input_requests.Count > 0) {
			return;
		}

		toggle_input(true);
	}

	/// <summary>
	/// Removing first means repeated calls never subscribe a handler twice.
	/// </summary>
	protected virtual void add_listeners() {
		remove_listeners();

		AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
		AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
		Main.on_main_midnight_updated_event += on_main_midnight_updated_listener;
		Main.on_main_pause_event += on_main_pause_listener;
		Main.on_main_unpause_event += on_main_unpause_listener;
		SaveSystem.on_save_system_load_finished_event += on_save_system_load_finished_listener;
	}

	protected virtual void remove_listeners() {
		AdSystem.OnInterstitialDismissedEvent -= on_interstitial_dismissed_listener;
		AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
		Main.on_main_midnight_updated_event -= on_main_midnight_updated_listener;
		Main.on_main_pause_event -= on_main_pause_listener;
		Main.on_main_unpause_event -= on_main_unpause_listener;
		SaveSystem.on_save_system_load_finished_event -= on_save_system_load_finished_listener;
	}

	/// <summary>
	/// The default of 0 makes start_timer(label) a no-op, and a running timer ends at its first
	/// poll unless overridden.
	/// </summary>
	protected virtual double get_timer_seconds(UILabel label) {
		return 0;
	}

	protected virtual void on_dismiss_complete() {
		IsTombstoned = false;
		revert_states();
	}

	/// <summary>
	/// A tombstoned view is inactive and cannot run its own coroutines, so its completion is
	/// scheduled through UIManager instead.
	/// </summary>
	protected virtual void on_dismiss_start() {
		this.stop_all_coroutines();
		remove_listeners();

		UIHelper.stop(m_particle_systems, true);

		if (IsTombstoned) {
			UIManager.ui_wait_to_call(on_wait_for_dismiss_complete, ref m_wait_for_dismiss_complete, 0.0f);
		} else {
			this.wait_to_call(on_wait_for_dismiss_complete, ref m_wait_for_dismiss_complete, 0.0f);
		}
	}

	protected virtual void on_show_complete() {
		add_listeners();
	}

	/// <summary>
	/// A view that fails validation is dismissed at once. Show completion, which adds the
	/// listeners, is scheduled with no delay. Tween completion waits for the returned tween time
	/// plus 0.01 s.
	/// </summary>
	protected virtual void on_show_start() {
		if (!IsValidated) {
			dismiss(UISource.InvalidState);
			return;
		}

		float tween_time = UIHelper.play(m_tweens_show, true, true);

		this.wait_to_call(on_wait_for_show_complete, ref m_wait_for_show_complete, 0.0f);
		this.wait_to_call(on_wait_for_show_tweens_complete, ref m_wait_for_show_tweens_complete, tween_time + 0.01f);
	}

	protected virtual void on_timer_changed(UILabel label, double seconds) {
	}

	protected virtual void on_timer_complete(UILabel label) {
	}

	protected virtual void on_tombstone() {
		this.stop_all_coroutines();
		remove_listeners();
	}

	/// <summary>
	/// Colliders are refreshed one callback later, after the show tweens have run, so they match
	/// the widgets' final sizes.
	/// </summary>
	protected virtual void on_wait_for_show_tweens_complete() {
		m_wait_for_show_tweens_complete = null;
		this.wait_to_call(on_wait_to_update_colliders, ref m_wait_to_update_colliders, 0.0f);
	}

	/// <summary>
	/// The stored source is read by dismiss before it is reset.
	/// </summary>
	void on_wait_to_dismiss() {
		m_wait_to_dismiss = null;
		dismiss(m_wait_to_dismiss_source);
		m_wait_to_dismiss_source = UISource.Invalid;
	}

	protected virtual void on_wait_to_refresh() {
		m_wait_to_refresh = null;
		refresh();
	}

	void on_wait_for_show_complete() {
		m_wait_for_show_complete = null;
		on_show_complete();
	}

	/// <summary>
	/// The field is cleared only for the current widget, because a replaced widget can finish
	/// hiding after a new one was created. The widget is pooled either way.
	/// </summary>
	protected void on_widget_unavailable_info_hide_complete(WidgetUnavailableInfo widget) {
		if (widget == m_widget_unavailable_info) {
			m_widget_unavailable_info = null;
		}

		widget.return_to_pool(true);
	}

	protected void show_flyoff_text(string text, UIButton button) {
		show_flyoff_text(text, button != null ? button.FlyoffOrigin : null);
	}

	/// <summary>
	/// The cooldown is whatever show_flyoff returns: at Time.time 10.0 with a return of 1.5, every
	/// flyoff from any view is dropped until 11.5.
	/// </summary>
	protected void show_flyoff_text(string text, Transform origin) {
		if (Time.time < s_flyoff_cooldown_end) {
			return;
		}

		s_flyoff_text_options.reset();
		s_flyoff_text_options.BezierOptions.Start = origin;
		s_flyoff_text_options.Text = text;
		s_flyoff_cooldown_end = Time.time + FlyoffManager.show_flyoff<FlyoffTextUp>(s_flyoff_text_options);
	}

	protected void start_timer(UILabel label) {
		start_timer(label, get_timer_seconds(label));
	}

	protected void start_timer(UILabel[] labels) {
		if (ZooHelper.is_null_empty(labels)) {
			return;
		}

		for (int i = 0; i < labels.Length; ++i) {
			UILabel label = labels[i];
			start_timer(label, get_timer_seconds(label));
		}
	}

	/// <summary>
	/// Stops the old timer first, so restarting a label replaces its coroutine. A null label or
	/// seconds &lt;= 0 leaves it stopped at zero.
	/// </summary>
	protected void start_timer(UILabel label, double seconds) {
		stop_timer(label);

		if (label == null || seconds <= 0.0) {
			return;
		}

		if (m_label_coroutines == null) {
			m_label_coroutines = new Dictionary<UILabel, UnityEngine.Coroutine>();
		}

		UnityEngine.Coroutine coroutine = null;
		this.start_coroutine(timer_coroutine(label, seconds), ref coroutine);
		m_label_coroutines[label] = coroutine;
	}

	protected void start_timer(UILabel[] labels, double seconds) {
		if (ZooHelper.is_null_empty(labels)) {
			return;
		}

		for (int i = 0; i < labels.Length; ++i) {
			start_timer(labels[i], seconds);
		}
	}

	/// <summary>
	/// Shows zero on the label, marks its entry null and stops any coroutine it had.
	/// </summary>
	protected void stop_timer(UILabel label) {
		if (label == null) {
			return;
		}

		if (m_label_coroutines == null) {
			m_label_coroutines = new Dictionary<UILabel, UnityEngine.Coroutine>();
		}

		UIHelper.set_timer(label, 0.0);

		UnityEngine.Coroutine coroutine = null;
		m_label_coroutines.TryGetValue(label, out coroutine);

		m_label_coroutines[label] = null;
		this.stop_coroutine(ref coroutine);
	}

	protected virtual void toggle_additional_input(bool available) {
	}

	/// <summary>
	/// Only one delayed dismiss source is kept, so a later call overwrites an earlier one.
	/// </summary>
	protected void wait_to_dismiss(float seconds, UISource source) {
		m_wait_to_dismiss_source = source;

		this.wait_to_call(on_wait_to_dismiss, ref m_wait_to_dismiss, seconds);
	}

	protected void wait_to_enable_input(float seconds) {
		this.wait_to_call(on_wait_to_enable_input, ref m_wait_to_enable_input, seconds);
	}

	protected void wait_to_refresh(float seconds) {
		this.wait_to_call(on_wait_to_refresh, ref m_wait_to_refresh, seconds);
	}

	/// <summary>
	/// Releases this view's own request first, then each deferred requester, then clears the list.
	/// </summary>
	void on_wait_to_enable_input() {
		m_wait_to_enable_input = null;
		enable_input(this);

		if (m_pending_input_requests.is_null_or_empty()) {
			return;
		}

		for (int i = 0; i < m_pending_input_requests.Count; ++i) {
			enable_input(m_pending_input_requests[i]);
		}

		m_pending_input_requests.Clear();
	}

	void on_wait_for_dismiss_complete() {
		m_wait_for_dismiss_complete = null;
		on_dismiss_complete();
	}

	void on_wait_to_update_colliders() {
		m_wait_to_update_colliders = null;
		update_colliders();
	}

	/// <summary>
	/// On an already active view this only refreshes with the new arguments. Otherwise it activates
	/// the view and records the show. ShowSource is left alone when resurrecting from a tombstone,
	/// and DismissSource and the tombstone flag are cleared.
	/// </summary>
	void invoke_show(params object[] args) {
		UISource source = ZooHelper.get_enum(args, UISource.Invalid);

		if (gameObject.activeSelf) {
			refresh(args);
			return;
		}

		NGUITools.SetActive(this, true);

		m_show_args = args;

		if (!IsTombstoned) {
			ShowSource = source;
		}
		DismissSource = UISource.Invalid;
		IsTombstoned = false;

		double elapsed_seconds = Main.SecondsInGame;

		if (this is PopupBase) {
			s_time_show[CLASS_NAME_POPUP] = elapsed_seconds;
		} else if (this is ScreenBase) {
			s_time_show[CLASS_NAME_SCREEN] = elapsed_seconds;
		} else if (this is TutorialBase) {
			s_time_show[CLASS_NAME_TUTORIAL] = elapsed_seconds;
		}

		s_time_show[CLASS_NAME_UI_BASE] = elapsed_seconds;
		s_time_show[ClassName] = elapsed_seconds;

		on_show_start();
	}

	void revert_states() {
		NGUITools.SetActive(this, false);
		toggle_input(true);

		m_disable_input_requests.Clear();
	}

	/// <summary>
	/// Buttons and drag scroll views, including inactive children, are collected lazily and then
	/// cached. The requests list is passed along with the new state.
	/// </summary>
	void toggle_input(bool is_available) {
		if (m_buttons.is_null_empty()) {
			m_buttons = GetComponentsInChildren<UIButton>(true);
		}

		if (m_drag_scroll_view.is_null_empty()) {
			m_drag_scroll_view = GetComponentsInChildren<UIDragScrollView>(true);
		}

		UIHelper.toggle_available(m_buttons, is_available, m_disable_input_requests);
		UIHelper.toggle_available(m_drag_scroll_view, is_available, m_disable_input_requests);

		toggle_additional_input(is_available);
	}

	void update_colliders() {
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);

		for (int i = 0, size = widgets.Length; i < size; ++i) {
			NGUITools.UpdateWidgetCollider(widgets[i]);
		}
	}

	/// <summary>
	/// Waits one frame before the first display. Each loop polls get_timer_seconds, so the subclass
	/// owns the remaining time, and the poll rate drops as the time grows: 90000 s waits a minute,
	/// 5000 s waits 10 s, 120 s uses WAIT_FOR_TIMER. The loop ends at zero or when the label is
	/// destroyed; the label then shows zero, waits once more, and on_timer_complete runs.
	/// </summary>
	IEnumerator timer_coroutine(UILabel label, double seconds) {
		yield return null;

		if (label != null) {
			NGUITools.SetActive(label, true);
			UIHelper.set_timer(label, seconds);
		}

		while (label != null && seconds > 0.0) {
			seconds = get_timer_seconds(label);
			UIHelper.set_timer(label, seconds);
			on_timer_changed(label, seconds);

			if (seconds > 86400.0) {
				yield return TimeHelper.WAIT_FOR_MINUTE;
			} else if (seconds > 3600.0) {
				yield return TimeHelper.WAIT_FOR_SECONDS_10;
			} else {
				yield return UIManager.WAIT_FOR_TIMER;
			}
		}

		UIHelper.set_timer(label, 0.0);

		yield return UIManager.WAIT_FOR_TIMER;
		on_timer_complete(label);

		m_label_coroutines[label] = null;
	}

	protected virtual void on_game_social_login_complete_listener() {
		enable_input(this);

		GameSocialManager.on_game_social_login_complete_event -= on_game_social_login_complete_listener;
		GameSocialManager.on_game_social_login_failed_event -= on_game_social_login_failed_listener;
		PopupManager.show<PopupGameSocial>(UISource.UIBaseButtonGameSocial);
	}

	protected virtual void on_game_social_login_failed_listener() {
		enable_input(this);

		GameSocialManager.on_game_social_login_complete_event -= on_game_social_login_complete_listener;
		GameSocialManager.on_game_social_login_failed_event -= on_game_social_login_failed_listener;
		PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_GOOGLE_PLAY_CANNOT_LOGIN"));
	}

	/// <summary>
	/// Interstitials whose provider name contains InternalInterstitial do not block input.
	/// </summary>
	protected void on_interstitial_displayed_listener(string provider, string placement_alias) {
		if (provider.Contains("InternalInterstitial")) {
			return;
		}

		disable_input(this);
	}

	protected void on_interstitial_dismissed_listener(string provider, string placement_alias) {
		enable_input(this);
	}

	protected virtual void on_main_midnight_updated_listener() {
		refresh();
	}

	protected virtual void on_main_pause_listener() {
	}

	protected virtual void on_main_unpause_listener() {
	}

	protected virtual void on_save_system_load_finished_listener() {
	}

	protected virtual void OnDestroy() {
		remove_listeners();
	}

	/// <summary>
	/// A disabled view, whether dismissed or tombstoned, gets no events; on_show_complete
	/// subscribes again.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();
		remove_listeners();
	}

	/// <summary>
	/// Both sources start as Invalid, and m_tweens is reset before any show.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		DismissSource = UISource.Invalid;
		ShowSource = UISource.Invalid;

		UIHelper.reset(m_tweens, true);
	}
}
