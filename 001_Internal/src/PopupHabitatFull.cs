/*
 * Offers choices when an animal cannot be placed because its habitat is full: move the shown
 * animal to the HUD basket, donate it, or buy a habitat socket. Callers queue a request with
 * set_pending and later call show_if_pending, which shows the popup only when no animal
 * collection, animal info or egg hatch screen is active, then clears the queue. show copies the
 * animal and habitat type into instance fields before the base show, and on_show_start dismisses
 * on any invalid state. Listeners close the popup after a donation that ends capacity overflow, or
 * after a socket purchase, which then assigns the animal if a socket is free.
 */
using UnityEngine;

public class PopupHabitatFull : PopupProducts
{
	public static Animal Animal { get; private set; }
	public static HabitatType HabitatType { get; private set; }

	protected override UISource UISourceDismiss { get { return UISource.PopupHabitatFullButtonDismiss; } }

	[SerializeField] private GameObject m_display_product;
	[SerializeField] private WidgetAnimalInfo m_widget_animal_info;

	private Animal m_animal;
	private HabitatType m_habitat_type = global::HabitatType.Invalid;

	public static void clear_pending()
	{
		Animal = null;
		HabitatType = global::HabitatType.Invalid;
	}

	public static void set_pending(Animal animal, HabitatType habitat_type)
	{
		// Invalid input is ignored and leaves any earlier pending request in place.
		if (animal == null || habitat_type == global::HabitatType.Invalid)
		{
			return;
		}

		Animal = animal;
		HabitatType = habitat_type;
	}

	public static bool show_if_pending(UISource source)
	{
		// While one of these screens is active, the request stays queued for a later call.
		if (ScreenManager.is_any_active<ScreenAnimalCollection, ScreenAnimalInfo, ScreenEggHatch, ScreenEggHatchHybrid>())
		{
			return false;
		}

		if (Animal == null || HabitatType == global::HabitatType.Invalid)
		{
			return false;
		}

		PopupManager.show<PopupHabitatFull>(Animal, HabitatType, source);
		// The queue is cleared only once the popup has been requested, so each pending request
		// shows at most once.
		Animal = null;
		HabitatType = global::HabitatType.Invalid;
		return true;
	}

	public void on_move_click()
	{
		// Move existing animal to basket
		if (m_animal != null)
		{
			// The basket uses the animal's own habitat type, not m_habitat_type.
			HabitatType habitat_type = m_animal.HabitatType;
			HUD.Bottom.add_to_basket(m_animal, habitat_type);
		}

		dismiss(UISource.PopupHabitatFullButtonMove);
	}

	public void on_donate_click()
	{
		// show donation popup for existing animal
		PopupManager.show<PopupAnimalDonate>(m_animal, UISource.PopupHabitatFullButtonDonate);
	}

	public override void show(params object[] args)
	{
		// Fewer than three args shows nothing.
		if (args.Length > 2)
		{
			invoke_show(args.get<Animal>(), args.get_enum(global::HabitatType.Invalid), args);
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		AnimalManager.on_animal_donation_event += on_animal_donation_listener;
		ProductHabitatSocket.on_product_habitat_socket_purchased_event += on_product_habitat_socket_purchased_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		AnimalManager.on_animal_donation_event -= on_animal_donation_listener;
		ProductHabitatSocket.on_product_habitat_socket_purchased_event -= on_product_habitat_socket_purchased_listener;
	}

	protected override void get_products()
	{
		// Only the socket product for this habitat is offered, as a single-element product array.
		ProductHabitatSocket product_socket = ProductManager.get<ProductHabitatSocket>((x) => { return x.HabitatType == m_habitat_type; });
		m_products = new ProductBase[]
		{
			product_socket
		};
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (m_animal == null)
		{
			dismiss(UISource.NullReference);
			return;
		}

		// Each of these checks dismisses instead of showing a popup that cannot act: the animal is
		// gone, it is already in the basket, or no habitat was given.
		if (!AnimalManager.is_in_collection(m_animal))
		{
			dismiss(UISource.InvalidState);
			return;
		}

		// If the animal being added is already the basket animal, abort!
		if (m_animal == HUD.Bottom.BasketAnimal)
		{
			dismiss(UISource.InvalidState);
			return;
		}

		if (m_habitat_type == global::HabitatType.Invalid)
		{
			dismiss(UISource.InvalidState);
			return;
		}

		// The purchase display appears only while the habitat still has locked sockets to sell.
		NGUITools.SetActive(m_display_product, (HabitatManager.get_num_sockets_locked(m_habitat_type) > 0));
		m_widget_animal_info.populate(m_animal);
	}

	private void invoke_show(Animal animal, HabitatType habitat_type, params object[] args)
	{
		m_animal = animal;
		m_habitat_type = habitat_type;

		base.show(args);
	}

	private void on_animal_donation_listener(Animal animal, CurrencyDelta currency_delta)
	{
		// While capacity still overflows after the donation, the popup stays open.
		if (AnimalManager.IsCapacityOverflowing)
		{
			return;
		}

		dismiss(UISource.PopupHabitatFullDonation);
	}

	private void on_product_habitat_socket_purchased_listener(ProductHabitatSocket product, ValidationBehavior source)
	{
		// The popup is dismissed first, and the animal is assigned only if the new socket actually
		// has room.
		dismiss(UISource.PopupHabitatFullProductPurchased);

		// Assign only if the habitat is able to assign it
		if (HabitatManager.is_socket_animal_available(m_habitat_type))
		{
			HabitatManager.assign_habitat(m_animal, m_habitat_type);
		}
	}
}
