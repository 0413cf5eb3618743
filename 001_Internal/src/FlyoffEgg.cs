/*
 * Flyoff showing egg details by forwarding an egg, its definition or an egg reward to an egg info
 * widget; each overload does nothing while that widget is unassigned.
 */
using UnityEngine;

public class FlyoffEgg : FlyoffBase
{
  #region Protected Serialized Inspector Fields

  [SerializeField]
  private WidgetEggInfo m_widget_egg_info;

  #endregion Protected Serialized Fields
  #region Public Mutators

  public void populate(Egg egg)
  {
    if (m_widget_egg_info != null)
      m_widget_egg_info.populate(egg);
  }

  public void populate(EggDefinition definition)
  {
    if (m_widget_egg_info != null)
      m_widget_egg_info.populate(definition);
  }

  public void populate(RewardEgg reward)
  {
    if (m_widget_egg_info != null)
      m_widget_egg_info.populate(reward);
  }

  #endregion Public Mutators
}
