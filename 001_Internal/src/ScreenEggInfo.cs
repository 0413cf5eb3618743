/*
 * Shows what an egg may produce. On show it fills widgets with the animals already in the egg's
 * habitat, then fetches the egg's candidate animal types. Their definitions are sorted by rarity,
 * the first three are shown, and a "plus more" count covers the rest. Fewer than two show
 * arguments do nothing, and a missing egg dismisses the screen.
 */
using UnityEngine;
using System;



public class ScreenEggInfo : ScreenBase
{
  #region Inspector
  [HideInInspector]
  [SerializeField] WidgetAnimalInfo[] m_widgets_animal_info;
  [SerializeField] UIGrid m_grid;
  [SerializeField] UILabel m_label_num_animals;
  [SerializeField] WidgetAnimalInfo m_widget_animal_center;
  [SerializeField] WidgetAnimalInfo m_widget_animal_00;
  [SerializeField] WidgetAnimalInfo m_widget_animal_01;
	#endregion

  #region Protected Members
  protected override UISource UISourceDismiss { get { return UISource.ScreenEggInfoButtonDismiss; } }
  #endregion

	#region Private members
	private Egg m_egg;
  #endregion

  #region Privaten Properties
  private bool IsEggIdle
  {
    get
    {
      return !m_egg.IsIncubating && !m_egg.IsReadyToHatch;
    }
  }
  #endregion

  #region Overriden Methods
  public override void show(params object[] args)
  {
    if (args.Length > 1)
    {
      invoke_show(ZooHelper.get<Egg>(args), 
                  args);
    }
  }

  protected override void on_show_start()
  {
    base.on_show_start();
    if (m_egg == null)
    {
      dismiss(UISource.NullReference);
      return;
    }
    Animal[] animals = HabitatManager.get_animals(m_egg.HabitatType);
    for (int i = 0; i < m_widgets_animal_info.Length; i++)
    {
      var widget = m_widgets_animal_info[i];
      // Widgets past the end of the habitat's animal list get the default value.
      widget.populate(animals.value_or_default(i));
    }
    AnimalType[] animal_types = EggManager.get_candidate_animal_types(m_egg);
    AnimalDefinition[] definitions = AnimalManager.get_definitions(animal_types);
    // The sort is ascending by Rarity, so the center widget gets the lowest rarity.
    Array.Sort<AnimalDefinition>(definitions, (x, y) => { return x.Rarity.CompareTo(y.Rarity); });
    m_widget_animal_center.populate(definitions.value_or_default(0));
    m_widget_animal_00.populate(definitions.value_or_default(1));
    m_widget_animal_01.populate(definitions.value_or_default(2));
    // Shows the count beyond the three displayed, at least 1. For example, 5 candidates give 2,
    // and 3 or fewer give 1.
    UIHelper.set_loc(m_label_num_animals, "PHRASE_PLUS_MORE", Mathf.Max(1, definitions.Length - 3));
    m_grid.Reposition();
  }

  private void invoke_show(Egg egg, params object[] args)
  {
    m_egg = egg;
    base.show(args);
  }
  #endregion
}
