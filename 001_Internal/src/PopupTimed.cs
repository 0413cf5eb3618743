/*
 * Popup that dismisses itself m_dismiss_delay seconds after it starts showing.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupTimed : PopupBase
{
    [SerializeField]
    private float m_dismiss_delay;

    protected override void on_show_start()
    {
        base.on_show_start();
        wait_to_dismiss(m_dismiss_delay, UISource.PopupTimedDimissDelay);
    }
}
