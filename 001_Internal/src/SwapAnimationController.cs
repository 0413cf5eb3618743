/*
 * Plays a swap-out or swap-in clip on every active Animation in its list. It can run a callback
 * once the clip's length has passed. While enabled in play mode it listens to Main's pause and
 * unpause events and sets every animation state's speed to 0 or 1. On disable it stops listening
 * and resets each animated transform's scale to one.
 */
using System;
using UnityEngine;

public class SwapAnimationController : CoroutineBehaviour
{
    [SerializeField]
    private AnimationClip m_swap_out_clip;

    [SerializeField]
    private AnimationClip m_swap_in_clip;

    [SerializeField]
    private Animation[] m_animations;

    private Coroutine m_wait_to_callback;

    public SwapAnimationController()
    {
    }

    /// <summary>
    /// Querying this also sets every state's speed to 0 when Main.IsPaused and to 1 otherwise, so
    /// reading it resynchronises the pause state.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            bool flag = false;
            int num = 0;
            while (num < this.m_animations.Length)
            {
                // Enumerating an Animation yields one AnimationState per clip it holds.
                foreach (object state in this.m_animations[num])
                {
                    ((AnimationState)state).speed = !Main.IsPaused ? 1f : 0f;
                }
                flag |= this.m_animations[num].isPlaying;
                num++;
            }
            return flag;
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        this.m_wait_to_callback = null;
    }

    public void play_swap_out_animation(Action callback = null)
    {
        this.play_animation_clip(this.m_swap_out_clip, callback);
    }

    public void play_swap_in_animation(Action callback = null)
    {
        this.play_animation_clip(this.m_swap_in_clip, callback);
    }

    private void play_animation_clip(AnimationClip clip, Action callback)
    {
        // With no animations or no clip, the callback runs at once so callers are never left
        // waiting.
        if (this.m_animations.Length == 0 || clip == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        int length = this.m_animations.Length;
        int num = 0;
        while (num < length)
        {
            Animation animation = this.m_animations[num];
            if (animation.gameObject.activeInHierarchy)
            {
                // Sets the wrap mode on the shared clip asset, so every Animation playing it sees
                // Once.
                clip.wrapMode = WrapMode.Once;
                animation.Play(clip.name);
            }
            num++;
        }
        // The callback timing comes from clip.length alone, even if no Animation was active and
        // nothing played.
        if (callback != null)
        {
            this.wait_to_call(callback, ref this.m_wait_to_callback, clip.length, false);
        }
    }

    private void on_main_pause_listener()
    {
        if (!base.gameObject.activeInHierarchy)
        {
            return;
        }
        int length = this.m_animations.Length;
        int num = 0;
        while (num < length)
        {
            Animation animation = this.m_animations[num];
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (object state in animation)
                {
                    ((AnimationState)state).speed = 0f;
                }
            }
            num++;
        }
    }

    private void on_main_unpause_listener()
    {
        if (!base.gameObject.activeInHierarchy)
        {
            return;
        }
        int length = this.m_animations.Length;
        int num = 0;
        while (num < length)
        {
            Animation animation = this.m_animations[num];
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (object state in animation)
                {
                    ((AnimationState)state).speed = 1f;
                }
            }
            num++;
        }
    }

    private void add_listeners()
    {
        // Removing first keeps a second OnEnable from subscribing twice; removing a handler that
        // is not subscribed has no effect.
        this.remove_listeners();
        // Outside play mode nothing subscribes, so pause events are only handled at runtime.
        if (Application.isPlaying)
        {
            Main.on_main_pause_event += new Action(this.on_main_pause_listener);
            Main.on_main_unpause_event += new Action(this.on_main_unpause_listener);
        }
    }

    private void remove_listeners()
    {
        Main.on_main_pause_event -= new Action(this.on_main_pause_listener);
        Main.on_main_unpause_event -= new Action(this.on_main_unpause_listener);
    }

    private void OnEnable()
    {
        this.add_listeners();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.remove_listeners();
        int length = this.m_animations.Length;
        int num = 0;
        while (num < length)
        {
            // Restores each animated transform to unit scale, undoing any scale a clip left
            // partway through.
            this.m_animations[num].transform.localScale = Vector3.one;
            num++;
        }
    }
}
