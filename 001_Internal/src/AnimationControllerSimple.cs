/*
 * Plays one configured clip on a given Animation component and derives a playback speed that
 * stretches the clip to a requested duration. It can also fire a callback once that duration has
 * passed, with the wait honouring the global pause. While enabled it listens to the global pause
 * and unpause events, freezing the last played state at speed 0 and restoring the computed speed
 * afterwards. Duration is set by init and overwritten by every play_animation call.
 */
using System;
using UnityEngine;


public class AnimationControllerSimple : CoroutineBehaviour
{
#region Properties

	[SerializeField] AnimationClip m_clip_animation;
	[SerializeField] bool m_is_clip_fixed_position;     // is the animation clip fixed relative to its parent (children are not moving) (adjust the animation duration to look similar to the exported speed)
	[SerializeField] bool m_is_clip_movement;
	[SerializeField] float m_cross_fade_length = 0.3f;
	[SerializeField] bool m_use_queue;
	[SerializeField] int m_layer;

	AnimationState m_animation_state;

	float m_speed = 1f;

	Coroutine m_wait_for_pause;

	public float Duration { get; protected set; }

	public string AnimationClipName { get { return m_clip_animation != null ? m_clip_animation.name : string.Empty; } }
	public virtual float AnimationClipLength { get { return m_clip_animation != null ? m_clip_animation.length : 0f; } }

#endregion // Properties


	public virtual void init()
	{
		Duration = m_clip_animation.length;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		// Drops the wait handle so the next play_animation starts a fresh callback wait.
		m_wait_for_pause = null;
	}

	public bool play_animation(Animation animation_component, float duration_override = -1f, float start_time = 0f, Action callback = null)
	{
		// The check fails when the component has no state for the clip; it returns false before
		// Duration or speed change.
		if(animation_component[m_clip_animation.name] == null)
		{
			return false;
		}

		if(duration_override > 0f)
		{
			Duration = duration_override;
		}
		else
		{
			Duration = AnimationClipLength;
		}

		// calculate the speed of the animation [speed = clip_duration / given_duration]
		m_speed = 1f;
		// Speed is scaled for non-looping clips, and for looping clips only when they are marked
		// as movement; other looping clips play at speed 1. For example, a 2 s clip given 4 s
		// plays at 0.5.
		if((m_is_clip_movement && m_clip_animation.wrapMode == WrapMode.Loop) || (m_clip_animation.wrapMode != WrapMode.Loop))
		{
			m_speed = m_clip_animation.length / Duration;
		}

		if(m_use_queue)
		{
			// The cross-fade time is multiplied by the speed too, so a slowed clip also fades more
			// slowly.
			m_animation_state = animation_component.CrossFadeQueued(m_clip_animation.name, m_cross_fade_length * m_speed, QueueMode.PlayNow);
			setup_animation_state(start_time);
		}
		else
		{
			// Without the queue, the existing state is configured before the cross-fade starts.
			m_animation_state = animation_component[m_clip_animation.name];
			setup_animation_state(start_time);
			animation_component.CrossFade(m_clip_animation.name, m_cross_fade_length * m_speed);
		}

		if(callback != null)
		{
			this.wait_while_paused(callback, ref m_wait_for_pause, Duration);
		}

		// This reports the fixed-position flag and not playback success, so false here can also
		// mean the clip did play.
		return m_is_clip_fixed_position;
	}

	void setup_animation_state(float start_time)
	{
		m_animation_state.speed = m_speed;
		m_animation_state.time = start_time;
		m_animation_state.layer = m_layer;
	}

	public void stop_animation(Animation animation_component)
	{
		this.stop_all_coroutines();
		animation_component.Stop(m_clip_animation.name);
	}

	void on_main_pause_listener()
	{
		// Ignored while inactive or before any clip has been played, because there is no state to
		// freeze yet.
		if(!gameObject.activeInHierarchy || m_animation_state == null)
		{
			return;
		}

		m_animation_state.speed = 0f;
	}

	void on_main_unpause_listener()
	{
		if(!gameObject.activeInHierarchy || m_animation_state == null)
		{
			return;
		}

		m_animation_state.speed = m_speed;
	}

	void add_listeners()
	{
		// Removing first keeps repeated enables from subscribing twice.
		remove_listeners();

		if(Application.isPlaying)
		{
			Main.on_main_pause_event += (on_main_pause_listener);
			Main.on_main_unpause_event += (on_main_unpause_listener);
		}
	}

	void remove_listeners()
	{
		Main.on_main_pause_event -= (on_main_pause_listener);
		Main.on_main_unpause_event -= (on_main_unpause_listener);
	}

	void OnEnable()
	{
		add_listeners();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		remove_listeners();
	}
}
