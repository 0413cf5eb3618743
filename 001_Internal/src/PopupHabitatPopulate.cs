/*
 * Lets the player fill a habitat's empty sockets with animals that are in no habitat, highest
 * earners first. on_show_start collects candidates from the animal collection, dismisses if there
 * are none, sorts them and picks the three- or four-slot grid. on_populate_click assigns
 * candidates in sorted order, one per empty socket.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupHabitatPopulate : PopupBase
{
	protected override UISource UISourceDismiss { get { return UISource.PopupHabitatPopulateButtonDismiss; } }

	[HideInInspector][SerializeField] private WidgetAnimalInfo[] m_widgets_animal_info_03;
	[HideInInspector][SerializeField] private WidgetAnimalInfo[] m_widgets_animal_info_04;
	[SerializeField] private UIGrid m_grid_03;
	[SerializeField] private UIGrid m_grid_04;

	/// <summary>
	/// Reused across shows and cleared at the start of each on_show_start.
	/// </summary>
	private List<Animal> m_candidates = new List<Animal>(50);
	private HabitatType m_habitat_type = HabitatType.Invalid;

	public void on_populate_click()
	{
		int num_sockets_empty = HabitatManager.get_num_sockets_empty(m_habitat_type);
		for (int i = 0; i < num_sockets_empty; i++)
		{
			// When empty sockets outnumber candidates, the extra indices take whatever
			// value_or_default returns.
			Animal animal = m_candidates.value_or_default(i);

			// Do not bother checking for code count, assumption is it is already available since we are building a list from the animal list
			HabitatManager.assign_habitat(animal, m_habitat_type);
		}

		dismiss(UISource.PopupHabitatPopulateButtonPopulate);
	}

	public override void show(params object[] args)
	{
		if (args.Length > 1)
		{
			invoke_show(args.get_enum(HabitatType.Invalid), args);
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Build a sorted list of animals
		List<Animal> animals = AnimalManager.get_animal_collection();
		m_candidates.Clear();
		for (int i = 0; i < animals.Count; i++)
		{
			Animal animal = animals[i];
			if (animal == null)
			{
				continue;
			}

			// Do not include animals in a habitat
			if (animal.IsInHabitat)
			{
				continue;
			}

			m_candidates.Add(animal);
		}

		// Zero code animals? Abort!
		if (m_candidates.Count == 0)
		{
			dismiss(UISource.InvalidState);
			return;
		}

		m_candidates.Sort((Animal x, Animal y) =>
		{
			// Arguments are reversed (y against x), so the sort is descending: profits of 3 and 5
			// per second order as 5, then 3.
			return y.get_profit_per_second(y.Level).CompareTo(x.get_profit_per_second(x.Level));
		});

		int num_sockets_empty = HabitatManager.get_num_sockets_empty(m_habitat_type);
		// The four-slot grid needs both conditions. For example, 4 empty sockets with 3 candidates
		// still uses the three-slot grid.
		bool is_04 = num_sockets_empty == 4 && m_candidates.Count >= 4;

		// Display widgets
		NGUITools.SetActive(m_grid_03, !is_04);
		NGUITools.SetActive(m_grid_04, is_04);

		WidgetAnimalInfo[] widgets_animal_info = is_04 ? m_widgets_animal_info_04 : m_widgets_animal_info_03;
		for (int i = 0; i < widgets_animal_info.Length; i++)
		{
			// Widgets past the last candidate are populated with the default value, which clears
			// any earlier content.
			Animal animal = m_candidates.value_or_default(i);
			widgets_animal_info[i].populate(animal);
		}

		// Both grids are repositioned, whichever one is active.
		m_grid_03.Reposition();
		m_grid_04.Reposition();
	}

	private void invoke_show(HabitatType habitat_type, params object[] args)
	{
		m_habitat_type = habitat_type;

		base.show(args);
	}
}
