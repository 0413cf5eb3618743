/*
 * Animates a board piece back onto its socket, either as a plain return or as a swap with a scale
 * pulse. set_state records the start time, position and scale, and the inverse of the return
 * duration. update is called with the target socket and picks the motion for the current state.
 * Both motions share move_towards_target, which eases position along the return curve and switches
 * the state to Resting at the end. setup must supply the transform before set_state or update run,
 * since both use it.
 */
using System;
using UnityEngine;

[Serializable]
public class WidgetBoardObject
{
    #region State

    public WidgetBoardObjectState State          { get; private set; }
    public float                  TimeStateChanged { get; private set; }

    public Bounds  Bounds
    {
        // Returns an empty Bounds when no collider is assigned; Center below has no such guard.
        get { return m_collider != null ? m_collider.bounds : default(Bounds); }
    }
    public Vector3 Center
    {
        get { return m_collider.bounds.center; }
    }

    #endregion

    #region Fields

    // Editor

    [HideInInspector]
    [SerializeField] private BoxCollider2D m_collider;
    [SerializeField] private AnimationCurve m_animation_curve_return;
    [SerializeField] private float m_duration_return;
    [SerializeField] private float m_scale_swap;

    // State

    private float     m_inverse_duration_return;
    private Transform m_transform;

    // State Transition Goal

    private Vector3 m_initial_position = Vector3.zero;
    private Vector3 m_initial_scale    = Vector3.zero;

    #endregion

    #region WidgetBoardObject

    public void setup(Transform transform)
    {
        m_transform = transform;
    }

    public void set_state(WidgetBoardObjectState state)
    {
        State = state;
        TimeStateChanged = Time.time;

        m_initial_position = m_transform.position;
        m_initial_scale    = m_transform.localScale;
        m_inverse_duration_return = 1.0f / m_duration_return;
    }

    public void update(WidgetBoardSocket socket)
    {
        if (socket == null)
        {
            return;
        }

        switch (State)
        {
            case WidgetBoardObjectState.ReturnToSocket:
            {
                update_return(socket.Center, m_inverse_duration_return);
            }
            break;
            case WidgetBoardObjectState.Swapping:
            {
                update_swapping(socket.Center, m_inverse_duration_return);
            }
            break;
        }
    }

    private float move_towards_target(Vector3 target, float inverse_duration)
    {
        // Progress is elapsed seconds times the inverse duration, so 0.15 s into a 0.3 s return
        // gives 0.5.
        float interp = (Time.time - TimeStateChanged) * inverse_duration;

        // Written as a negated less-than so that a NaN progress also ends the tween. Entering
        // Resting re-captures the start position, so this last frame lerps from the current spot
        // to the target.
        if (!(interp < 1.0f))
        {
            interp = 1.0f;
            set_state(WidgetBoardObjectState.Resting);
        }

        float interp_position = m_animation_curve_return.Evaluate(interp);
        m_transform.position = Vector3.Lerp(m_initial_position, target, interp_position);

        return interp;
    }

    private void update_return(Vector3 target, float inverse_duration)
    {
        float interp = move_towards_target(target, inverse_duration);
        m_transform.localScale = Vector3.Lerp(m_initial_scale, Vector3.one, interp);
    }

    private void update_swapping(Vector3 target, float inverse_duration)
    {
        float interp = move_towards_target(target, inverse_duration);

        // This is zero at both ends and 1 midway: interp 0.25 gives 1 - 0.25 = 0.75. The scale
        // therefore swells toward m_scale_swap and comes back to one.
        float interp_scale = 1.0f - ((2 * interp - 1) * (2 * interp - 1));
        m_transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(m_scale_swap, m_scale_swap, m_scale_swap), interp_scale);
    }

    #endregion
}

public static class WidgetBoardObjectExtensions
{
    public static void return_to_socket(this IWidgetBoardObject board_object)
    {
        board_object.set_state(WidgetBoardObjectState.ReturnToSocket);
    }

    public static void swap(this IWidgetBoardObject board_object)
    {
        board_object.set_state(WidgetBoardObjectState.Swapping);
    }
}
