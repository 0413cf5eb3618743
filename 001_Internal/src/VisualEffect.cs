using System;
using UnityEngine;

/// <summary>
/// A pooled particle effect. Once spawned it plays its particle systems and, when its life span is
/// over, raises the complete event so the manager returns it to the pool. Subclasses change how
/// the life span is measured and when it ends.
/// </summary>
public class VisualEffect : ResourceBase
{
    public static event Action<VisualEffect> on_visual_effect_complete_event;

    [SerializeField] protected ParticleSystem[] m_particle_systems;
    // A positive value fixes the life span; otherwise the length of the particles is used.
    [SerializeField] protected float m_life_span;

    protected bool m_is_playing;

    private Coroutine m_wait_for_lifespan;

    public float LifeSpan { get; protected set; }

    public Transform Parent
    {
        get { return transform.parent; }
        set { transform.parent = value; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    //------------------------------------------------------
    public void destroy_object()
    {
        GameHelper.destroy_object(this);
    }
    //------------------------------------------------------
    // Plays the particles and completes after the life span; a positive override replaces it.
    public virtual bool on_spawned(float duration_override = -1)
    {
        var duration_simulate = UIHelper.play(m_particle_systems);
        if (duration_override > 0)
            LifeSpan = duration_override;
        else if (m_life_span > 0)
            LifeSpan = m_life_span;
        else
            LifeSpan = duration_simulate;
        m_is_playing = true;
        wait_for_lifespan();
        return true;
    }
    //------------------------------------------------------
    protected void on_complete()
    {
        m_is_playing = false;
        if (on_visual_effect_complete_event != null)
            on_visual_effect_complete_event(this);
    }
    //------------------------------------------------------
    // Completes once the life span has passed.
    protected void wait_for_lifespan()
    {
        TimeHelper.wait_to_call(this, on_complete, ref m_wait_for_lifespan, LifeSpan);
    }
    //------------------------------------------------------
}
