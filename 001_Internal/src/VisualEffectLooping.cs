/*
 * A visual effect that starts its particle systems when spawned, and that resume can restart while
 * it is still flagged as playing. stop halts the systems through UIHelper and then hands over to
 * the base class's lifespan wait.
 */
using UnityEngine;


public class VisualEffectLooping : VisualEffect
{
    //------------------------------------------------------
    public override bool on_spawned(float duration_override = -1)
    {
        // Lifespan precedence: a positive override wins, then a positive configured m_life_span,
        // and otherwise the duration returned by playing the systems.
        var duration_simulate = UIHelper.play(m_particle_systems);
        if(duration_override > 0)
            LifeSpan = duration_override;
        else if(m_life_span > 0)
            LifeSpan = m_life_span;            
        else
            LifeSpan = duration_simulate;
        m_is_playing = true;
        return true;
    }
    //------------------------------------------------------
    public bool resume()
    {
        if (!m_is_playing)
            return false;
        // Stops every coroutine on this effect. It then replays only when no system is still
        // playing, so running emitters are not reset.
        TimeHelper.stop_all_coroutines(this);
        if (!UIHelper.is_any_playing(m_particle_systems))
            UIHelper.play(m_particle_systems);
        return true;
    }
    //------------------------------------------------------
    public void stop()
    {
        UIHelper.stop(m_particle_systems, false);
        wait_for_lifespan();
    }
    //------------------------------------------------------
}
