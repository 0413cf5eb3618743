/*
 * Base class for tutorial steps that lift a live UI element into a highlight overlay. On show, the
 * overlay is hidden. After m_interaction_delay, with a floor of 0.1, set_interaction_active shows
 * it and asks the subclass for the target through get_widget_transform. It then moves the overlay
 * to the target's screen position and reparents the target under the overlay. A validation
 * coroutine checks on each UI refresh and dismisses the step if the overlay leaves the vertical
 * range, the target deactivates, or its original parent leaves the hierarchy. Dismissal and
 * tombstoning both call revert_interaction, which restores the cached parent, local position and
 * layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// !!! IMPORTANT NOTE !!!
/// 
/// Any code within a Tutorial will NOT be obfuscated. All names will show up in the build.
/// </summary>

public abstract class TutorialInteractionHighlight : TutorialBase
{
    /// <summary>
    /// Tweens played on the overlay once it has been positioned; they are serialized but hidden
    /// from the inspector.
    /// </summary>
    [HideInInspector, SerializeField] private UITweener[] m_tweens_interaction;
    [SerializeField]                  protected GameObject m_interaction;
    [SerializeField]                  protected float m_interaction_delay;
    /// <summary>
    /// The target's original parent and local position, cached when it is reparented.
    /// revert_interaction reads them to put the target back.
    /// </summary>
    protected                         Transform m_widget_parent_default = null;
    protected                         Transform m_widget_transform = null;
    protected                         Vector2 m_widget_position = Vector2.zero;
    /// <summary>
    /// Handles kept by ref through TimeHelper. They are cleared when the work finishes or when all
    /// coroutines are stopped.
    /// </summary>
    private                           Coroutine m_coroutine_validation = null;
    private                           Coroutine m_wait_to_set_interaction = null;
    
    #region tutorial
    
    public virtual void on_interaction_click() { }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // Once the base has stopped the coroutines, these handles would point at dead work, so
        // they are cleared.
        m_coroutine_validation = null;
        m_wait_to_set_interaction = null;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // hide current interaction
        NGUITools.SetActive(m_interaction, false);
        // Mathf.Max gives the delay a floor of 0.1: a delay of 0 or less becomes 0.1, and 0.5
        // stays 0.5.
        TimeHelper.wait_to_call(this,
                                on_wait_to_set_interaction,
                                ref m_wait_to_set_interaction,
                                Mathf.Max(m_interaction_delay, 0.1f));
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        revert_interaction();
    }

    protected virtual void position_interaction()
    {
        // A dismissal that started before the delayed call fired must not reparent the target
        // again.
        if (IsDismissInProgress)
        {
            return;
        }

        if (m_interaction == null)
        {
            return;
        }

        // get transform
        m_widget_transform = get_widget_transform();
        // A missing target cannot be highlighted, so the step dismisses with
        // UISource.NullReference.
        if (m_widget_transform == null)
        {
            dismiss(UISource.NullReference);
            return;
        }

        // Drag-scroll is disabled so that dragging the lifted element does not move the scroll
        // view it came from; revert_interaction enables it again.
        m_widget_transform.set_enabled<UIDragScrollView>(false);

        // match it's position
        UIHelper.match_screen_position(m_interaction.transform, m_widget_transform);

        // If the target is already under the overlay, for example on a second call, the cached
        // parent is kept. Revert then returns the target to its true original parent rather than
        // the overlay.
        if (m_widget_transform.parent != m_interaction.transform)
        {
            // cache current parent
            m_widget_parent_default = m_widget_transform.parent;
            m_widget_position = m_widget_transform.localPosition;
        }

        UIHelper.set_parent(m_widget_transform, m_interaction.transform, true);

        TimeHelper.start_coroutine(this, interaction_validation_coroutine(), ref m_coroutine_validation);
    }

    protected virtual void revert_interaction()
    {
        // This is null when the step never positioned anything, such as a dismissal before the
        // delay fired; there is then nothing to restore.
        if (m_widget_transform == null)
        {
            return;
        }

        TweenPosition[] arr = m_widget_transform.GetComponentsInChildren<TweenPosition>();
        UIHelper.skip(arr);

        m_widget_transform.set_enabled<UIDragScrollView>(true);

        // revert back to original parent
        m_widget_transform.parent = m_widget_parent_default;
        m_widget_transform.localPosition = m_widget_position;
        // The target takes the layer of its restored parent, so it matches that parent again after
        // living under the overlay.
        NGUITools.SetLayer(m_widget_transform.gameObject, m_widget_parent_default.get_layer());
        UIHelper.mark_parent_has_changed(m_widget_transform.gameObject);
    }

    protected virtual void set_interaction_active()
    {
        if (IsDismissInProgress)
        {
            return;
        }

        // show interaction
        NGUITools.SetActive(m_interaction, true);
        // The overlay is activated before positioning, so position_interaction and the validation
        // coroutine see it active.
        position_interaction();
        UIHelper.play(m_tweens_interaction, true, true);
    }

    /// <summary>
    /// The subclass returns the element to lift. A null return makes position_interaction dismiss
    /// the step.
    /// </summary>
    protected abstract Transform get_widget_transform();

    #endregion

    #region calls

    protected override void on_tombstone()
    {
        base.on_tombstone();

        revert_interaction();
    }

    #endregion

    #region listeners

    private void on_wait_to_set_interaction()
    {
        // The delayed call has fired, so its handle is cleared before the overlay is activated.
        m_wait_to_set_interaction = null;

        set_interaction_active();
    }

    #endregion

    #region coroutine

    private IEnumerator interaction_validation_coroutine()
    {
        // This waits one UI refresh after reparenting before the target and parent are captured.
        yield return UIManager.WAIT_FOR_UI_REFRESH;

        // make sure that the interaction hasn't been destroyed
        if (m_interaction == null)
        {
            m_coroutine_validation = null;
            yield break;
        }

        // cache position
        Transform interaction_transform = m_interaction.transform;

        // Captured once; a null here disables the matching check below.
        GameObject target = m_widget_transform != null ? m_widget_transform.gameObject : null;
        GameObject parent = m_widget_parent_default != null ? m_widget_parent_default.gameObject : null;

        // validate until the interaction is destroyed
        while (m_interaction != null)
        {
            yield return UIManager.WAIT_FOR_UI_REFRESH;

            if (m_interaction.activeSelf)
            {
                // make sure it's within the bounds of the screen width
                if (interaction_transform.position.y < -1f ||
                    interaction_transform.position.y > 1f)
                {
                    dismiss(UISource.InvalidState);
                    // The loop keeps running after a dismissal and ends only when m_interaction is
                    // destroyed.
                    continue;
                }
            }
            
            // check if the target has been destroyed
            if (target != null &&
                !target.activeSelf)
            {
                dismiss(UISource.InvalidState);
                continue;
            }
            
            // check if the original parent has been destroyed
            if (parent != null &&
                !parent.activeInHierarchy)
            {
                dismiss(UISource.InvalidState);
                continue;
            }
        }

        m_coroutine_validation = null;
    }

    #endregion
}
