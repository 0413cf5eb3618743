/*
 * Shows the amount of one currency type in a label, or as level and progress for XP, and animates
 * the number toward a new amount after a change. The change events subscribed in add_listeners
 * lead to update_display, which either writes the text at once or starts update_coroutine. The
 * coroutine moves m_display_value toward CurrencyManager's amount each frame, and update_text
 * shows that value instead of the live amount while it runs. Callers can hold the animation by
 * registering GameObjects as pause requests. They can also move the widget under a foreground
 * panel and later put it back with its cached parent, position, layer and collider states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetCurrency : WidgetBase
{
	private const double REQUIRED_DELTA = 0.2;

	[SerializeField]
	private WidgetIcon2D m_widget_icon_2D;

	[SerializeField]
	private GameObject m_display_max;

	[SerializeField]
	private UIPanel m_panel_foreground;

	[SerializeField]
	private Transform m_flyoff_destination;

	[SerializeField]
	private Transform m_flyoff_text_origin;

	[SerializeField]
	private UISprite m_sprite_progress;

	[SerializeField]
	private UITweener m_tween_impact;

	[SerializeField]
	private UILabel m_label;

	[SerializeField]
	private CurrencyType m_currency_type = CurrencyType.Invalid;

	/// <summary>
	/// Multiplies the remaining difference to give the change per second. With a value of 5 at 60
	/// fps, a gap of 600 moves 600*5/60 = 50 in one frame.
	/// </summary>
	[SerializeField]
	private double m_frame_delta;

	/// <summary>
	/// Minimum seconds the impact particles stay active once update_impact_particles turns them on.
	/// </summary>
	[SerializeField]
	private float m_min_particle_time;

	/// <summary>
	/// Minimum seconds the impact tween stays enabled after a UI flyoff for this currency is first
	/// seen.
	/// </summary>
	[SerializeField]
	private float m_min_impact_time;

	[SerializeField]
	private bool m_show_resource_name;

	[SerializeField]
	private bool m_trim_zeros = true;

	/// <summary>
	/// Decimal places passed to StringHelper.to_string. For soft currencies set_precision
	/// overwrites it with 5 under scientific number format and 2 otherwise.
	/// </summary>
	[SerializeField]
	private int m_precision;

	[SerializeField]
	private ParticleSystem[] m_impact_particles;

	/// <summary>
	/// Recorded together with m_parent by cache_transform_data, and reapplied by restore_parent.
	/// </summary>
	private Vector2 m_position_default = Vector2.zero;

	private BoxCollider2D[] m_colliders;

	/// <summary>
	/// Index-aligned with m_colliders. It holds each collider's enabled flag as recorded by the
	/// last pull_to_foreground.
	/// </summary>
	private bool[] m_colliders_status;

	/// <summary>
	/// GameObjects currently holding the display paused. Destroyed or inactive entries are dropped
	/// by validate_pause_requests, so a requester that goes away releases its pause without calling
	/// unpause.
	/// </summary>
	private List<GameObject> m_pause_requests = new List<GameObject>();

	private Coroutine m_coroutine_update;

	/// <summary>
	/// The number the label shows. While update_coroutine runs it trails the real amount, and at
	/// other times update_text resets it to get_amount().
	/// </summary>
	private double m_display_value;

	private Transform m_parent;

	/// <summary>
	/// -1 means no particle impact is running; otherwise it holds the Time.time at which the
	/// minimum particle time ends.
	/// </summary>
	private float m_time_end_impact_particles = -1f;

	private float m_time_end_impact_tween = -1f;

	private Coroutine m_wait_to_pull_to_foreground;

	private UIWidget[] m_widgets;

	private WidgetPlayer m_widget_player;

	public bool IsCurrencyFestival => EnumHelper.is_currency_festival(m_currency_type);

	public bool IsCurrencyPremium => EnumHelper.is_currency_premium(m_currency_type);

	public bool IsCurrencySoft => EnumHelper.is_currency_soft(m_currency_type);

	public bool IsProfitMultiplier => EnumHelper.is_profit_multiplier(m_currency_type);

	public bool IsQuest => EnumHelper.is_quest(m_currency_type);

	public bool IsToken => EnumHelper.is_token(m_currency_type);

	public bool IsTokenGacha => EnumHelper.is_token_gacha(m_currency_type);

	/// <summary>
	/// Stale requesters are pruned before counting, so a destroyed or inactive object never keeps
	/// the widget paused.
	/// </summary>
	public bool IsPaused
	{
		get
		{
			validate_pause_requests();
			return m_pause_requests.Count > 0;
		}
	}

	public CurrencyType CurrencyType => m_currency_type;

	public Transform FlyoffDestination => m_flyoff_destination;

	public Transform FlyoffTextOrigin => m_flyoff_text_origin;

	public bool IsPulledToForeground => base.transform.parent == m_panel_foreground.transform;

	public bool IsNameShowing
	{
		get
		{
			return m_show_resource_name;
		}
		set
		{
			if (value != m_show_resource_name)
			{
				m_show_resource_name = value;
				update_text();
			}
		}
	}

	/// <summary>
	/// on_stop_all_coroutines clears the handle, so this turns false after a bulk stop as well as
	/// when the coroutine finishes.
	/// </summary>
	public bool IsUpdating => m_coroutine_update != null;

	/// <summary>
	/// A no-op for the current type. Otherwise it stops coroutines and effects, drops pauses, maps
	/// any premium variant to Premium as Awake does, updates the icon, subscribes, returns to the
	/// original parent and redraws.
	/// </summary>
	public void change_currency_type(CurrencyType currency_type)
	{
		if (currency_type != m_currency_type)
		{
			TimeHelper.stop_all_coroutines(this);
			NGUITools.SetActive(m_impact_particles, false);
			m_pause_requests.Clear();
			UIHelper.reset(m_tween_impact);
			m_currency_type = currency_type;
			if (EnumHelper.is_currency_premium(m_currency_type))
			{
				m_currency_type = CurrencyType.Premium;
			}
			if (m_widget_icon_2D != null)
			{
				string sprite_name = SpriteHelper.get_sprite_name(m_currency_type);
				m_widget_icon_2D.set_sprite(sprite_name);
			}
			add_listeners();
			restore_parent();
			refresh();
		}
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_update = null;
		m_wait_to_pull_to_foreground = null;
	}

	/// <summary>
	/// A null MonoBehaviour is ignored; otherwise the pause is keyed by its GameObject.
	/// </summary>
	public void pause(MonoBehaviour requester, float pull_delay = -1f)
	{
		if (!(requester == null))
		{
			pause(requester.gameObject, pull_delay);
		}
	}

	/// <summary>
	/// Null requesters, an inactive widget and duplicate requesters are ignored. Only the request
	/// that makes the list size 1 and passes a positive pull_delay schedules a delayed pull to the
	/// foreground.
	/// </summary>
	public void pause(GameObject requester, float pull_delay = -1f)
	{
		if (!(requester == null) && !(!base.gameObject.activeSelf) && !m_pause_requests.Contains(requester))
		{
			m_pause_requests.Add(requester);
			if (m_pause_requests.Count <= 1 && pull_delay > 0f)
			{
				TimeHelper.wait_to_call(this, on_wait_to_pull_to_foreground, ref m_wait_to_pull_to_foreground, pull_delay);
			}
		}
	}

	/// <summary>
	/// The original parent is cached first so restore_parent can return to it. Child widgets and
	/// colliders are gathered once, on first use, so children added later are not tracked. Collider
	/// flags are recorded on every pull before being disabled.
	/// </summary>
	public void pull_to_foreground(bool disable_collision = false)
	{
		if (m_parent == null)
		{
			cache_transform_data();
		}
		if (!(m_panel_foreground == null) && !IsPulledToForeground)
		{
			base.transform.parent = m_panel_foreground.transform;
			NGUITools.SetLayer(base.gameObject, ZooHelper.get_layer(m_panel_foreground));
			if (m_widgets == null)
			{
				m_widgets = GetComponentsInChildren<UIWidget>(includeInactive: true);
			}
			for (int i = 0; i < m_widgets.Length; i++)
			{
				m_widgets[i].ParentHasChanged();
			}
			if (m_colliders == null)
			{
				m_colliders = GetComponentsInChildren<BoxCollider2D>(includeInactive: true);
				m_colliders_status = new bool[m_colliders.Length];
			}
			for (int j = 0; j < m_colliders.Length; j++)
			{
				m_colliders_status[j] = m_colliders[j].enabled;
				if (disable_collision)
				{
					m_colliders[j].enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Scheduling is skipped when the object is inactive in the hierarchy. Both variants share one
	/// wait handle.
	/// </summary>
	public void pull_to_foreground(float delay, bool disable_collision = false)
	{
		if (base.gameObject.activeInHierarchy)
		{
			if (disable_collision)
			{
				TimeHelper.wait_to_call(this, on_wait_to_pull_to_foreground_disable, ref m_wait_to_pull_to_foreground, delay);
			}
			else
			{
				TimeHelper.wait_to_call(this, on_wait_to_pull_to_foreground, ref m_wait_to_pull_to_foreground, delay);
			}
		}
	}

	/// <summary>
	/// Returns to the cached parent and default local position, and restores collider flags only if
	/// a pull recorded them.
	/// </summary>
	public void restore_parent()
	{
		if (m_parent == null)
		{
			cache_transform_data();
		}
		if (!(base.transform.parent == m_parent))
		{
			base.transform.parent = m_parent;
			base.transform.localPosition = m_position_default;
			NGUITools.SetLayer(base.gameObject, ZooHelper.get_layer(m_parent));
			if (m_widgets == null)
			{
				m_widgets = GetComponentsInChildren<UIWidget>(includeInactive: true);
			}
			for (int i = 0; i < m_widgets.Length; i++)
			{
				m_widgets[i].ParentHasChanged();
			}
			if (!(m_colliders == null) && m_colliders_status != null)
			{
				for (int j = 0; j < m_colliders.Length; j++)
				{
					m_colliders[j].enabled = m_colliders_status[j];
				}
			}
		}
	}

	/// <summary>
	/// While the animation runs, the label is left to the coroutine.
	/// </summary>
	public override void refresh()
	{
		base.refresh();
		if (m_coroutine_update == null)
		{
			update_display(immediate: true);
		}
	}

	public void unpause(MonoBehaviour requester)
	{
		if (requester != null)
		{
			unpause(requester.gameObject);
		}
		else
		{
			validate_pause_requests();
		}
	}

	/// <summary>
	/// Removing a real requester starts an animated update so changes made during the pause catch
	/// up. update_display still does nothing if other pauses remain.
	/// </summary>
	public void unpause(GameObject requester)
	{
		if ((!(requester == null) && base.gameObject.activeSelf) && m_pause_requests.Contains(requester))
		{
			m_pause_requests.Remove(requester);
			update_display(immediate: false);
		}
		else
		{
			validate_pause_requests();
		}
	}

	public void validate_pause_requests()
	{
		if (m_pause_requests.Count != 0)
		{
			// Nulls must be removed first, because the next predicate dereferences each entry.
			m_pause_requests.RemoveAll((GameObject x) => x == null);
			m_pause_requests.RemoveAll((GameObject x) => !x.activeInHierarchy);
		}
	}

	/// <summary>
	/// Subscribes to one change event chosen by the first matching category in this order. Types
	/// that match no branch, such as Invalid, get only the patch and save-load events.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();
		if (EnumHelper.is_currency_festival(m_currency_type))
		{
			Currency.on_currency_festival_changed_event += on_currency_changed_listener;
		}
		else if (EnumHelper.is_currency_soft(m_currency_type))
		{
			Currency.on_currency_soft_changed_event += on_currency_changed_listener;
		}
		else if (EnumHelper.is_profit_multiplier(m_currency_type))
		{
			Currency.on_currency_profit_multiplier_changed_event += on_currency_changed_listener;
		}
		else if (EnumHelper.is_token(m_currency_type))
		{
			Currency.on_currency_token_changed_event += on_currency_changed_listener;
		}
		else
		{
			switch (m_currency_type)
			{
			case CurrencyType.CrateKey:
				Currency.on_currency_crate_key_changed_event += on_currency_changed_listener;
				break;
			case CurrencyType.Perk:
				Currency.on_currency_perk_changed_event += on_currency_changed_listener;
				break;
			case CurrencyType.Premium:
				Currency.on_currency_premium_changed_event += on_currency_changed_listener;
				break;
			case CurrencyType.XP:
				Currency.on_currency_xp_changed_event += on_currency_changed_listener;
				break;
			}
		}
		CurrencyManager.on_currency_patch_event += on_currency_patch_listener;
		SaveSystem.on_save_system_load_finished_event += on_save_system_load_finished_listener;
	}

	/// <summary>
	/// Unsubscribes from every change event regardless of the current type, so it also clears a
	/// subscription made for a previous type.
	/// </summary>
	protected override void remove_listeners()
	{
		base.remove_listeners();
		Currency.on_currency_crate_key_changed_event -= on_currency_changed_listener;
		Currency.on_currency_festival_changed_event -= on_currency_changed_listener;
		Currency.on_currency_perk_changed_event -= on_currency_changed_listener;
		Currency.on_currency_premium_changed_event -= on_currency_changed_listener;
		Currency.on_currency_soft_changed_event -= on_currency_changed_listener;
		Currency.on_currency_profit_multiplier_changed_event -= on_currency_changed_listener;
		Currency.on_currency_token_changed_event -= on_currency_changed_listener;
		Currency.on_currency_xp_changed_event -= on_currency_changed_listener;
		CurrencyManager.on_currency_patch_event -= on_currency_patch_listener;
		SaveSystem.on_save_system_load_finished_event -= on_save_system_load_finished_listener;
	}

	/// <summary>
	/// Amounts above 999999.9 keep m_precision and the configured zero trimming. Smaller amounts
	/// are floored and always trimmed, so 1234.56 becomes the text for 1234.
	/// </summary>
	private string build_text(double amount)
	{
		if (amount > 999999.9)
		{
			return StringHelper.to_string(amount, m_precision, m_trim_zeros);
		}
		return StringHelper.to_string(Math.Floor(amount), m_precision, trim_zeros: true);
	}

	/// <summary>
	/// Only the first call records anything, so later calls never replace the original parent with
	/// the foreground panel.
	/// </summary>
	private void cache_transform_data()
	{
		if (!(m_parent != null))
		{
			m_parent = base.transform.parent;
			m_position_default = base.transform.localPosition;
		}
	}

	private double get_amount()
	{
		if (m_currency_type != CurrencyType.Invalid)
		{
			return CurrencyManager.get_amount(m_currency_type);
		}
		return 0.0;
	}

	private void on_wait_to_pull_to_foreground()
	{
		m_wait_to_pull_to_foreground = null;
		pull_to_foreground(disable_collision: false);
	}

	private void on_wait_to_pull_to_foreground_disable()
	{
		m_wait_to_pull_to_foreground = null;
		pull_to_foreground(disable_collision: true);
	}

	private void set_precision()
	{
		if (EnumHelper.is_currency_soft(m_currency_type))
		{
			m_precision = ((UIManager.NumberFormat == NumberFormat.Scientific) ? 5 : 2);
		}
	}

	/// <summary>
	/// Paused widgets are not redrawn here; unpause triggers the update later. Inactive objects get
	/// immediate text, and active ones start update_coroutine with its handle stored in
	/// m_coroutine_update.
	/// </summary>
	private void update_display(bool immediate)
	{
		if (!IsPaused)
		{
			if (immediate || !base.gameObject.activeInHierarchy)
			{
				update_text();
			}
			else
			{
				TimeHelper.start_coroutine(this, update_coroutine(), ref m_coroutine_update);
			}
		}
	}

	private bool update_impact()
	{
		bool is_active = false;
		// The non-short-circuit | makes both particles and tween update on every call. The result
		// is true while either is still active.
		return is_active | update_impact_particles() | update_impact_tween();
	}

	private bool update_impact_particles()
	{
		if (ZooHelper.is_null_empty(m_impact_particles))
		{
			return false;
		}
		// Particles start once per impact, only when none are already playing, and are switched
		// off once the deadline passes.
		if (m_time_end_impact_particles == -1f && !UIHelper.is_any_playing(m_impact_particles))
		{
			m_time_end_impact_particles = Time.time + m_min_particle_time;
			NGUITools.SetActive(m_impact_particles, true);
		}
		if (Time.time >= m_time_end_impact_particles)
		{
			m_time_end_impact_particles = -1f;
			NGUITools.SetActive(m_impact_particles, false);
		}
		return UIHelper.is_any_playing(m_impact_particles);
	}

	private bool update_impact_tween()
	{
		if (m_tween_impact == null)
		{
			return false;
		}
		// The tween stays enabled while a UI flyoff for this currency is active, or until
		// m_min_impact_time after it was first seen, and is then reset once.
		if (m_time_end_impact_tween == -1f && FlyoffManager.is_active(m_currency_type, FlyoffDepth.UI))
		{
			m_time_end_impact_tween = Time.time + m_min_impact_time;
		}
		if (Time.time < m_time_end_impact_tween || FlyoffManager.is_active(m_currency_type, FlyoffDepth.UI))
		{
			m_tween_impact.enabled = true;
		}
		else if (m_tween_impact.enabled)
		{
			m_time_end_impact_tween = -1f;
			UIHelper.reset(m_tween_impact);
		}
		return m_tween_impact.enabled;
	}

	/// <summary>
	/// During animation it shows m_display_value. Otherwise it resyncs that value to the real
	/// amount and updates the max indicator.
	/// </summary>
	private void update_text()
	{
		double amount = 0.0;
		if (IsUpdating)
		{
			amount = m_display_value;
		}
		else
		{
			amount = (m_display_value = get_amount());
			if (m_display_max != null)
			{
				NGUITools.SetActive(m_display_max, CurrencyManager.is_amount_maxed(m_currency_type));
			}
		}
		if (m_currency_type == CurrencyType.XP)
		{
			update_xp(amount);
			return;
		}
		if (m_label == null)
		{
			return;
		}
		string text = build_text(amount);
		// Only the exact Soft type gets the dollar prefix; other soft types fall through to the
		// later branches.
		if (m_currency_type == CurrencyType.Soft)
		{
			UIHelper.set_value(m_label, $"${text}");
		}
		else if (EnumHelper.is_profit_multiplier(m_currency_type))
		{
			UIHelper.set_value(m_label, $"{text}x");
		}
		else if (m_show_resource_name)
		{
			UIHelper.set_value(m_label, $"{text} {StringHelper.build_plurality(m_currency_type, amount)}");
		}
		else
		{
			UIHelper.set_value(m_label, text);
		}
	}

	private void update_xp(double xp)
	{
		int level = 0;
		double xp_max = 0.0;
		// The total XP is split into level, progress within the level and that level's
		// requirement. For example, 250 of 1000 gives a fill of 0.25.
		double xp_progress = PlayerManager.get_xp_progress(xp, out level, out xp_max);
		if (m_widget_player != null)
		{
			m_widget_player.set_level(level);
		}
		if (PlayerManager.IsMaxLevel)
		{
			UIHelper.set_loc(m_label, "LABEL_MAXED_OUT");
			UIHelper.set_fill(m_sprite_progress, 1f);
		}
		else
		{
			string text = build_text(xp_progress);
			string text2 = build_text(xp_max);
			UIHelper.set_value(m_label, $"{text} / {text2}");
			UIHelper.set_fill(m_sprite_progress, xp_progress / xp_max);
		}
	}

	private IEnumerator update_coroutine()
	{
		// Each pass first waits one frame, and paused frames skip without moving the value.
		while (m_label != null)
		{
			yield return null;
			if (IsPaused)
			{
				continue;
			}
			double display_value_target = get_amount();
			double delta = display_value_target - m_display_value;
			delta = Math.Max(REQUIRED_DELTA, Math.Abs(delta)) * Math.Sign(delta);
			// For example, display 100, target 700, m_frame_delta 2 and deltaTime 0.02 give
			// 600*2*0.02 = 24, so the display becomes 124.
			m_display_value += delta * m_frame_delta * Time.deltaTime;
			// Counting continues only while the gap is at least 1 and this step did not pass the
			// target. A gap below 1, or an overshoot, ends the loop.
			if (!(Math.Abs(delta) < 1.0) && (!(delta < 0.0) || !(m_display_value < display_value_target)) && (!(delta > 0.0) || !(m_display_value > display_value_target)))
			{
				update_text();
				update_impact();
				continue;
			}
			break;
		}
		// Snaps to the exact amount so rounding or overshoot from the steps never stays on screen.
		m_display_value = get_amount();
		update_text();
		if (m_widget_player != null)
		{
			m_widget_player.refresh();
		}
		// After the number settles, the coroutine keeps running until the impact effects finish,
		// then clears their deadlines and its own handle.
		while (update_impact())
		{
			yield return null;
		}
		m_time_end_impact_particles = -1f;
		m_time_end_impact_tween = -1f;
		m_coroutine_update = null;
	}

	/// <summary>
	/// Ignored while the animation runs, since the coroutine rereads the live amount every frame.
	/// Animal sources redraw at once; other sources animate.
	/// </summary>
	private void on_currency_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		if (m_coroutine_update == null)
		{
			update_display(source == CurrencySource.Animal);
		}
	}

	private void on_currency_patch_listener(CurrencyType currency_type, double amount, double delta)
	{
		update_display(immediate: true);
	}

	/// <summary>
	/// Precision is recomputed before the redraw so the new format takes effect.
	/// </summary>
	private void on_number_format_change()
	{
		set_precision();
		refresh();
	}

	private void on_save_system_load_finished_listener()
	{
		refresh();
	}

	/// <summary>
	/// Festival widgets switch to the active festival currency. The explicit redraw covers the case
	/// where the type was already current and change_currency_type did nothing.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if (EnumHelper.is_currency_festival(m_currency_type))
		{
			change_currency_type(FestivalManager.ActiveCurrencyType);
			update_display(immediate: true);
		}
		NGUITools.SetActive(m_impact_particles, false);
		UIHelper.reset(m_tween_impact);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Pauses do not survive a disable.
		m_pause_requests.Clear();
	}

	/// <summary>
	/// Premium variants are mapped to Premium, and the parent is cached before any pull can move
	/// the widget. Precision is set before the first text is built.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (IsCurrencyPremium)
		{
			m_currency_type = CurrencyType.Premium;
		}
		if (m_currency_type == CurrencyType.XP)
		{
			m_widget_player = GetComponentInChildren<WidgetPlayer>(includeInactive: true);
		}
		cache_transform_data();
		set_precision();
		update_text();
	}
}
