using UnityEngine;

/// <summary>
/// Banner that points at an affordable, still locked habitat that is off screen.
/// </summary>
public class ToastHabitat : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastHabitat::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	private ProductHabitat[] m_products;
	private HabitatType m_habitat_type = HabitatType.Invalid;

	public override void on_click()
	{
		base.on_click();

		// Check for invalid type
		if (m_habitat_type == HabitatType.Invalid)
		{
			return;
		}

		// Check for map
		var screen = ScreenManager.get<ScreenMap>();

		if (screen == null)
		{
			return;
		}

		// Scroll to habitat
		screen.scroll_to_habitat(m_habitat_type);
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check if free habitat is unlocked
		if (!HabitatManager.IsMultiHabitatUnlocked)
		{
			return false;
		}

		// Cache
		m_habitat_type = HabitatType.Invalid;

		// Check for map
		var screen = ScreenManager.get<ScreenMap>();

		if (screen == null)
		{
			return false;
		}

		// Check if products are loaded
		if (m_products.is_null_empty())
		{
			// Products are loaded once and kept; a null or empty array is loaded again.
			m_products = ProductManager.get<ProductHabitat>();
		}

		// Loop through products
		for (var i = 0; i < m_products.Length; i++)
		{
			// Retrieve object
			var product = m_products[i];

			// Check for null
			if (product == null)
			{
				continue;
			}

			// Check price
			var price = product.Price;

			// Habitats priced in premium currency, or with no price, are never suggested.
			if (price == null || price.IsCurrencyPremium)
			{
				continue;
			}

			// Check for affordability
			if (!CurrencyManager.has_amount(price))
			{
				continue;
			}

			// Check if habitat has already been unlocked
			var type_habitat = product.HabitatType;

			if (HabitatManager.is_unlocked(type_habitat))
			{
				continue;
			}

			// Check if habitat is not visible
			if (type_habitat == screen.HabitatTypeVisible)
			{
				continue;
			}

			// Store
			m_habitat_type = type_habitat;
			break;
		}

		// Check if an offer is available for display
		return m_habitat_type != HabitatType.Invalid;
	}
}
