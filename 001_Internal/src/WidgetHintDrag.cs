using UnityEngine;

/// <summary>
/// A hint whose prompt tween moves from a source to a target world position, followed every frame.
/// </summary>
public abstract class WidgetHintDrag : WidgetHint
{
    [SerializeField] private TweenPosition m_tween_prompt;

    /// <summary>
    /// WorldPositionSource
    /// </summary>
    protected abstract Vector3 WorldPositionSource { get; }

    /// <summary>
    /// WorldPositionTarget
    /// </summary>
    protected abstract Vector3 WorldPositionTarget { get; }

    /// <summary>
    /// On Show Start
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        // Settings
        m_tween_prompt.worldSpace = true; // VERY IMPORTANT

        cache_position_data();
        // Called once right away so the tween starts from the current positions, not the last
        // ones.
        Update();
    }

    /// <summary>
    /// Update UnityEngine callback
    /// </summary>
    private void Update()
    {
        // Invalid
        if ((WorldPositionSource == ZooHelper.VECTOR_INVALID) || (WorldPositionTarget == ZooHelper.VECTOR_INVALID))
        {
            // Does not return, so the invalid vector is still written to the tween for this frame.
            dismiss(false);
        }

        // Update
        m_tween_prompt.from = WorldPositionSource;
        m_tween_prompt.to = WorldPositionTarget;
    }
}
