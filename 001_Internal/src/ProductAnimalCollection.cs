/*
 * Sells extra animal collection capacity. A purchase charges the price, raises capacity by
 * m_amount and then runs the base purchase steps, and the offer is available only while that raise
 * stays within the maximum.
 */
using System;
using UnityEngine;

public class ProductAnimalCollection : ProductStandard
{
	public static event Action<ProductAnimalCollection, ValidationBehavior> on_product_animal_collection_purchased_event;

	[SerializeField] private int m_amount;

	public override double Amount { get { return m_amount; } }
	/// <summary>
	/// For example, capacity 40 with m_amount 10 and a maximum of 50 is available, while capacity
	/// 45 is not.
	/// </summary>
	public override bool IsAvailable { get { return m_amount + AnimalManager.CollectionCapacity <= AnimalManager.CollectionCapacityMax; } }
	public override CurrencySource CurrencySource { get { return CurrencySource.ProductAnimalCollection; } }

	public override void finalize_purchase(params object[] args)
	{
		if (!finalize_purchase_price(args))
			return;

		AnimalManager.increment_collection_capacity(m_amount);

		base.finalize_purchase(args);
	}

	public override void localize_strings()
	{
		base.localize_strings();
		// The display name and title are built from the amount so they show how much capacity is
		// added.
		m_display_name_localized = Localization.Format("DISPLAY_NAME_PRODUCT_ANIMAL_COLLECTION", m_amount);
		localize_title(m_display_name_localized);
	}

	public override void refresh()
	{
		IsAffectedByPerk = false;
		localize_strings();
	}

	protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
	{
		if (on_product_animal_collection_purchased_event != null)
			on_product_animal_collection_purchased_event(this, source);
	}
}
