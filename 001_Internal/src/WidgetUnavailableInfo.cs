/*
 * A widget that shows a text label at an anchor's position, plays its show tweens and then
 * dismisses itself after the tween time plus a configured delay. The optional callback runs
 * through invoke_callback at dismiss start or on disable. A null anchor instead hides the widget
 * and invokes the callback at once.
 */
using UnityEngine;
using System;

public class WidgetUnavailableInfo : WidgetBase
{
    [SerializeField] private UILabel m_label;
    [SerializeField] private float m_dismiss_delay;

    private Action<WidgetUnavailableInfo> m_callback;

    //------------------------------------------------------
    public override void return_to_pool(bool send_to_recycling = true)
    {
        // Cleared so that a pooled widget keeps no reference to its last anchor.
        Anchor = null;

        base.return_to_pool(send_to_recycling);
    }
    //------------------------------------------------------
    public void show(Transform anchor, string text, Action<WidgetUnavailableInfo> callback = null)
    {
        m_callback = callback;
        Anchor = anchor;
        if (Anchor == null)
        {
            NGUITools.SetActive(this, false);
            m_callback?.Invoke(this);
            return;
        }
        NGUITools.SetActive(this, true);
        transform.position = Anchor.position;
        UIHelper.set_value(m_label, text);
        UIHelper.reset(m_tweens_dismiss);
        // Example: show tweens lasting 0.3s with m_dismiss_delay 2 give a dismissal after 2.3s.
        var duration = m_dismiss_delay + UIHelper.play(m_tweens_show);
        wait_to_dismiss(duration);
    }
    //------------------------------------------------------
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        invoke_callback();
    }
    //------------------------------------------------------
    public Transform Anchor { get; private set; }
    //------------------------------------------------------
    private void invoke_callback()
    {
        if (m_callback == null)
            return;
        m_callback(this);
        // Cleared after the call, so whichever of dismiss start and OnDisable comes second finds
        // nothing to invoke.
        m_callback = null;
    }
    //------------------------------------------------------
    protected override void OnDisable()
    {
        base.OnDisable();
        invoke_callback();
    }
    //------------------------------------------------------
}
