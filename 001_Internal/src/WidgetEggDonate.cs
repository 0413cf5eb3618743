/*
 * Acts as a drop target for dragged eggs. When the widget is shown, a coroutine tracks the egg
 * currently being dragged and plays enlarge or shrink tweens as the egg enters or leaves the
 * collider. The coroutine stops once no egg is being dragged. When a drag ends over the collider,
 * a hybrid egg gets a localized error flyoff and any other egg opens the donate popup. The
 * unlocked flag lives in SaveSystem and defaults to false.
 */
using System.Collections;
using UnityEngine;

public class WidgetEggDonate : WidgetBase
{
    /// <summary>
    /// Shared key for the IsUnlocked getter and setter.
    /// </summary>
    private const string SAVE_KEY_IS_UNLOCKED = "WidgetEggDonate::IsUnlocked";

    [SerializeField]
    private BoxCollider2D m_collider;

    [SerializeField]
    private Transform m_flyoff_origin;

    [SerializeField]
    private UITweener[] m_tweens_enlarge;

    [SerializeField]
    private UITweener[] m_tweens_shrink;

    /// <summary>
    /// Handle passed by ref to TimeHelper.start_coroutine; it is nulled when coroutines are stopped
    /// and when the loop ends.
    /// </summary>
    private Coroutine m_coroutine_egg;

    public static bool IsUnlocked
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_IS_UNLOCKED, false);
        }
        set
        {
            SaveSystem.set_bool(SAVE_KEY_IS_UNLOCKED, value);
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // Coroutines stopped from outside leave a stale handle, so it is cleared here.
        m_coroutine_egg = null;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        WidgetEgg.on_widget_egg_drag_drop_end_event += on_egg_drag_drop_end_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        WidgetEgg.on_widget_egg_drag_drop_end_event -= on_egg_drag_drop_end_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        TimeHelper.start_coroutine(this, egg_coroutine(), ref m_coroutine_egg);
    }

    protected override void stop_tweens()
    {
        base.stop_tweens();
        UIHelper.stop(m_tweens_enlarge);
        UIHelper.stop(m_tweens_shrink);
    }

    private void enlarge()
    {
        // The opposite set is stopped first so the enlarge and shrink tweens never run at the same
        // time.
        UIHelper.stop(m_tweens_shrink);
        UIHelper.play(m_tweens_enlarge, forward: true);
    }

    private void shrink()
    {
        UIHelper.stop(m_tweens_enlarge);
        UIHelper.play(m_tweens_shrink, forward: true);
    }

    private bool is_intersecting(WidgetEgg widget_egg)
    {
        // A null egg counts as not over the target.
        if (widget_egg == null)
        {
            return false;
        }
        return UIHelper.contains_2D(m_collider, widget_egg);
    }

    private IEnumerator egg_coroutine()
    {
        // Remembers the last overlap result, so the tweens play only on transitions and not on
        // every frame.
        bool is_over = false;
        while (WidgetEgg.Current != null)
        {
            // Waits a frame before each check; if no egg is being dragged when the widget is
            // shown, the loop body never runs.
            yield return null;
            bool is_intersect = is_intersecting(WidgetEgg.Current);
            if (is_intersect && !is_over)
            {
                enlarge();
                is_over = true;
            }
            else if (!is_intersect && is_over)
            {
                shrink();
                is_over = false;
            }
        }
        m_coroutine_egg = null;
    }

    private void on_egg_drag_drop_end_listener(WidgetEgg widget_egg)
    {
        // Only eggs still in the Dragging state count, and the overlap is tested at the moment the
        // drag ends.
        if (!(widget_egg == null) && widget_egg.State == WidgetBoardObjectState.Dragging)
        {
            Egg egg = widget_egg.Egg;
            if (egg != null && is_intersecting(widget_egg))
            {
                if (egg.IsHybrid)
                {
                    show_flyoff_text(Localization.Get("ERROR_DONATE_EGG_HYBRID"), m_flyoff_origin);
                }
                else
                {
                    PopupManager.show<PopupEggDonate>(egg, UISource.WidgetEggDonate);
                }
            }
        }
    }
}
