/*
 * Incubator world object that exposes its egg type and a timer label, and shows itself with the
 * base enlarge tweens.
 */
using UnityEngine;

public class WorldObjectIncubator : WorldObjectBase
{
    #region Constructors
    public WorldObjectIncubator() {}
    #endregion

    #region Properties
    public EggType EggType { get { return m_egg_type; } }
    public UILabel LabelTimer { get { return m_label_timer; } }
    #endregion
    
    #region Fields
    [SerializeField] private UILabel m_label_timer = null;
    [SerializeField] private EggType m_egg_type = global::EggType.Invalid;
    #endregion
    
    #region Methods
    /// <summary>
    /// Plays the authored enlarge tweens directly, without enlarge()'s scale check or default
    /// tween.
    /// </summary>
    public void play_tweens_show()
    {
        m_tweens_enlarge.play(reset: true);
    }

    /// <summary>
    /// Formats the value with build_timer before writing it to the label.
    /// </summary>
    public void set_label_timer(double value)
    {
        m_label_timer.set_value(value.build_timer());
    }
    #endregion
}
