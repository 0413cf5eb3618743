/*
 * Flyoff showing candy details by forwarding a candy, its definition or a candy reward to a candy
 * info widget; each overload does nothing while that widget is unassigned.
 */
using UnityEngine;

public class FlyoffCandy : FlyoffBase
{
  #region Protected Serialized Inspector Fields

  [SerializeField]
  private WidgetCandyInfo m_widget_candy_info;

  #endregion Protected Serialized Fields
  #region Public Mutators

  public void populate(Candy candy)
  {
    if (m_widget_candy_info != null)
      m_widget_candy_info.populate(candy);
  }

  public void populate(CandyDefinition definition)
  {
    if (m_widget_candy_info != null)
      m_widget_candy_info.populate(definition);
  }

  public void populate(RewardCandy reward)
  {
    if (m_widget_candy_info != null)
      m_widget_candy_info.populate(reward);
  }

  #endregion Public Mutators
}
