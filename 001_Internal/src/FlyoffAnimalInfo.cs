/*
 * Flyoff that shows animal details by passing an animal, a definition or an animal type to its
 * animal info widget; each overload does nothing while that widget is unassigned.
 */
using UnityEngine;

public class FlyoffAnimalInfo : FlyoffBase
{

  #region Protected Serialized Fields

  /// <summary>
  /// Hidden from the inspector but still serialized, so a value assigned in the prefab is kept.
  /// </summary>
  [HideInInspector]
  [SerializeField]
  private WidgetAnimalInfo m_widget_animal_info;

  #endregion Protected Serialized Fields

  #region Public Mutators

  public void populate(Animal animal)
  {
    if (m_widget_animal_info != null)
      m_widget_animal_info.populate(animal);
  }

  public void populate(AnimalDefinition definition, bool is_fancy = false)
  {
		if (m_widget_animal_info != null)
			m_widget_animal_info.populate(definition, false);
  }

  public void populate(AnimalType animal_type, bool is_fancy = false)
  {
    if (m_widget_animal_info != null)
      m_widget_animal_info.populate(animal_type, is_fancy);
  }

  #endregion Public Mutators
}
