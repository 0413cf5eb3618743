/*
 * Provides the shared lifecycle of every toast. Showing a toast starts a countdown of
 * SecondsActive that drops by 0.5 on each timer wait while is_relevant holds, and falls to zero as
 * soon as relevance is lost. When the countdown ends, the toast dismisses itself with a timeout
 * source. Each dismissal stores the current time through SaveSystem under a key supplied by the
 * subclass, and IsOnCooldown is measured from that time. Subclasses return true from is_relevant
 * while m_remaining_wait is above zero so the countdown continues, and static events report
 * clicks, shows and dismissals.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ToastBase : WidgetBase
{
    public static event Action<ToastBase> on_toast_click_event;
    public static event Action<ToastBase> on_toast_tweens_show_event;
    public static event Action<ToastBase> on_toast_tweens_dismiss_event;

    /// <summary>
    /// Base value for Priority, returned by get_priority in Awake, in setup and on every dismissal.
    /// </summary>
    [HideInInspector] [SerializeField] int m_priority;
    [SerializeField] Toaster.Side m_side = Toaster.Side.Invalid;
    [SerializeField] Transform m_flyoff_destination;
    [SerializeField] Transform m_flyoff_origin;
    [SerializeField] protected float m_seconds_active;
    [SerializeField] protected float m_seconds_cooldown;
    [SerializeField] bool m_dismiss_by_popup = true;
    [SerializeField] bool m_dismiss_on_click = true;
    [SerializeField] protected bool m_ignore_cooldown;
    
    protected Coroutine m_coroutine_wait;
    /// <summary>
    /// Seconds of active time left; it is zeroed on dismissal and when the object is disabled.
    /// </summary>
    protected float m_remaining_wait;

    protected abstract string SaveKeyTimeDismissed { get; }

    public UISource DismissSource { get; private set; }
    public int Priority { get; private set; }

    public bool DismissByPopup { get { return m_dismiss_by_popup; } }
    public bool IgnoreCooldown { get { return m_ignore_cooldown; } }
    public override bool IsCustomNamed { get { return true; } }
    public bool IsOnCooldown
    {
        get
        {
            // A cooldown of zero or less turns cooldown off. For example, with a cooldown of 300
            // and a dismissal at 1000, the toast is on cooldown until 1300.
            if (m_seconds_cooldown <= 0.0f)
            {
                return false;
            }

            return Main.CurrentTime - TimeDismissed < m_seconds_cooldown;
        }
    }
    public float RemainingWait { get { return m_remaining_wait; } }
    public virtual float SecondsActive { get { return m_seconds_active; } }
    public Toaster.Side Side { get { return m_side; } }
    public double TimeDismissed
    {
        // Stored through SaveSystem under the subclass key, so each toast type keeps its own
        // timestamp.
        get { return SaveSystem.get_double(SaveKeyTimeDismissed); }
        protected set { SaveSystem.set_double(SaveKeyTimeDismissed, value); }
    }
    
    public Transform FlyoffDestination { get { return m_flyoff_destination; } }
    public Transform FlyoffOrigin { get { return m_flyoff_origin; } }

    public abstract bool is_relevant();

    public void dismiss(UISource source)
    {
        // The source is recorded before dismissing so it can be read during the dismissal.
        DismissSource = source;
        dismiss(false);
    }
    
    public virtual void on_click()
    {
        // An idle toast is dismissed on tap only if m_dismiss_on_click is set.
        if (IsIdle && m_dismiss_on_click)
        {
            dismiss(UISource.ToastBaseTap);
        }
        
        // Independently of m_dismiss_on_click, a toast that is no longer relevant is dismissed on
        // tap.
        if (!is_relevant())
        {
            dismiss(UISource.ToastBaseTap);
        }

        // The click event fires on every call, after any dismissal above.
        if (on_toast_click_event != null)
        {
            on_toast_click_event(this);
        }
    }

    public virtual void setup()
    {
        add_listeners();
        Priority = get_priority();
    }
    
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // The handle is cleared because the waiting coroutine was stopped along with the others.
        m_coroutine_wait = null;
    }

    public void set_show_tween_delay(float delay)
    {
        for (int i = 0; i < m_tweens_show.Length; ++i)
        {
            m_tweens_show[i].delay = delay;
        }
    }

    public void set_to_ultra_priority()
    {
        // Priority stays at int.MaxValue until the next dismissal restores it from get_priority.
        Priority = int.MaxValue;
    }

    protected void disable_tweens()
    {
        UIHelper.stop(m_tweens_dismiss);
        UIHelper.stop(m_tweens_show);
    }
    
    protected virtual int get_priority()
    {
        return m_priority;
    }
    
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        Priority = get_priority();
        // Stamping the dismissal time here starts the cooldown checked by IsOnCooldown.
        TimeDismissed = Main.CurrentTime;
        m_remaining_wait = 0f;

        if (on_toast_tweens_dismiss_event != null)
        {
            on_toast_tweens_dismiss_event(this);
        }
    }

    protected virtual void on_pause_tweens_finished()
    {
        NGUITools.SetActive(this, false);
    }
    
    protected override void on_show_start()
    {
        base.on_show_start();
        // The source is reset so a source from an earlier dismissal does not carry over to this
        // showing.
        DismissSource = UISource.Invalid;
        start_waiting();

        if (on_toast_tweens_show_event != null)
        {
            on_toast_tweens_show_event(this);
        }
    }

    protected virtual void on_wait()
    {
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        SoundManager.play_sound(SoundType.UIToastShow);
        return base.play_tweens_show(is_skipped);
    }

    void start_waiting()
    {
        // For example, a SecondsActive of 3 lasts six relevant ticks, because each tick subtracts
        // 0.5.
        m_remaining_wait = SecondsActive;
        TimeHelper.start_coroutine(this, waiting_coroutine(), ref m_coroutine_wait);
    }
    
    IEnumerator waiting_coroutine()
    {
        while (m_remaining_wait > 0f)
        {
            yield return UIManager.WAIT_FOR_TIMER;

            if (is_relevant())
            {
                // Clamped at zero, so 0.3 seconds left becomes 0 rather than going negative.
                m_remaining_wait = Mathf.Max(0f, m_remaining_wait - 0.5f);
            }
            else
            {
                m_remaining_wait = 0f;
            }

            // on_wait runs after every tick, including the one that brings the wait to zero.
            on_wait();
        }

        dismiss(UISource.ToastBaseTimeOut);
        m_coroutine_wait = null;
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        disable_tweens();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        disable_tweens();
        // Disabling the toast ends its active time.
        m_remaining_wait = 0f;
    }
    
    protected override void Awake()
    {
        base.Awake();
        Priority = get_priority();
    }
}
