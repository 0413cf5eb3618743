/*
 * Tells the player the animal collection is over capacity and offers the collection screen, a
 * capacity purchase or donation of the overflowing animal. show_if_pending opens the popup only
 * when none of the collection, info or hatch screens is active and AnimalManager reports overflow.
 * on_show_start then picks the overflowing animal and fills the info widget. Capacity and donation
 * events dismiss the popup once nothing overflows.
 */
using UnityEngine;

public class PopupAnimalCollectionFull : PopupBase
{
	#region Animals
	public Animal	Animal { get; private set; }
	#endregion


	#region Methods
	public	static	bool	show_if_pending(UISource source)
	{
		if (ScreenManager.is_any_active<ScreenAnimalCollection, ScreenAnimalInfo, ScreenEggHatch, ScreenEggHatchHybrid>()) // dont show if already on screen
		{
			return	false;
		}


		if (AnimalManager.IsCapacityOverflowing == false) // don't show if no animals are overflowing
		{
			return	false;
		}


		PopupManager.show<PopupAnimalCollectionFull>(source);

		return	true;
	}
	#endregion


	#region Callbacks
	public	void	on_animal_collection_click()
	{
		dismiss(UISource.PopupAnimalCollectionFullButtonCollectionCapacity);

		// The popup is dismissed before the screen opens, and both calls use the same UISource.
		ScreenManager.show<ScreenAnimalCollection>(UISource.PopupAnimalCollectionFullButtonCollectionCapacity);
	}
	public	void	on_collection_capacity_click()
	{
		PopupManager.show<PopupProductAnimalCollection>(UISource.PopupAnimalCollectionFullButtonCollectionCapacity);
	}
	public	void	on_donate_click()
	{
		// Passes the animal chosen in on_show_start; this popup stays open, and the donation
		// listener closes it once the overflow ends.
		PopupManager.show<PopupAnimalDonate>(Animal, UISource.PopupAnimalCollectionFullButtonDonate);
	}
	#endregion


	#region Listeners
	protected override	void	add_listeners()
	{
		base.add_listeners();


		AnimalManager.on_animal_collection_capacity_event	+= on_animal_collection_capacity_listener;
		AnimalManager.on_animal_donation_event				+= on_animal_donation_listener;
	}

	protected override	void	remove_listeners()
	{
		base.remove_listeners();


		AnimalManager.on_animal_collection_capacity_event	-= on_animal_collection_capacity_listener;
		AnimalManager.on_animal_donation_event				-= on_animal_donation_listener;
	}
	#endregion


	#region UI
	[SerializeField]
	private	WidgetAnimalInfo	m_widget_animal_info;

	protected override	void	on_show_start()
	{
		base.on_show_start();


		Animal	= AnimalManager.get_animal_overflow();

		// With no overflowing animal, the popup closes without filling the widget.
		if (Animal == null)
		{
			dismiss(UISource.PopupAnimalCollectionFull);

			return;
		}


		m_widget_animal_info.populate(Animal);
	}
	#endregion


	#region Callbacks
	private	void	on_animal_collection_capacity_listener()
	{
		if (AnimalManager.IsCapacityOverflowing == false)
		{
			dismiss(UISource.PopupAnimalCollectionFull);
		}
	}
	private	void	on_animal_donation_listener(Animal animal, CurrencyDelta currency_delta)
	{
		if (AnimalManager.IsCapacityOverflowing == false)
		{
			dismiss(UISource.PopupAnimalCollectionFull);
		}
	}
	#endregion
}
