/*
 * World object for a single egg that forwards egg state (type, habitat, rarity range, hybrid and
 * incubating flags) to the assigned Egg and shows one of two tween sets. assign accepts only the
 * first egg whose type matches the authored m_egg_type, then plays tweens; return_to_pool clears
 * it so the object can take a new egg. Tweens stop on disable and are re-evaluated on enable.
 */
using UnityEngine;

public class WorldObjectEgg : WorldObjectBase
{
    #region Constructors
    public WorldObjectEgg() {}
    #endregion

    #region Properties
    public Egg Egg { get; private set; }

    public EggType EggType
    {
        get
        {
            return Egg != null ? Egg.EggType : global::EggType.Invalid;
        }
    }
    
    public HabitatType HabitatType
    {
        get
        {
            return Egg != null ? Egg.HabitatType : global::HabitatType.Invalid;
        }
    }

    public bool IsHybrid
    {
        get
        {
            return Egg != null ? Egg.IsHybrid : false;
        }
    }

    public bool IsIncubating
    {
        get
        {
            return Egg != null ? Egg.IsIncubating : false;
        }
    }

    public Rarity RarityMax
    {
        get
        {
            return Egg != null ? Egg.RarityMax : Rarity.Invalid;
        }
    }

    public Rarity RarityMin
    {
        get
        {
            return Egg != null ? Egg.RarityMin : Rarity.Invalid;
        }
    }
    #endregion

    #region Fields
    [SerializeField] private UITweener[] m_tweens_incubating;
    [SerializeField] private UITweener[] m_tweens_ready_to_hatch;
    [SerializeField] private EggType m_egg_type = global::EggType.Invalid;
    #endregion

    #region Methods
    public void assign(Egg egg)
    {
        // The object casts force a reference comparison, so reassigning the same egg is a no-op.
        if ((object)egg == (object)Egg)
        {
            return;
        }

        if (egg == null)
        {
            return;
        }

        // Only an empty slot accepts an egg; a held egg is released by return_to_pool.
        if (Egg != null)
        {
            return;
        }

        if (egg.EggType != m_egg_type)
        {
            return;
        }

        Egg = egg;

        play_tweens();
    }

    public void play_tweens()
    {
        // Incubating and ready-to-hatch are exclusive: each helper stops the other's tweens when
        // it plays, so if both flags were true, the ready-to-hatch set, run second, is the one
        // left playing.
        play_tweens_incubating();
        play_tweens_ready_to_hatch();
    }

    public override void return_to_pool(bool send_to_recycling = true)
    {
        Egg = null;
        
        base.return_to_pool(send_to_recycling);
    }

    public void stop_tweens()
    {
        m_tweens_incubating.stop();
        m_tweens_ready_to_hatch.stop();
    }
    #endregion

    #region Helper Methods
    private void play_tweens_incubating()
    {
        if (Egg == null ||
            !Egg.IsIncubating)
        {
            m_tweens_incubating.stop();

            return;
        }

        m_tweens_incubating.play(reset: true);
        m_tweens_ready_to_hatch.stop();
    }

    private void play_tweens_ready_to_hatch()
    {
        if (Egg == null ||
            !Egg.IsReadyToHatch)
        {
            m_tweens_ready_to_hatch.stop();

            return;
        }

        m_tweens_incubating.stop();
        m_tweens_ready_to_hatch.play(reset: true);
    }

    #endregion

    #region Overrides
    protected override void OnDisable()
    {
        base.OnDisable();

        stop_tweens();
    }

    private void OnEnable()
    {
        play_tweens();
    }
    #endregion
}
