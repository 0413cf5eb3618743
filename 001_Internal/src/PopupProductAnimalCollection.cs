/// <summary>
/// Lists animal-collection products, with a description giving the current animal count against
/// capacity. While its listeners are attached, any capacity-change event dismisses the popup.
/// </summary>
public class PopupProductAnimalCollection : PopupProducts
{
	protected override UISource UISourceDismiss => UISource.PopupProductAnimalCollectionButtonDismiss;

	protected override void add_listeners()
	{
		base.add_listeners();
		AnimalManager.on_animal_collection_capacity_event += on_animal_collection_capacity_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		AnimalManager.on_animal_collection_capacity_event -= on_animal_collection_capacity_listener;
	}

	protected override void get_products()
	{
		m_products = ProductManager.get<ProductAnimalCollection>();
	}

	protected override void refresh_description()
	{
		base.refresh_description();
		UIHelper.set_loc(m_label_description, "DESCRIPTION_PRODUCT_ANIMAL_COLLECTION", AnimalManager.NumAnimals, AnimalManager.CollectionCapacity);
	}

	private void on_animal_collection_capacity_listener()
	{
		dismiss(UISource.PopupProductAnimalCollectionCapacityChanged);
	}
}
