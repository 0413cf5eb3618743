/*
 * play_random chooses or continues a branch and plays its particle systems through UIHelper.play.
 * It then schedules on_wait_to_play after the branch's DelayOverride or, if that is not positive,
 * after the delay UIHelper.play returned. on_wait_to_play clears the handle and calls play_random
 * again, so playback chains itself until stop halts this component's coroutines. m_current_branch
 * and its LoopsRemaining carry the choice from one call to the next.
 */
using UnityEngine;
using System;

/// <summary>
///  Plays the particle systems of randomly chosen, weighted branches one after another.
///  A branch keeps playing for a minimum number of loops and, unless it allows repeats,
///  is not picked again right after it finished.
/// </summary>
public class ParticleSystemRandom : CoroutineBehaviour
{
    #region Serialize Data

    [Serializable]
    public class ParticleSystemBranch : IWeightedObject
    {
        [SerializeField]
        GameObject m_node;

        [SerializeField]
        float m_delay_override;

        [SerializeField]
        int m_weight;

        [SerializeField]
        int m_loops_min;

        [SerializeField]
        bool m_can_repeat;

        ParticleSystem[] m_particle_systems;

        public int LoopsRemaining
        {
            get;
            set;
        }
        public int Weight
        {
            get;
            private set;
        }
        public ParticleSystem[] ParticleSystems
        {
            // Collected once on first use from m_node and its active children, then reused, so
            // systems added later are not included.
            get
            {
                if (m_particle_systems == null)
                {
                    m_particle_systems = m_node.GetComponentsInChildren<ParticleSystem>();
                }

                return m_particle_systems;
            }
        }
        public float DelayOverride
        {
            get
            {
                return m_delay_override;
            }
        }
        public int LoopMin
        {
            get
            {
                return m_loops_min;
            }
        }
        public bool CanRepeat
        {
            get
            {
                return m_can_repeat;
            }
        }

        /// <summary>
        /// Weight reads 0 until this copies the serialized m_weight into it.
        /// </summary>
        public void cache_weight()
        {
            this.Weight = this.m_weight;
        }
    }
    #endregion
    #region Serializer Data
    [SerializeField]
    ParticleSystemBranch[] m_branches;

    [SerializeField]
    bool m_play_on_enable = true;
    #endregion
    #region Privates
    ParticleSystemBranch m_current_branch;

    Coroutine m_wait_to_play;
    #endregion
    #region Public Methods
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        m_wait_to_play = null;
    }

    public void play_random()
    {
        // A branch replays until LoopsRemaining reaches 0, so it plays LoopMin + 1 times. With
        // LoopMin 2 it plays with 2, 1 and 0 remaining, and the fourth call picks a new branch.
        if (m_current_branch == null || m_current_branch.LoopsRemaining == 0)
        {
            ParticleSystemBranch branch = null;

            if (m_current_branch != null && !m_current_branch.CanRepeat)
            {
                // Excludes the finished branch by reference, so a branch without CanRepeat is not
                // picked twice in a row.
                branch = WeightedObjectHelper.get_random_weighted_entry(
                    Array.FindAll(m_branches, x => x != m_current_branch)
                );
            }
            else
            {
                branch = WeightedObjectHelper.get_random_weighted_entry(m_branches);
            }

            m_current_branch = branch;
            m_current_branch.LoopsRemaining = m_current_branch.LoopMin;
        }
        else
        {
            m_current_branch.LoopsRemaining--;
        }

        float delay = UIHelper.play(m_current_branch.ParticleSystems);
        // A positive DelayOverride replaces the delay reported by the particle systems.
        float wait = m_current_branch.DelayOverride > 0f ? m_current_branch.DelayOverride : delay;

        TimeHelper.wait_to_call<ParticleSystemRandom>(
            this, on_wait_to_play, ref m_wait_to_play, wait, false
        );
    }
    #endregion
    #region Public Methods
    public void stop()
    {
        TimeHelper.stop_all_coroutines<ParticleSystemRandom>(this);
    }
    #endregion
    #region Private Methods
    void OnEnable()
    {
        if (m_play_on_enable)
        {
            play_random();
        }        
    }

    void on_wait_to_play()
    {
        // The handle is cleared before play_random, which stores the next scheduled wait in it.
        m_wait_to_play = null;
        play_random();
    }
    #endregion
}
