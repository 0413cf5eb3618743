using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Player level-up popup that reveals rewards one by one, then unlocked systems, and can be skipped
/// by tapping.
/// </summary>
public class PopupPlayerLevelUp : PopupBase
{
	[HideInInspector, SerializeField] private TweenController[] m_tween_controllers;

	[HideInInspector, SerializeField] private WidgetReward[] m_widgets_reward;
	[SerializeField] private UIGrid m_grid_rewards;

	[SerializeField] private UILabel m_label_level;
	[SerializeField] private UITweener m_tween_tap_to_close;

	[SerializeField] private WidgetReward[] m_widgets_reward_special;

	[SerializeField] private float m_delay_before_rewards;
	[SerializeField] private float m_delay_between_rewards;
	[SerializeField] private float m_delay_before_reward_special;

	private List<RewardBase> m_rewards = null;

	private Coroutine m_coroutine_populate = null;
	private Coroutine m_coroutine_populate_rewards = null;
	private Coroutine m_coroutine_populate_systems = null;
	private Coroutine m_coroutine_wait = null;

	private int m_num_special_rewards_populated = 0;
	private bool m_skip = false;

	private List<SystemType> m_systems = null;

	// these static members are needed for showing the popup from outside the zone and across scenes
	public static int LevelNew { get; private set; }
	public static int LevelPrevious { get; private set; }

	/// <summary>
	/// Pending only when a real previous level is known and the level actually went up.
	/// </summary>
	public static bool IsPending { get { return 0 < LevelPrevious && LevelPrevious < LevelNew; } }

	/// <summary>
	/// Several level-ups before display merge: the lowest previous level and the latest new level
	/// are kept, so 3→4 then 4→5 shows 3→5.
	/// </summary>
	public static void set_pending(int level_previous, int level_new)
	{
		LevelPrevious = (LevelPrevious == 0) ? level_previous : Mathf.Min(level_previous, LevelPrevious);
		LevelNew = level_new;
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}

		// Counters are cleared after showing so the same level-up is not shown again.
		PopupManager.show<PopupPlayerLevelUp>(LevelPrevious, LevelNew, source);

		LevelPrevious = LevelNew = 0;

		return true;
	}

	public void on_screen_click()
	{
		// A tap during the reveal skips the remaining delays instead of closing.
		if (m_coroutine_populate != null)
		{
			m_skip = true;
			return;
		}

		dismiss(UISource.PopupPlayerLevelUpButtonScreen);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		m_coroutine_populate = null;
		m_coroutine_populate_systems = null;
		m_coroutine_wait = null;
	}

	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			invoke_show(ZooHelper.get_int(args, 0, -1), ZooHelper.get_int(args, 1, -1), args);
			return;
		}
		else
		{
			return;
		}
	}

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

		UIHelper.set_value(m_label_level, PlayerManager.Level);

		TimeHelper.start_coroutine(this, populate_coroutine(), ref m_coroutine_populate);

		SoundManager.play_sound(SoundType.EventReward_03);
	}

	private void invoke_show(int level_previous, int level_new, params object[] args)
	{
		PlayerManager.get_rewards(level_previous, level_new, ref m_rewards);
		PlayerManager.get_systems(level_previous, level_new, ref m_systems);
		base.show(args);
	}

	private void reset()
	{
		m_skip = false;

		UIHelper.reset(m_tween_tap_to_close);

		for (int i = 0; i < m_widgets_reward.Length; i++)
		{
			m_widgets_reward[i].populate(null);
		}

		for (int i = 0; i < m_widgets_reward_special.Length; i++)
		{
			m_widgets_reward_special[i].populate(null);
		}

		m_num_special_rewards_populated = 0;
	}

	private IEnumerator populate_coroutine()
	{
		reset();

		yield return TimeHelper.start_coroutine(this, wait(m_delay_before_rewards), ref m_coroutine_wait);
		yield return TimeHelper.start_coroutine(this, populate_rewards(), ref m_coroutine_populate_rewards);
		yield return TimeHelper.start_coroutine(this, populate_systems(), ref m_coroutine_populate_systems);

		// On skip, pending tweens are jumped to their end state.
		if (m_skip)
		{
			UIHelper.skip(m_tween_controllers);
			UIHelper.skip(m_tween_tap_to_close);
		}
		else
		{
			UIHelper.play(m_tween_tap_to_close, true);
		}

		m_coroutine_populate = null;
	}

	private IEnumerator populate_rewards()
	{
		// Rewards beyond the number of widgets are dropped; unused widget slots are hidden.
		List<RewardBase> rewards = m_rewards.Take(m_widgets_reward.Length).ToList();

		for (int i = 0; i < rewards.Count; i++)
		{
			m_widgets_reward[i].transform.parent.gameObject.SetActive(true);
		}

		for (int i = rewards.Count; i < m_widgets_reward.Length; i++)
		{
			m_widgets_reward[i].transform.parent.gameObject.SetActive(false);
		}

		m_grid_rewards.Reposition();

		for (int i = 0; i < rewards.Count; i++)
		{
			m_widgets_reward[i].populate(rewards[i]);

			yield return TimeHelper.start_coroutine(this, wait(m_delay_between_rewards), ref m_coroutine_wait);
		}

		m_coroutine_populate_rewards = null;
	}

	private IEnumerator populate_systems()
	{
		// Only the special slots not yet filled are used for systems.
		List<SystemType> systems = m_systems.Take(m_widgets_reward_special.Length - m_num_special_rewards_populated).ToList();

		for (int i = 0; i < systems.Count; i++)
		{
			WidgetReward widget = m_widgets_reward_special[m_num_special_rewards_populated++];

			yield return TimeHelper.start_coroutine(this, wait(m_delay_before_reward_special), ref m_coroutine_wait);
			widget.populate(systems[i]);
		}

		m_coroutine_populate_systems = null;
	}

	private IEnumerator wait(float duration)
	{
		float end_time = (Time.time + duration);

		// Ends early once the player skips, so all later waits return at once.
		while ((Time.time < end_time) && !m_skip)
		{
			yield return null;
		}

		m_coroutine_wait = null;
	}

	/// <summary>
	/// Another level change while open closes this popup.
	/// </summary>
	private void on_player_level_changed_listener(int level_previous, int level_new)
	{
		dismiss(UISource.PopupPlayerLevelUpLevelChanged);
	}
}
