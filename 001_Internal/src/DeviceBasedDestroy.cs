/*
 * Destroys its GameObject in Awake. With editor testing on (the static flag or the instance field)
 * in the editor, it destroys only non-whitelist objects. In every other case it destroys only
 * whitelist objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeviceBasedDestroy : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private List<int> m_cache;

    [SerializeField]
    private bool m_test_in_editor;

    [SerializeField]
    private bool m_is_whitelist;

    private static bool TEST_IN_EDITOR = false;

    public DeviceBasedDestroy()
    {
    }

    private void Awake()
    {
        // Example: m_test_in_editor on and m_is_whitelist off in the editor destroys the object;
        // the same settings in a build keep it.
        if (DeviceBasedDestroy.TEST_IN_EDITOR || this.m_test_in_editor)
        {
            if (Application.isEditor)
            {
                if (!this.m_is_whitelist)
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                }
                return;
            }
        }
        if (this.m_is_whitelist)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
