/*
 * Shows a socket animal's info through a WidgetAnimalInfo. It hides itself when the socket has no
 * animal and repopulates the info widget only when the bound animal changed.
 */
using UnityEngine;

public class WidgetMapAnimalName : WidgetMap
{
  [SerializeField] private WidgetAnimalInfo m_widget_animal_info = null;

  public void populate(WidgetMapSocketAnimal socket)
  {
    populate(socket, Direction.Invalid);

    if (Animal == null)
    {
      NGUITools.SetActive(this, false);
      return;
    }

    m_widget_animal_info.populate(Animal);

    refresh();
  }

  public override void refresh()
  {
    base.refresh();

    if (Animal == null)
      return;

    if (m_widget_animal_info.Animal != Animal)
      m_widget_animal_info.populate(Animal);
    else
      m_widget_animal_info.refresh();
  }
}
