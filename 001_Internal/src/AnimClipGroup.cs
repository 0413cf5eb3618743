/*
 * Drives one named clip across every Animation under this object, so that they blend, stop and
 * scrub together. Awake keeps the AnimClipSettings children that have an entry for the clip, then
 * collects the Animations whose state of that name matches. blend_partial sets a target progress
 * and the sign of Speed, and Update then polls each state, freezing it at speed 0 once it passes
 * the target. CurrentProgress is one value shared by all animations, so it ends up holding the
 * last polled animation's value.
 */
using UnityEngine;

public class AnimClipGroup : MonoBehaviour
{
	public UnityEngine.AnimationClip AnimationClip
	{
		get { return m_animation_clip; }
		set
		{
			m_animation_clip = value;
			m_anim_clip_settings = GetComponentsInChildren<AnimClipSettings>(true);
			// Drops settings objects with no entry for the new clip, so apply_settings can use
			// get_setting's result without a null check.
			m_anim_clip_settings.remove_all(x => x.get_setting(value) == null, ref m_anim_clip_settings);
		}
	}

	public bool IsPlaying
	{
		get
		{
			for (int i = 0, length = m_animations.Length; i < length; ++i)
			{
				Animation animation = m_animations[i];

				if (animation.isPlaying == true)
					return true;
			}
			return false;
		}
	}

	public float MaxAnimationTime
	{
		get
		{
			// Returns the largest length times absolute speed over all animations, and 0 when
			// there are none.
			float max_time = 0f;

			for (int i = 0, length = m_animations.Length; i < length; ++i)
			{
				Animation animation = m_animations[i];
				AnimationState anim = animation[Name];

				if (anim.length * Mathf.Abs(anim.speed) > max_time)
					max_time = anim.length * Mathf.Abs(anim.speed);
			}

			return max_time;
		}
	}
	
	public string Name
	{
		get
		{
			// Falls back to the clip's name once and caches it, so a later AnimationClip change
			// does not rename the group.
			if (string.IsNullOrEmpty(m_name) && m_animation_clip != null)
				m_name = m_animation_clip.name;
			return m_name;
		}
		set { m_name = value; }
	}

	public float Speed
	{
		get { return m_speed; }
		set
		{
			// A real change also goes through update_animation_states, which rewrites every
			// state's time from CurrentProgress. Changing speed therefore also re-scrubs the
			// animations.
			if (m_speed == value) return;
			m_speed = value;
			this.update_animation_states();
		}
	}

	public UnityEngine.WrapMode WrapMode
	{
		get { return m_wrap_mode; }
		set
		{
			m_wrap_mode = value;

			for (int i = 0, length = m_animations.Length; i < length; ++i)
			{
				Animation animation = m_animations[i];
				animation[Name].wrapMode = value;
			}
		}
	}

	public Animation[] Animations { get { return m_animations; } }

	/// <summary>
	/// These three are fractions of the clip length from 0 to 1. TargetProgress starts at 1 in
	/// Awake.
	/// </summary>
	public float AnimationStartProgress { get; private set; }
	public float CurrentProgress { get; private set; }
	public float TargetProgress { get; private set; }

	[SerializeField] private UnityEngine.AnimationClip m_animation_clip;
	[SerializeField] private float m_speed = 1f;

	private static readonly Animation[] EMPTY_ARRAY = new Animation[0];
	private AnimClipSettings[] m_anim_clip_settings;
	private Animation[] m_animations;

	/// <summary>
	/// Turns on per-frame polling in Update. Only blend_partial sets it to true, and the other
	/// blends clear it.
	/// </summary>
	private bool m_check_target_value;
	private string m_name;
	private UnityEngine.WrapMode m_wrap_mode;

	public void blend()
	{
		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			this.apply_settings(animation, true);
			animation[Name].speed = this.Speed;
			animation.Blend(Name);
		}

