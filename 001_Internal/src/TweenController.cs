/*
 * Plays groups of NGUI tweens and particle systems set up in the inspector, each group with its
 * own delay and play rules. Enabling the component calls play, which starts every non-null
 * Settings entry either at once or through a delayed coroutine whose handle is kept in
 * m_coroutines at the same index, and returns the longest total duration. reset, skip and sample
 * first cancel any pending delayed start for a slot before acting on its tweens. OnDisable records
 * whether the disable came from this object rather than an ancestor, and the next play reads this
 * for entries marked play-only-when-disabled.
 */
using System;
using UnityEngine;

#pragma warning disable 0649
public class TweenController : ValidationBehavior
{
    //Fields---> 
    //InspectorFields--->
    [SerializeField] Settings[] m_settings;
    
    //PrivateFields--->
    Coroutine[] m_coroutines;
    
    /// <summary>
    /// True when the last disable happened while the parent was still active in the hierarchy, or
    /// when there is no parent. It starts false, so play-only-when-disabled entries are skipped on
    /// the first enable.
    /// </summary>
    bool m_is_disabled_locally;
    //<---Fields

    //Methods--->
    //PublicMethods--->
    public bool contains(ParticleSystem particle_system)
    {
        int length = m_settings.Length;
        for (int i = 0; i < length; i++)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }
            else if(setting.contains(particle_system))
            {
                return (true);
            }
        }

        return (false);
    }

    public bool contains(UITweener tween)
    {
        int length = m_settings.Length;
        for(int i = 0; i < length; i++)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }
            else if(setting.contains(tween))
            {
                return(true);
            }
        }

        return(false);
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        if(m_coroutines == null)
        {
            return;
        }

        int length = m_coroutines.Length;
        for(int i = 0; i < length; i++)
        {
            stop_coroutine(i);
        }
    }

    public float play()
    {
        NGUITools.SetActive(this, true);

        float max_duration = 0f;
        if(m_coroutines == null)
        {
            // Allocated lazily with one slot per settings entry, so indices match m_settings;
            // before the first play there are no handles to stop.
            m_coroutines = new Coroutine[m_settings.Length];
        }

        int length = m_settings.Length;
        for (int i = 0; i < length; i++)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }

            // Cancelling the previous pending start keeps a repeated play from firing the same
            // entry twice.
            stop_coroutine(i);
            m_coroutines[i] = exec(setting);
            // Duration is the entry's delay plus its tweens' duration, and the largest wins: an
            // entry with a 0.5 delay and 1 second of tweens plus an entry with no delay and 2
            // seconds of tweens returns 2.
            max_duration = Mathf.Max(max_duration, setting.Duration);
        }
        
        return (max_duration);
    }

    public void reset()
    {
        // When the component was enabled and active, disabling it makes Unity run OnDisable, which
        // stops each entry's particles and hides them if configured.
        enabled = false;

        for (int i = m_settings.Length-1; i >= 0; i--)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }

            stop_coroutine(i);
            // Clears the entry's played flag, so a play-once entry can play again.
            setting.reset();
        }
    }
    
    /// <summary>
    /// Don't set the objects active state... That would cause an infinate loop
    /// </summary>
    public void skip()
    {
        for (int i = m_settings.Length - 1; i >= 0; i--)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }

            stop_coroutine(i);
            // Marks the entry as played, so a play-once entry will not replay on the next enable.
            setting.skip();
        }
    }

    public void sample(float value)
    {
        NGUITools.SetActive(this, true);

        for (int i = m_settings.Length - 1; i >= 0; i--)
        {
            Settings setting = m_settings[i];
            if(setting == null)
            {
                continue;
            }

            stop_coroutine(i);
            // Poses only the entry's tweens at the given value without starting them; its
            // particles are not touched.
            setting.sample(value);
        }
    }
    //<---PublicMethods

    //PrivateMethods--->
    Coroutine exec(Settings settings)
    {
        if(settings == null)
        {
            return(null);
        }

        if(settings.IsPlayOnlyWhenDisabled == true && m_is_disabled_locally == false)
        {
            return(null);
        }

        // With no delay the entry plays at once and leaves no handle. Otherwise it is reset first
        // if configured, before the wait rather than when it starts, and on_wait_to_play runs
        // after Delay seconds.
        if(settings.Delay == 0f)
        {   
            settings.play();
            return(null);
        }
        else
        {
            if(settings.Reset)
            {
                settings.reset();
            }

            Coroutine proc = null;
            // The coroutine handle comes back through the ref argument, and play stores it in the
            // entry's slot.
            TimeHelper.wait_to_call(this, settings.on_wait_to_play, ref proc, settings.Delay, false);
            return(proc);
        }
    }

    void stop_coroutine(int index)
    {
        if(m_coroutines.is_index_valid(index) == false)
        {
            return;
        }

        // The slot is copied out, passed by ref to TimeHelper and written back, so it holds
        // whatever handle TimeHelper leaves.
        Coroutine proc = m_coroutines[index];
        TimeHelper.stop_coroutine(this, ref proc);
        m_coroutines[index] = proc;
    }
    //<---PrivateMethods

    //UnityMethods--->
    void OnEnable()
    {
        // play runs before the flag is cleared, so exec still sees how the previous disable
        // happened.
        play();

        m_is_disabled_locally = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // A parent that is still active in the hierarchy means this object itself, not an
        // ancestor, was turned off.
        if(transform.parent == null)
        {
            m_is_disabled_locally = true;   
        }
        else
        {
            m_is_disabled_locally = transform.parent.gameObject.activeInHierarchy;
        }

        int setting_count = m_settings.Length;
        for(int i = 0; i < setting_count; i++)
        {
            Settings setting = m_settings.value_or_default(i);
            if(setting == null)
            {
                continue;
            }

            setting.on_disable();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        int setting_count = m_settings.Length;
        for(int i = 0; i < setting_count; i++)
        {
            Settings setting = m_settings.value_or_default(i);
            if(setting == null)
            {
                continue;
            }

            setting.init();
        }   
    }
    //<---UnityMethods
    //<---Methods

    //Classes
    //Settings--->
    [Serializable]
    class Settings
    {
        //Fields--->
        //InspectorFields--->
        [SerializeField] ParticleSystem[] m_particles;
        [SerializeField] UITweener[] m_tweens;

        [SerializeField] bool m_forward = true;
        [SerializeField] bool m_reset = true;

        [SerializeField] bool m_particle_clear;
        [SerializeField] bool m_particle_set_inactive = true;

        [SerializeField] bool m_play_once;
        [SerializeField] bool m_play_only_when_disabled;

        [SerializeField] float m_delay;

        //PrivateFields--->
        bool m_has_played;

        //PublicFields--->
        //Properties--->
        public float Delay { get { return (m_delay); } }
        public float Duration { get { return (m_delay + m_tweens.get_duration()); } }
        public bool IsPlayOnlyWhenDisabled { get { return (m_play_only_when_disabled); } }
        public bool PlayOnce { get { return (m_play_once); } }
        public bool Reset { get { return (m_reset); } }
        //<---PublicFields

        //Methods--->
        //PublicMethods--->
        public bool contains(ParticleSystem particle_system)
        {
            return(m_particles.contains(particle_system));
        }

        public bool contains(UITweener tween)
        {
            return(m_tweens.contains(tween));
        }

        public void init()
        {
            if(m_particle_set_inactive)
            {
                NGUITools.SetActive(m_particles, false);
            }
        }

        public void on_disable()
        {
            // Entries not marked play-once are re-armed on every disable; play-once entries stay
            // spent until reset clears the flag.
            if(m_play_once == false)
            {
                m_has_played = false;
            }

            m_particles.stop(m_particle_clear);

            if(m_particle_set_inactive)
            {
                NGUITools.SetActive(m_particles, false);
            }
        }

        public void on_wait_to_play()
        {
            play();
        }
        
        public void play()
        {
            if(m_play_once && m_has_played)
            {
                return;
            }
            
            NGUITools.SetActive(m_particles, true);
            m_particles.play();
            m_tweens.play(m_forward, m_reset);
            
            m_has_played = true;
        }

        public void reset()
        {
            m_has_played = false;
            m_tweens.reset(true);
        }

        public void skip()
        {
            m_has_played = true;
            m_tweens.skip();
        }

        public void sample(float value)
        {
            m_tweens.sample(value);
        }
        //<---PublicMethods
        //<---Methods
        //<---Fields
    }
    //<---Settings
}
#pragma warning restore 0649
