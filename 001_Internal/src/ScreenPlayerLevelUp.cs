/*
 * Shows the player level-up screen and reveals its rewards one after another. Level changes are
 * recorded through the static set_pending and shown later by show_if_pending, which passes both
 * levels to show. invoke_show collects the rewards and system unlocks for that range before
 * calling the base show. on_show_start starts populate_coroutine, which runs the reward and system
 * sub-coroutines in turn, each pausing through wait. A tap while this runs sets m_is_skipped,
 * which fast-forwards the tweens and cuts every wait short; a tap afterwards dismisses the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenPlayerLevelUp : ScreenBase
{
	#region Serialize
	[HideInInspector][SerializeField] private TweenController[]  m_tween_controllers    = null;
	[HideInInspector][SerializeField] private WidgetReward[]     m_widgets_reward       = null;

	[SerializeField] private UIGrid        m_grid_rewards            = null;
	[SerializeField] private UILabel       m_label_level             = null;
	[SerializeField] private UITweener     m_tween_tap_to_close      = null;

	[SerializeField] private float         m_delay_before_rewards;
	[SerializeField] private float         m_delay_between_rewards;
	[SerializeField] private float         m_delay_before_reward_special;

	[SerializeField] private WidgetReward[] m_widgets_reward_special = null;
	#endregion

	#region Member
	private List<RewardBase>        m_rewards                   = null;

	private Coroutine               m_coroutine_populate         = null;
	private Coroutine               m_coroutine_populate_rewards = null;
	private Coroutine               m_coroutine_populate_systems = null;
	private Coroutine               m_coroutine_wait             = null;

	/// <summary>
	/// Index of the next unused special reward widget. reset sets it to zero and populate_systems
	/// advances it.
	/// </summary>
	private int                     m_num_special_rewards_populated = 0;
	private bool                    m_is_skipped                    = false;
	private List<SystemType>        m_systems                       = null;
	#endregion

	#region Properties
	public int LevelNew
	{
		get;
		private set;
	}

	public int LevelPrevious
	{
		get;
		private set;
	}
	#endregion

	#region Static
	/// <summary>
	/// Pending only when both levels are set and the level actually rose. After show_if_pending
	/// both are zero, so this reads false.
	/// </summary>
	public static bool IsPending { get { return 0 < s_level_previous && s_level_previous < s_level_new; } }

	/// <summary>
	/// The earliest previous level is kept across calls while the new level is overwritten. For
	/// example, set_pending(3, 4) followed by set_pending(4, 5) leaves one pending jump from 3 to
	/// 5.
	/// </summary>
	public static void set_pending(int level_previous, int level_new)
	{
		s_level_previous = s_level_previous == 0 ? level_previous : Mathf.Min(level_previous, s_level_previous);
		s_level_new = level_new;
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}

		ScreenManager.show<ScreenPlayerLevelUp>(s_level_previous, s_level_new, source);
		// Clears both levels so the same level-up is not shown twice.
		s_level_previous = s_level_new = 0;

		return true;
	}

	private static int s_level_new = 0;
	#endregion

	#region Event Handlers
	public void on_screen_click()
	{
		// m_coroutine_populate is non-null while the reveal is running, so the first tap skips and
		// a later tap dismisses.
		if (m_coroutine_populate != null)
		{
			skip();
		}
		else
		{
			dismiss(UISource.ScreenPlayerLevelUpButtonScreen);
		}
	}
	#endregion

	#region ZooScreen
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_populate = null;
		m_coroutine_populate_systems = null;
		m_coroutine_wait = null;
	}

	/// <summary>
	/// Needs at least two arguments, read as the previous and new level with -1 as the fallback.
	/// The full args array is still forwarded to the base show.
	/// </summary>
	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get_int(args, 0, -1), ZooHelper.get_int(args, 1, -1), args);
		}
		else
		{
			DebugUtils.assert(false, "ScreenPlayerLevelUp invoked with no level numbers");
		}
	}
	#endregion

	#region Private Methods
	private static int s_level_previous = 0;
	#endregion

	#region ScreenBase
	protected override void add_listeners()
	{
		base.add_listeners();
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Initial setup.

		UIHelper.set_value(m_label_level, PlayerManager.Level);

		// Play "pre-roll" sound effect.

		SoundManager.play_sound(SoundType.EventReward_03);

		// Unveil the rewards progressively.

		TimeHelper.start_coroutine(this, populate_coroutine(), ref m_coroutine_populate);
	}
	#endregion

	#region Private Methods
	private void invoke_show(int level_previous, int level_new, params object[] args)
	{
		LevelPrevious = level_previous;
		LevelNew = level_new;
		// Rewards and systems are filled before the base show is called, and populate_coroutine
		// later reads them.
		PlayerManager.get_rewards(level_previous, level_new, ref m_rewards);
		PlayerManager.get_systems(level_previous, level_new, ref m_systems);

		base.show(args);
	}

	/// <summary>
	/// Empties every reward widget and clears the skip flag so a repeat showing starts from
	/// scratch.
	/// </summary>
	private void reset()
	{
		m_is_skipped = false;

		m_tweens.reset(true);
		m_tween_tap_to_close.reset(true);

		for (var i = 0; i < m_widgets_reward.Length; i++)
		{
			m_widgets_reward[i].populate(null);
		}

		for (var i = 0; i < m_widgets_reward_special.Length; i++)
		{
			m_widgets_reward_special[i].populate(null);
		}

		m_num_special_rewards_populated = 0;
	}

	/// <summary>
	/// Takes effect only once per reveal. Setting m_is_skipped also makes every running or later
	/// wait return on its next frame.
	/// </summary>
	private void skip()
	{
		if (m_is_skipped)
		{
			return;
		}

		m_is_skipped = true;
		m_tweens.skip();
		m_tween_controllers.skip();
		m_tween_tap_to_close.skip();
	}
	#endregion

	#region Coroutines
	private IEnumerator populate_coroutine()
	{
		reset();

		m_tweens.play(true, true);
		// Each step is yielded, so the initial delay, then the rewards, then the systems run
		// strictly one after another.
		yield return TimeHelper.start_coroutine(this, wait(m_delay_before_rewards), ref m_coroutine_wait);

		yield return TimeHelper.start_coroutine(this, populate_rewards(), ref m_coroutine_populate_rewards);
		yield return TimeHelper.start_coroutine(this, populate_systems(), ref m_coroutine_populate_systems);

		// When skipped, the tap-to-close tween is not played.
		if (!m_is_skipped)
		{
			m_tween_tap_to_close.play(true, true);
		}

		// Keeps m_coroutine_populate set, and therefore taps keep skipping, until every tween
		// playing once has finished.
		while (m_tweens.is_any_playing_once())
		{
			yield return null;
		}

		m_coroutine_populate = null;
	}

	private IEnumerator populate_rewards()
	{
		// Rewards beyond the widget count are dropped. With 3 rewards and 4 widgets, the fourth
		// widget's parent display is hidden.
		var rewards = m_rewards.Take(m_widgets_reward.Length).ToList();

		// Activate/deactivate display objects anchoring the WidgetReward.
		// WidgetReward's gameObject cannot be disabled, should animate with siblings

		for (var i = 0; i < rewards.Count; i++)
		{
			m_widgets_reward[i].transform.parent.gameObject.SetActive(true);
		}

		for (var i = rewards.Count; i < m_widgets_reward.Length; i++)
		{
			m_widgets_reward[i].transform.parent.gameObject.SetActive(false);
		}

		// Repositions only after the displays have been toggled, so the layout reflects the
		// current visible set.
		m_grid_rewards.Reposition();

		for (var i = 0; i < rewards.Count; i++)
		{
			m_widgets_reward[i].populate(rewards[i]);
			yield return TimeHelper.start_coroutine(this, wait(m_delay_between_rewards), ref m_coroutine_wait);
		}

		m_coroutine_populate_rewards = null;
	}

	private IEnumerator populate_systems()
	{
		// Only special widgets not yet used are filled. With 3 widgets and none used, 5 systems
		// are cut down to 3.
		var systems = m_systems.Take(m_widgets_reward_special.Length - m_num_special_rewards_populated).ToList();
		
		for (int i = 0; i < systems.Count; i++)
		{
			var widget = m_widgets_reward_special[m_num_special_rewards_populated++];
			// Unlike the rewards, each system waits before it is populated rather than after.
			yield return TimeHelper.start_coroutine(this, wait(m_delay_before_reward_special), ref m_coroutine_wait);
			widget.populate(systems[i]);
		}

		m_coroutine_populate_systems = null;
	}

	private IEnumerator wait(float duration)
	{
		// Measured with Time.time, so the delay follows scaled game time. It ends early once
		// m_is_skipped is set.
		var end_time = Time.time + duration;
		while (Time.time < end_time && !m_is_skipped)
		{
			yield return null;
		}

		m_coroutine_wait = null;
	}
	#endregion

	#region ZooManager Events
	private void on_player_level_changed_listener(int level_previous, int level_new)
	{
		// Any level change while this screen is open closes it.
		dismiss(UISource.PopupPlayerLevelUpLevelChanged);
	}
	#endregion
}
