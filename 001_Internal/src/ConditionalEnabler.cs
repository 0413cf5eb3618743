/*
 * When Awake runs, sets the enabled property of each listed component to Application.isPlaying
 * through reflection: on while playing, off otherwise.
 */
using System.Reflection;
using UnityEngine;

public class ConditionalEnabler : MonoBehaviour
{
    [SerializeField]
    private Component[] m_disable_in_edit_mode;

    public ConditionalEnabler()
    {
    }

    private void Awake()
    {
        if (this.m_disable_in_edit_mode == null)
        {
            return;
        }
        int length = this.m_disable_in_edit_mode.Length;
        int num = 0;
        while (num < length)
        {
            Component component = this.m_disable_in_edit_mode[num];
            PropertyInfo property = component.GetType().GetProperty("enabled");
            // Components with no public enabled property are skipped.
            if (property != null)
            {
                property.SetValue(component, Application.isPlaying, null);
            }
            num++;
        }
    }
}
