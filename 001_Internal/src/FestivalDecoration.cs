/*
 * Shows one pooled decoration resource under an anchor transform, picking the resource from the
 * festival's mapping for the decoration type. show_coroutine keeps the current instance when its
 * file path matches, creates at once when the resource is already pooled, and otherwise registers
 * a pending load in a counter shared through UIManager and waits longer the more loads are pending
 * before creating it. hide returns the instance to the pool. The caller assigns Coroutine, and the
 * coroutine clears it on every exit.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FestivalDecoration
{
    [SerializeField] private DecorationType m_decoration_type = DecorationType.Invalid;
    [SerializeField] private Transform m_anchor;
    private ResourceBase m_decoration;
    /// <summary>
    /// Pending loads for this decoration; change it only through ResourceLoadCounter so the shared
    /// UIManager total stays in step.
    /// </summary>
    private int m_resource_load_counter = 0;
    public Coroutine Coroutine;

    /// <summary>
    /// Is Showing
    /// </summary>
    public bool IsShowing { get { return ZooHelper.is_active(m_decoration, false); } }

    /// <summary>
    /// Resource Load Counter
    /// </summary>
    public int ResourceLoadCounter
    {
        get { return m_resource_load_counter; }
        set
        {
            // Duplicate
            if (value == m_resource_load_counter) { return; }
            int delta = value - m_resource_load_counter;

            m_resource_load_counter = Mathf.Max(0, value); // CAUTIOUS
            // The shared total moves by the same difference, e.g. going from 1 to 3 adds 2, so it
            // holds the sum of all per-decoration counters.
            UIManager.ResourceLoadCounter += delta;
        }
    }

    /// <summary>
    /// Show Coroutine
    /// </summary>
    public IEnumerator show_coroutine()
    {
        // Invalid
        if ((m_decoration_type == DecorationType.Invalid) || (m_anchor == null))
        {
            Coroutine = null;
            yield break;
        }

        // Resource ID
        ResourceID resource_id = FestivalManager.get_resource_id(m_decoration_type);
        if (resource_id == null)
        {
            Coroutine = null;
            yield break;
        }

        // Same Resource
        if (m_decoration != null)
        {
            // When the type still maps to the file already shown, nothing is reloaded; a different
            // path returns the old instance to the pool before replacing it.
            if (m_decoration.ResourceFilePath == resource_id.FilePath)
            {
                Coroutine = null;
                yield break;
            }
            m_decoration.return_to_pool();
        }

        // Instead of solving the race condition, just skip the frame...
        if (ResourceManager.is_in_pool(resource_id))
        {
            m_decoration = ResourceManager.create<ResourceBase>(resource_id, m_anchor);
            Coroutine = null;
            yield break;
        }

        // Instantiate
        ++ResourceLoadCounter;
        // The bound is read once, after this load has been counted: with 3 loads pending in total
        // it yields 4 frames, spreading instantiations across frames.
        for (int i = 0, length = UIManager.ResourceLoadCounter + 1; i < length; ++i) { yield return null; }
        m_decoration = ResourceManager.create<ResourceBase>(resource_id, m_anchor);
        --ResourceLoadCounter;
        Coroutine = null;
    }

    /// <summary>
    /// Hide
    /// </summary>
    public void hide()
    {
        if (m_decoration != null)
        {
            m_decoration.return_to_pool();
        }
        m_decoration = null;
    }
}
