/*
 * A collection grid entry that opens the animal info screen when clicked, or, in the collection
 * screen's donate mode, falls through to the base selection behaviour. Selection and selectability
 * are decided by the ScreenAnimalCollection instance, and refresh toggles the in-habitat, locked
 * and new badges.
 */
using UnityEngine;

public class WidgetAnimalCollection : WidgetAnimalSelect
{
	[SerializeField]	private GameObject m_display_in_habitat;
	[SerializeField]	private GameObject m_display_locked;
	[SerializeField]	private GameObject m_display_new;

	public override void on_click()
	{
		// The animal is marked viewed before the mode check, so this happens on both paths.
		if (Animal != null) { Animal.set_viewed(); }
		if (!ScreenAnimalCollection.IsDonateMode)
		{
			ScreenManager.show<ScreenAnimalInfo>(Animal, UISource.WidgetAnimalCollection);
			return;
		}
		base.on_click();
	}

	public override bool is_selected()
	{
		var screen = ScreenManager.get<ScreenAnimalCollection>();
		if (screen != null)
		{
			return screen.is_selected(Animal);
		}
		// Without an open collection screen nothing counts as selected, and is_selectable likewise
		// returns false with an empty message.
		return false;
	}

	public override void refresh()
	{
		base.refresh();
		if (Animal == null) { return; }
		NGUITools.SetActive(m_display_in_habitat, Animal.HabitatType != HabitatType.Invalid);
		NGUITools.SetActive(m_display_locked, !AnimalManager.is_unlocked(AnimalType));
		NGUITools.SetActive(m_display_new, Animal.IsNew);
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		
		ScreenAnimalCollection.on_screen_animal_collection_cancel_selection_event += on_screen_animal_collection_cancel_selection_listener;
		ScreenAnimalCollection.on_screen_animal_collection_toggle_donate_event += on_on_screen_animal_collection_toggle_donate_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		ScreenAnimalCollection.on_screen_animal_collection_cancel_selection_event -= on_screen_animal_collection_cancel_selection_listener;
		ScreenAnimalCollection.on_screen_animal_collection_toggle_donate_event -= on_on_screen_animal_collection_toggle_donate_listener;
	}

	protected override bool is_selectable(out string error_message)
	{
		error_message = string.Empty;
		var screen = ScreenManager.get<ScreenAnimalCollection>();
		if (screen != null)
		{
			return screen.is_selectable(Animal, out error_message);
		}
		return false;
	}

	/// <summary>
	/// Toggling donate mode or cancelling selection only hides the selected marker; neither
	/// listener changes any other state.
	/// </summary>
	private void on_on_screen_animal_collection_toggle_donate_listener(bool is_enabled)
	{
		NGUITools.SetActive(m_display_selected, false);
	}

	private void on_screen_animal_collection_cancel_selection_listener()
	{
		NGUITools.SetActive(m_display_selected, false);
	}
}