		m_check_target_value = false;
	}

	public void blend_backwards()
	{
		// Stopping with reset_time_to_max puts CurrentProgress at 1, so the Speed setter below
		// moves every state to its end. For example, Speed 1 becomes -1 and the clip runs
		// backwards from its full length.
		this.stop(true);
		this.Speed = -Mathf.Abs(this.Speed);

		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			this.apply_settings(animation, true);

			animation[Name].speed = this.Speed;
			animation[Name].time = animation[Name].length; 
			animation.Blend(Name);
		}

		m_check_target_value = false;
	}

	public void blend_partial(float percentage)
	{
		// Exact float comparison: asking again for the current progress does nothing.
		if (this.CurrentProgress == percentage)
			return;

		// A percentage outside 0 to 1 leaves the target and speed unchanged, but the blend and
		// polling below still run.
		this.update_target_values(percentage);

		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			this.apply_settings(animation, true);
			// Target weight 1 with fade length 0 applies full weight at once.
			animation.Blend(Name, 1f, 0f);
		}

		m_check_target_value = true;
	}

	public void scan_for_new_animations(UnityEngine.AnimationClip clip = null)
	{
		string test_name = clip == null ? this.Name : clip.name;

		Animation[] animations = GetComponentsInChildren<Animation>(true);

		for (int i = 0, length = animations.Length; i < length; ++i)
		{
			Animation animation = animations[i];

			// Keeps only Animations that have a state under Name whose name equals test_name.
			// add_unique appends through its ref argument.
			AnimationState anim = animation[this.Name];

			if (anim != null && animation[this.Name].name == test_name)
				m_animations.add_unique(animation, ref m_animations, false);
		}
	}

	public void stop(bool reset_time_to_max = false)
	{
		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			animation.Stop(Name);
			this.apply_settings(animation, false);

			if (reset_time_to_max)
			{
				AnimationState animation_state = animation[this.Name];
				animation_state.time = animation_state.length;
			}
		}

		// Matches where the states were left: at their end when reset_time_to_max is set,
		// otherwise at 0.
		this.CurrentProgress = reset_time_to_max ? 1f : 0f;

	}

	// PRIVATE METHODS
	// ________________________________________________________________
	#region PRIVATE METHODS

	private void apply_settings(Animation anim, bool activate_game_object)
	{
		// Blending only activates objects and stopping only deactivates them, each according to
		// its flag.
		for (int i = 0, length = m_anim_clip_settings.Length; i < length; ++i)
		{
			AnimClipSettings settings = m_anim_clip_settings[i];

			AnimClipGroupSetting setting = settings.get_setting(this.AnimationClip);

			if (activate_game_object)
			{
				if (setting.ActivateOnStart)
					settings.gameObject.SetActive(true);
			}
			else
			{
				if (setting.DeactivateOnStop)
					settings.gameObject.SetActive(false);
			}
		}
	}

	private void update_animation_states(bool update_speed = true, bool update_time = true)
	{
		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			AnimationState animationState = animation[Name];

			if (update_speed)
				animationState.speed = this.Speed;

			if (update_time)
				animationState.time = this.CurrentProgress * animationState.length;
		}
	}

	private void update_target_values(float percentage)
	{
		if (MathHelper.within_inclusive(percentage, 0f, 1f) == false) 
			return;

		this.AnimationStartProgress = this.CurrentProgress;
		this.TargetProgress = percentage;
		// The direction follows the move. From 0.8 to 0.3 the speed goes negative; equal values
		// keep it positive.
		this.Speed = AnimationStartProgress > TargetProgress ? -Mathf.Abs(this.Speed) : Mathf.Abs(this.Speed);
		// Called again because the Speed setter returns early when the sign does not change.
		// Without it, the states would not be moved to the start progress in that case.
		this.update_animation_states();
	}

	#endregion

	// EVENTS
	// ________________________________________________________________
	#region EVENTS

	private void Update()
	{
		if (m_check_target_value == false) 
			return;

		var check_value = false;

		for (int i = 0, length = m_animations.Length; i < length; ++i)
		{
			Animation animation = m_animations[i];
			var animation_state = animation[Name];

			// Polling continues while any animation is still moving; once all are idle or frozen,
			// the flag is cleared.
			if (animation.isPlaying && animation_state.speed != 0f)
				check_value = true;

			// A state that is stopped or frozen counts as having arrived, so progress jumps
			// straight to the target.
			if (animation.isPlaying == false || animation_state.speed == 0f)
			{
				this.CurrentProgress = this.TargetProgress;
				continue;
			}

			var target_time = this.TargetProgress * animation_state.length;

			if (animation_state.length != 0)
				this.CurrentProgress = animation_state.time / animation_state.length;

			// Example: with target 0.5 and length 2, target_time is 1. A forward state freezes
			// once its time reaches 1 or more, and a backward one once it drops to 1 or less.
			if ((this.Speed > 0 && animation_state.time >= target_time) || (this.Speed < 0 && animation_state.time <= target_time))
			{
				animation_state.speed = 0;
				this.CurrentProgress = this.TargetProgress;
			}
		}

		if (check_value == false)
			m_check_target_value = false;
	}

	void Awake()
	{
		TargetProgress = 1f;
		// Starts as an empty array so the loops are safe before any scan has run.
		m_animations = EMPTY_ARRAY;
		m_anim_clip_settings = GetComponentsInChildren<AnimClipSettings>(true);
		m_anim_clip_settings.remove_all(x => x.get_setting(this.AnimationClip) == null, ref m_anim_clip_settings);
		
		if (m_animation_clip != null)
		{
			Name = m_animation_clip.name;
			this.scan_for_new_animations(m_animation_clip);
		}

		// Updates speed only and leaves the times the states already have.
		this.update_animation_states(true, false);
	}

	#endregion
}
