/*
 * A visual effect that sets its particle systems' time on every frame, rather than letting them
 * run freely, so that a requested duration can stretch or compress playback. on_spawned measures
 * the longest system duration and the longest start delay plus lifetime, and Update advances a
 * clock scaled by the ratio of that length to the override. When the clock reaches LifeSpan,
 * on_complete is called.
 */
using UnityEngine;

public class VisualEffectTimeScaled : VisualEffect
{
    float m_current_time = 0;
    float m_time_scale = 1;
    //------------------------------------------------------
    public override bool on_spawned(float duration_override = -1)
    {
        // Reset so that a pooled effect starts from zero on each spawn.
        m_current_time = 0;
        m_time_scale = 1;

        var max_duration = 0f;
        var max_delay = 0f;
        for (var i = 0; i < m_particle_systems.Length; i++)
        {
            var particle_system = m_particle_systems[i];
            if (particle_system == null)
                continue;
            if (!particle_system.gameObject.activeInHierarchy)
                continue;
            particle_system.time = 0;
            max_delay = Mathf.Max(max_delay, particle_system.main.startLifetime.constant + particle_system.main.startDelay.constant);
            max_duration = Mathf.Max(max_duration, particle_system.main.duration);
        }

        LifeSpan = max_delay + max_duration;
        if (duration_override > 0)
        {
            // Example: a natural length of 2s with an override of 4s gives a scale of 0.5.
            // LifeSpan stays 2, and the clock reaches it after 4 real seconds.
            m_time_scale = (max_duration + max_delay) / duration_override;
        }


        return true;
    }
    //------------------------------------------------------
    void Update()
    {

        if (Main.IsPaused)
            return;
        // Once the clock has reached LifeSpan, the systems are left untouched.
        if (m_current_time >= LifeSpan)
            return;
        
        m_current_time += Time.deltaTime * m_time_scale;
        for (int i = 0; i < m_particle_systems.Length; i++)
        {
            var particle_system = m_particle_systems[i];
            if (particle_system == null)
                continue;

            // A system past its own full length is not moved any further.
            if (particle_system.time < particle_system.main.duration + particle_system.main.startDelay.constant + particle_system.main.startLifetime.constant)
            {
                particle_system.time = m_current_time;
            }

        }
        if (m_current_time >= LifeSpan)
        {
            on_complete();
        }
    }
    //------------------------------------------------------
}
