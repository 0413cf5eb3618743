/*
 * Keeps playing weighted random clips on one Animation. A chosen branch is held for LoopMin extra
 * waits before a new branch is picked, and the current one is excluded when CanRepeat is false.
 * Each call schedules the next one after the branch delay plus the clip length, on a timer that
 * either ignores or respects world pause. Main's pause events freeze the current state unless the
 * clip is meant to play while paused.
 */
using System;
using UnityEngine;

public class AnimationRandom : CoroutineBehaviour
{
	[Serializable]
	public class AnimationBranch : IWeightedObject
	{
		public int LoopsRemaining { get; set; }
		/// <summary>
		/// Copied from m_weight only in cache_weight; until that is called it reads 0.
		/// </summary>
		public int Weight { get; private set; }

		public AnimationClip AnimationClip { get { return m_clip; } }
		public float CrossFade { get { return m_cross_fade; } }	
		public float Delay 
		{ 
			// A max at or below the min returns the min. Otherwise every read draws a new random
			// value, so read it once per use.
			get { return m_delay_max <= m_delay_min ? m_delay_min : UnityEngine.Random.Range(m_delay_min, m_delay_max); }
		}	
		public int LoopMin { get { return m_loops_min; } }
		public bool CanRepeat { get { return m_can_repeat; } }		
		public AnimationBlendMode BlendMode { get { return m_blend_mode; } }

		[SerializeField] private AnimationClip m_clip;
		[SerializeField] private float m_cross_fade;
		[SerializeField] private float m_delay_min;
		[SerializeField] private float m_delay_max;
		[SerializeField] private int m_weight;
		[SerializeField] private int m_loops_min;
		[SerializeField] private bool m_can_repeat;
		[SerializeField] private AnimationBlendMode m_blend_mode;

		public void cache_weight()
		{
			Weight = m_weight;
		}
	}

	[SerializeField] private bool m_play_on_enable = true;
	[SerializeField] private bool m_play_while_world_paused = true;
	[SerializeField] private Animation m_animation;
	[SerializeField] private AnimationBranch[] m_branches;	
	[SerializeField] private int m_layer;

	private AnimationState m_animation_state;
	private AnimationBranch m_current_branch;
	private Coroutine m_wait_to_play;

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_wait_to_play = null;
	}

	public void play_random()
	{
		if (m_animation == null)
			return;

		// While loops remain, only the wait is rescheduled and no new crossfade is queued. With
		// LoopMin 2, a branch lasts three waits before another is chosen.
		if (m_current_branch != null && m_current_branch.LoopsRemaining > 0)
		{
			m_current_branch.LoopsRemaining--;
		}
		else
		{
			if (m_current_branch != null && m_current_branch.CanRepeat == false)
			{
				// Picks from the other branches only, so the same clip is never chosen twice in a
				// row.
				m_current_branch = Array.FindAll(m_branches, x => x != m_current_branch).get_random_weighted_entry();
			}
			else
			{
				m_current_branch = m_branches.get_random_weighted_entry();
			}

			// A missing branch, clip or state ends the cycle, since no further wait is scheduled.
			if (m_current_branch == null || m_current_branch.AnimationClip == null)
				return;

			m_animation_state = m_animation[m_current_branch.AnimationClip.name];	

			if (m_animation_state == null)
				return;

			m_animation_state.layer = m_layer;
			m_animation_state.blendMode = m_current_branch.BlendMode;

			m_current_branch.LoopsRemaining = m_current_branch.LoopMin;

			// Queued, so the new clip starts after the current one and crossfades over the
			// branch's CrossFade time.
			m_animation.CrossFadeQueued(m_current_branch.AnimationClip.name, m_current_branch.CrossFade);
		}

		var delay = m_current_branch.Delay + m_current_branch.AnimationClip.length;

		if (m_play_while_world_paused == true)
		{
			TimeHelper.wait_to_call(this, this.on_wait_to_play, ref m_wait_to_play, delay);
		}
		else
		{
			TimeHelper.wait_while_paused(this, this.on_wait_to_play, ref m_wait_to_play, delay);
		}
	}

	public void stop()
	{
		TimeHelper.stop_all_coroutines(this);

		// Clearing the branch makes the next play_random pick a new branch instead of counting
		// down loops.
		m_current_branch = null;
		m_animation_state = null;
	}

	// PRIVATE METHODS
	// ________________________________________________________________
	#region PRIVATE METHODS

	private void add_listeners()
	{
		// Removing first prevents double subscription when OnEnable runs more than once.
		remove_listeners();
		Main.on_main_pause_event += this.on_main_pause_listener;
		Main.on_main_unpause_event += this.on_main_unpause_listener;
	}

	private void remove_listeners()
	{
		Main.on_main_pause_event -= this.on_main_pause_listener;
		Main.on_main_unpause_event -= this.on_main_unpause_listener;
	}

	#endregion

	// EVENTS
	// ________________________________________________________________
	#region PRIVATE METHODS

	private void on_wait_to_play()
	{
		m_wait_to_play = null;
		play_random();
	}

	private void on_main_pause_listener()
	{
		if (m_play_while_world_paused || gameObject.activeInHierarchy == false || m_animation_state == null)
			return;

		m_animation_state.speed = 0f;
	}

	private void on_main_unpause_listener()
	{
		if (m_play_while_world_paused || gameObject.activeInHierarchy == false || m_animation_state == null)
			return;

		// Unpausing sets speed to 1, not to the value the state had before the pause.
		m_animation_state.speed = 1f;
	}

	#endregion

	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	void OnEnable()
	{
		add_listeners();

		if (m_play_on_enable)
			play_random();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		remove_listeners();
	}

	#endregion
}
