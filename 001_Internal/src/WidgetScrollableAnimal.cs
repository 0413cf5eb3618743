using UnityEngine;

public class WidgetScrollableAnimal : WidgetScrollable
{
	[SerializeField] protected GameObject m_icon_selected;
	[SerializeField] protected WidgetAnimalInfo m_widget_animal_info;

	public Animal Animal { get; private set; }
	public AnimalDefinition Definition { get; private set; }

	public override ISortable Data { get { return Definition; } }

	/// <summary>
	/// Accepts either a live Animal or an AnimalDefinition; the live animal is preferred for
	/// display.
	/// </summary>
	public override void populate(object data)
	{
		Animal = data as Animal;
		Definition = data as AnimalDefinition;

		if (Animal == null && Definition == null)
		{
			Log.error("Animal and AnimalDefinition were both null");
			NGUITools.SetActive(this, false);
			return;
		}

		NGUITools.SetActive(this, true);

		if (Animal != null)
		{
			m_widget_animal_info.populate(Animal);
		}
		else
		{
			m_widget_animal_info.populate(Definition);
		}

		refresh();
	}

	public override void refresh()
	{
		// Inactive rows are not refreshed.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		if (m_icon_selected != null)
		{
			NGUITools.SetActive(m_icon_selected, false);
		}

		m_widget_animal_info.refresh();
	}
}
