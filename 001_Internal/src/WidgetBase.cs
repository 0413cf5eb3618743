/*
 * A base component for UI widgets that runs show and dismiss transitions, counts requests to
 * disable input, and drives countdown timers on labels. show and dismiss stop running coroutines
 * and tweens, then play the matching tween set or skip it. They either wait out the returned
 * duration in a coroutine or finish at once, and finishing a dismiss deactivates the object. Input
 * stays off while any requester is listed, and delayed re-enables are queued in a pending list.
 * Each label's timer is its own coroutine that polls get_timer_seconds less often for longer
 * durations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WidgetBase : ResourceBase {
	/// <summary>
	/// Shared by every widget instance and reset before each flyoff, so only its current contents
	/// matter.
	/// </summary>
	private static readonly Choreography.Options s_flyoff_text_options = new Choreography.Options();
	/// <summary>
	/// Time.time before which new flyoff text is dropped; it is static, so all widgets share one
	/// cooldown.
	/// </summary>
	private static float s_flyoff_cooldown_end = 0f;

	/// <summary>
	/// Filled lazily by toggle_input, including inactive children; on_resource_attached nulls it so
	/// the next toggle collects them again.
	/// </summary>
	[HideInInspector][SerializeField] private UIButton[] m_buttons;
	[HideInInspector][SerializeField] private UIDragScrollView[] m_drag_scroll_view;
	[HideInInspector][SerializeField] private UITweener[] m_tweens;
	[SerializeField] protected UITweener[] m_tweens_dismiss;
	[SerializeField] protected UITweener[] m_tweens_show;

	/// <summary>
	/// Each distinct requester counts once, and input stays off while this list is non-empty.
	/// </summary>
	private List<GameObject> m_disable_input_requests = new List<GameObject>();
	private bool m_is_tween_skipped;
	/// <summary>
	/// Requesters whose enable was delayed; on_wait_to_enable_input drains and clears it.
	/// </summary>
	private List<GameObject> m_pending_input_requests;
	private UIBase m_ui_base;
	private Coroutine m_wait_for_dismiss_complete;
	private Coroutine m_wait_for_show_complete;
	private Coroutine m_wait_to_dismiss;
	private Coroutine m_wait_to_enable_input;
	private Coroutine m_wait_to_refresh;

	/// <summary>
	/// One timer coroutine per label; entries are set to null when stopped or finished rather than
	/// removed.
	/// </summary>
	private Dictionary<UILabel, Coroutine> m_label_coroutines = new Dictionary<UILabel, Coroutine>();

	public bool IsDismissInProgress { get { return (m_wait_for_dismiss_complete != null); } }
	/// <summary>
	/// Uses activeSelf, while IsShowing uses activeInHierarchy, so a widget under an inactive
	/// parent can be idle but not showing.
	/// </summary>
	public bool IsIdle { get { return (gameObject.activeSelf && (m_wait_for_dismiss_complete == null) && (m_wait_for_show_complete == null)); } }
	public bool IsOnScreen {
		get {
			float x = transform.position.x;
			float y = transform.position.y;
			// Tests the world position against -1..1 on both axes; for example x = 1.5 counts as
			// off screen even while active.
			return (x >= -1f && x <= 1f && y >= -1f && y <= 1f && gameObject.activeInHierarchy);
		}
	}
	public bool IsShowing { get { return (gameObject.activeInHierarchy && (m_wait_for_dismiss_complete == null) && (m_wait_for_show_complete == null)); } }
	public bool IsShowInProgress { get { return (m_wait_for_show_complete != null); } }
	public bool IsTransitioning { get { return (IsDismissInProgress || IsShowInProgress); } }

	public void assign_scroll_view(UIScrollView scroll_view) {
		if (ZooHelper.is_null_empty(m_drag_scroll_view)) {
			m_drag_scroll_view = GetComponentsInChildren<UIDragScrollView>(true);
		}

		for(int i = 0; i < m_drag_scroll_view.Length; i++) {
			m_drag_scroll_view[i].scrollView = scroll_view;
		}
	}

	public void disable_input(MonoBehaviour requester) {
		if (requester != null) {
			disable_input(requester.gameObject);
		}
	}

	public void disable_input(GameObject requester) {
		// Null requesters, an inactive widget and duplicate requests are ignored, so one requester
		// cannot stack multiple locks.
		if (requester == null || !gameObject.activeSelf || m_disable_input_requests.Contains(requester)) {
			return;
		}

		m_disable_input_requests.Add(requester);

		// Only the first request touches the buttons; if A then B disable, B is just recorded.
		if (m_disable_input_requests.Count > 1) {
			return;
		}

		toggle_input(false);
	}

	public void dismiss(bool is_tween_skipped = false) {
		if (!gameObject.activeSelf || IsDismissInProgress) {
			return;
		}

		m_is_tween_skipped = is_tween_skipped;
		on_dismiss_start();
	}

	public void enable_input(MonoBehaviour requester) {
		if (requester != null) {
			enable_input(requester.gameObject);
		}
		else {
			// With no requester, stale entries are pruned instead.
			validate_disable_input_requests();
		}
	}

	public void enable_input(GameObject requester) {
		// An unknown requester still prunes destroyed or inactive entries, which may re-enable
		// input.
		if (requester == null || !gameObject.activeSelf || !m_disable_input_requests.Contains(requester)) {
			validate_disable_input_requests();
			return;
		}

		m_disable_input_requests.Remove(requester);

		// Input stays off until the last requester is removed.
		if (m_disable_input_requests.Count > 0) {
			return;
		}

		toggle_input(true);
	}

	public void enable_input(MonoBehaviour requester, float delay) {
		if (requester != null) {
			// The delayed call's handle is stored in m_wait_to_enable_input.
			enable_input(requester.gameObject, ref m_wait_to_enable_input, delay);
		}
		else {
			validate_disable_input_requests();
		}
	}

	public void enable_input(GameObject requester, ref Coroutine coroutine, float delay) {
		if (m_pending_input_requests == null) {
			m_pending_input_requests = new List<GameObject>();
		}
		// The requester keeps its disable entry until the delayed callback enables it.
		m_pending_input_requests.add_unique(requester);

		UIManager.ui_wait_to_call(on_wait_to_enable_input, ref coroutine, delay, false);
	}

	public int get_layer() {
		return gameObject.layer;
	}

	public UIBase get_ui_base() {
		// Cached after the first parent lookup; return_to_pool clears it because a pooled widget
		// may be reparented.
		if (m_ui_base == null) {
			m_ui_base = NGUITools.FindInParents<UIBase>(transform);
		}

		return m_ui_base;
	}

	public T get_ui_base<T>() where T : UIBase {
		return get_ui_base() as T;
	}
	
	public bool is_ui_base<T>() where T : UIBase {
		return get_ui_base() is T;
	}

	public Camera get_ui_camera() {
		return UIHelper.get_ui_camera(transform);
	}

	public void on_resource_attached(GameObject resource) {
		m_buttons = null;
		m_drag_scroll_view = null;
	}

	/// <summary>
	/// Clears the handles so IsShowInProgress, IsDismissInProgress and IsIdle read false once
	/// coroutines are stopped.
	/// </summary>
	public override void on_stop_all_coroutines() {
		base.on_stop_all_coroutines();

		m_wait_for_dismiss_complete = null;
		m_wait_for_show_complete = null;
		m_wait_to_dismiss = null;
		m_wait_to_enable_input = null;
		m_wait_to_refresh = null;
	}

	public virtual void refresh() {}

	public override void return_to_pool(bool send_to_recycling = true) {
		m_ui_base = null;
		base.return_to_pool(send_to_recycling);
	}

	public void show(bool is_tween_skipped = false) {
		// Already active and not transitioning means nothing to do; otherwise every coroutine,
		// including a pending dismiss wait, is stopped so show takes over.
		if (IsIdle) {
			return;
		}

		TimeHelper.stop_all_coroutines(this);

		m_is_tween_skipped = is_tween_skipped;
		on_show_start();
	}

	public void validate_disable_input_requests() {
		if (m_disable_input_requests.Count == 0) {
			return;
		}

		// Nulls go first because the second predicate dereferences each entry; destroyed Unity
		// objects compare equal to null.
		m_disable_input_requests.RemoveAll(x => x == null);
		m_disable_input_requests.RemoveAll(x => !x.activeInHierarchy);

		if (m_disable_input_requests.Count > 0) {
			return;
		}

		toggle_input(true);
	}

	protected virtual void add_listeners() {
		remove_listeners();

		// remove_listeners runs first so repeated calls never subscribe twice.
		Main.on_main_pause_event += on_main_pause_listener;
		Main.on_main_unpause_event += on_main_unpause_listener;
	}

	protected virtual void remove_listeners() {
		Main.on_main_pause_event -= on_main_pause_listener;
		Main.on_main_unpause_event -= on_main_unpause_listener;
	}

	/// <summary>
	/// Subclasses return remaining seconds; the timer loop stops once this reaches zero or below.
	/// </summary>
	protected virtual double get_timer_seconds(UILabel label) {
		return 0d;
	}
	
	protected virtual void on_dismiss_start() {
		TimeHelper.stop_all_coroutines(this);
		stop_tweens();
		remove_listeners();

		// Tweens are skipped on an object that is inactive in the hierarchy.
		if (!gameObject.activeInHierarchy) {
			m_is_tween_skipped = true;
		}

		float duration = play_tweens_dismiss(m_is_tween_skipped);
		// The skip flag applies to one transition only.
		m_is_tween_skipped = false;

		// A zero duration completes synchronously, deactivating the widget right away.
		if (duration > 0f) {
			TimeHelper.wait_to_call(this, on_wait_for_dismiss_complete, ref m_wait_for_dismiss_complete, duration);
		}
		else {
			on_dismiss_complete();
		}
	}

	protected virtual void on_show_start() {
		// Activating first lets the tweens run; the check below covers a parent that is still
		// inactive.
		NGUITools.SetActive(this, true);
		if (gameObject.activeInHierarchy) {
			add_listeners();
		}
		stop_tweens();

		if (!gameObject.activeInHierarchy) {
			m_is_tween_skipped = true;
		}

		float duration = play_tweens_show(m_is_tween_skipped);
		m_is_tween_skipped = false;

		if (duration > 0f) {
			TimeHelper.wait_to_call(this, on_wait_for_show_complete, ref m_wait_for_show_complete, duration);
		}
		else {
			on_show_complete();
		}
	}

	protected virtual float play_tweens_dismiss(bool is_skipped = false) {
		if (is_skipped) {
			UIHelper.skip(m_tweens_dismiss);
			return 0f;
		}

		// Returns the duration to wait before completing the dismiss.
		return UIHelper.play(m_tweens_dismiss, true, !is_tweening());
	}
	
	protected virtual float play_tweens_show(bool is_skipped = false) {
		if (is_skipped) {
			UIHelper.skip(m_tweens_show);
			return 0f;
		}

		return UIHelper.play(m_tweens_show, true, !is_tweening());
	}
	
	protected virtual void on_timer_changed(UILabel label, double seconds) {}

	protected virtual void on_timer_complete(UILabel label) {}

	private void on_wait_to_enable_input() {
		m_wait_to_enable_input = null;
		// Removes the widget's own request, as made before wait_to_enable_input.
		enable_input(this);

		if (CollectionExtensions.is_null_or_empty(m_pending_input_requests)) {
			return;
		}

		for (int i = 0; i < m_pending_input_requests.Count; ++i) {
			enable_input(m_pending_input_requests[i]);
		}

		// Cleared after the loop so each queued requester is enabled once.
		m_pending_input_requests.Clear();
	}

	protected void show_flyoff_text(string text) {
		show_flyoff_text(text, this.transform);
	}
	
	protected void show_flyoff_text(string text, Component component) {
		show_flyoff_text(text, (component != null) ? component.transform : null);
	}

	protected void show_flyoff_text(string text, GameObject obj) {
		show_flyoff_text(text, (obj != null) ? obj.transform : null);
	}

	protected void show_flyoff_text(string text, Transform origin) {
		// For example, if show_flyoff returns 1.5 at time 10, calls are ignored until 11.5.
		if (Time.time < s_flyoff_cooldown_end) {
			return;
		}

		s_flyoff_text_options.reset();
		s_flyoff_text_options.BezierOptions.Start = origin;
		s_flyoff_text_options.Text = text;
		s_flyoff_cooldown_end = Time.time + FlyoffManager.show_flyoff<FlyoffTextUp>(s_flyoff_text_options);
	}

	protected void show_flyoff_text(string text, UIButton button) {
		show_flyoff_text(text, (button != null) ? button.FlyoffOrigin : null);
	}

	protected void start_timer(UILabel label) {
		start_timer(label, get_timer_seconds(label));
	}

	protected void start_timer(UILabel[] labels) {
		if (ZooHelper.is_null_empty(labels) || !gameObject.activeInHierarchy) {
			return;
		}

		for (int i = 0; i < labels.Length; ++i) {
			UILabel label = labels[i];
			start_timer(label, get_timer_seconds(label));
		}
	}
	
	protected void start_timer(UILabel label, double seconds) {
		// Stopping first ends any earlier timer on this label even when the new one is rejected
		// below.
		stop_timer(label);

		if (label == null || seconds <= 0d || !gameObject.activeInHierarchy) {
			return;
		}

		if (m_label_coroutines == null) {
			m_label_coroutines = new Dictionary<UILabel, Coroutine>();
		}

		Coroutine coroutine = null;
		TimeHelper.start_coroutine(this, timer_coroutine(label, seconds), ref coroutine);
		// Stores the handle written by TimeHelper.start_coroutine so stop_timer can stop it later.
		m_label_coroutines[label] = coroutine;
	}

	protected void start_timer(UILabel[] labels, double seconds) {
		if (ZooHelper.is_null_empty(labels) || !gameObject.activeInHierarchy) {
			return;
		}

		for (int i = 0; i < labels.Length; ++i) {
			start_timer(labels[i], seconds);
		}
	}

	protected void stop_timer(UILabel label) {
		if (label == null) {
			return;
		}

		if (m_label_coroutines == null) {
			m_label_coroutines = new Dictionary<UILabel, Coroutine>();
		}

		// The label reads zero as soon as its timer is stopped.
		UIHelper.set_timer(label, 0d);
		
		Coroutine coroutine = null;
		m_label_coroutines.TryGetValue(label, out coroutine);
		m_label_coroutines[label] = null;
		TimeHelper.stop_coroutine(this, ref coroutine);
	}

	/// <summary>
	/// m_tweens is only stopped here, never played by this class.
	/// </summary>
	protected virtual void stop_tweens() {
		UIHelper.stop(m_tweens);
		UIHelper.stop(m_tweens_dismiss);
		UIHelper.stop(m_tweens_show);
	}

	protected void wait_to_dismiss(float delay) {
		TimeHelper.wait_to_call(this, on_wait_to_dismiss, ref m_wait_to_dismiss, delay);
	}

	protected void wait_to_enable_input(float seconds) {
		TimeHelper.wait_to_call(this, on_wait_to_enable_input, ref m_wait_to_enable_input, seconds);
	}

	protected void wait_to_refresh(float delay) {
		TimeHelper.wait_to_call(this, on_wait_to_refresh, ref m_wait_to_refresh, delay);
	}

	private bool is_tweening() {
		return (
			UIHelper.is_any_playing(m_tweens_dismiss) ||
			UIHelper.is_any_playing(m_tweens_show)
		);
	}

	private void on_dismiss_complete() {
		NGUITools.SetActive(this, false);
	}

	private void on_show_complete() {}

	private void on_wait_for_dismiss_complete() {
		m_wait_for_dismiss_complete = null;
		on_dismiss_complete();
	}

	private void on_wait_for_show_complete() {
		m_wait_for_show_complete = null;
		on_show_complete();
	}

	private void on_wait_to_dismiss() {
		m_wait_to_dismiss = null;
		dismiss();
	}

	private void on_wait_to_refresh() {
		m_wait_to_refresh = null;
		refresh();
	}

	private void toggle_input(bool is_available) {
		if (ZooHelper.is_null_empty(m_buttons)) {
			m_buttons = GetComponentsInChildren<UIButton>(true);
		}

		if (ZooHelper.is_null_empty(m_drag_scroll_view)) {
			m_drag_scroll_view = GetComponentsInChildren<UIDragScrollView>(true);
		}

		UIHelper.toggle_available(m_buttons, is_available, m_disable_input_requests);
		UIHelper.toggle_available(m_drag_scroll_view, is_available, m_disable_input_requests);
	}

	private IEnumerator timer_coroutine(UILabel label, double seconds) {
		// Waits one frame before the label is first activated and set.
		yield return null;
		
		if (label != null) {
			NGUITools.SetActive(label, true);
			UIHelper.set_timer(label, seconds);
		}

		// The seconds argument only seeds the first display; every pass re-reads
		// get_timer_seconds, which decides when the loop ends.
		while (label != null && seconds > 0d) {
			seconds = get_timer_seconds(label);
			UIHelper.set_timer(label, seconds);
			on_timer_changed(label, seconds);

			// For example, 90000 s updates once a minute, 5000 s every ten seconds, and under an
			// hour at the WAIT_FOR_TIMER rate.
			if (seconds > 86400d) {
				yield return TimeHelper.WAIT_FOR_MINUTE;
			}
			else if (seconds > 3600d) {
				yield return TimeHelper.WAIT_FOR_SECONDS_10;
			}
			else {
				yield return UIManager.WAIT_FOR_TIMER;
			}
		}

		UIHelper.set_timer(label, 0d);
		yield return UIManager.WAIT_FOR_TIMER;
		// on_timer_complete runs one WAIT_FOR_TIMER step after the label shows zero.
		on_timer_complete(label);
		m_label_coroutines[label] = null;
	}

	protected virtual void on_main_pause_listener() {}
	
	/// <summary>
	/// Unpausing refreshes the widget, since displayed values may have changed meanwhile.
	/// </summary>
	protected virtual void on_main_unpause_listener() {
		refresh();
	}

	protected virtual void OnDestroy() {
		remove_listeners();
	}

	protected override void OnDisable() {
		base.OnDisable();
		// Listeners come off whenever the object is disabled, so inactive widgets ignore pause
		// events.
		remove_listeners();
	}

	protected virtual void OnEnable() {
		add_listeners();

		// A refresh is skipped while a show tween is still running.
		if (!IsShowInProgress) {
			refresh();
		}
	}
}
