/*
 * Holds one animal taken out of its habitat while the player decides where it goes, showing its
 * world object at the basket's center. populate removes the animal from its habitat and remembers
 * that habitat; assign or revert_animal later places or removes it, and clear empties the basket.
 * Cancel, dismiss, disable, pause and any popup all revert the animal, and dropping a different
 * animal's world object onto the basket swaps the two.
 */
using UnityEngine;
using System;

public class WidgetAnimalBasket : WidgetBase, IWidgetAnimal
{
	public Animal Animal { get; private set; }
	public AnimalDefinition Definition { get; private set; }
	public WidgetIcon2D Portrait { get; private set; }
	public string PortraitName { get; private set; }
	public WorldObjectAnimal WorldObjectAnimal { get; private set; }

	[SerializeField]	private Transform m_attach_point_world_object;
	[SerializeField]	private UIButton m_button_collection;
	[SerializeField]	private BoxCollider2D m_collider;
	[SerializeField]	private RenderQueueTarget m_render_target;

	private AnimalResourceLoader m_resource_loader;
	/// <summary>
	/// Habitat the held animal came from; revert_animal sends it back there, and Invalid means it
	/// is only removed from habitats.
	/// </summary>
	private HabitatType m_previous_habitat_type = HabitatType.Invalid;

	#region events
	public static event Action on_widget_animal_basket_clear_event;
	public static event Action<Animal> on_widget_animal_basket_populate_event;
	#endregion

	#region inherited
	public Transform AttachPointWorldObject
	{
		get { return m_attach_point_world_object; }
	}

	public Vector3 BasketCenter
	{
		get { return m_collider.bounds.center; }
	}

	public bool IsLoading
	{
		get { return m_resource_loader != null && m_resource_loader.IsLoading; }
	}

	public Rarity Rarity
	{
		get { return (Animal != null ? Animal.Rarity : Rarity.Invalid); }
	}

	public RenderQueueTarget RenderTarget
	{
		get { return m_render_target; }
	}

	public ResourceID WorldObjectID
	{
		get { return (Animal != null ? Animal.WorldObjectID : null); }
	}
	#endregion

	public void on_basket_click()
	{
		
	}

	public void on_cancel_click()
	{
		revert_animal();
		dismiss();
		HUD.Bottom.toggle_board(true);
	}

	public void on_collection_click()
	{
		if (Animal == null)
		{
			return;
		}

		assign();
		dismiss();
		HUD.Bottom.toggle_board(true);
	}

	public void assign(HabitatType habitat_type = HabitatType.Invalid)
	{
		var animal = Animal;
		if (animal == null)
		{
			return;
		}
		// Clearing before calling HabitatManager leaves Animal null, so
		// on_animal_habitat_changed_listener ignores the resulting change, while the local copy
		// keeps the animal for the calls below.
		clear();
		
		// With no habitat given, as from on_collection_click, the animal is removed from habitats
		// rather than assigned to one.
		if (habitat_type == HabitatType.Invalid)
		{
			HabitatManager.remove_animal(animal);
		}
		else
		{
			HabitatManager.assign_habitat(animal, habitat_type);
		}
	}
	
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		
		if (m_resource_loader != null)
		{
			m_resource_loader.on_stop_all_coroutines();
		}
	}

	public bool populate(Animal animal, HabitatType habitat_type)
	{
		// A basket already holding an animal refuses a new one until it has been cleared.
		if (animal == null || Animal != null)
		{
			return false;
		}

		// Stopping coroutines and resetting the loader drops any loading still running for the
		// previous animal before this one's resources are requested.
		TimeHelper.stop_all_coroutines(this);
		
		if (m_resource_loader != null)
		{
			m_resource_loader.reset();
		}

		Animal = animal;
		// The collider stays off while an animal is held and is turned back on by clear.
		m_collider.enabled = false;
		m_previous_habitat_type = habitat_type;
		m_button_collection.IsAvailable = AnimalManager.is_stashing_unlocked(Animal);
		HabitatManager.remove_animal(animal);
		load_resources();
		
		if(on_widget_animal_basket_populate_event != null)
		{
			on_widget_animal_basket_populate_event(animal);
		}

		return true;
	}

	public void refresh_world_object_animal()
	{
		NGUITools.SetActive(WorldObjectAnimal, true);
		WorldObjectAnimal.play_animation(AnimationType.Idle);
		WorldObjectAnimal.set_layer(AttachPointWorldObject, RenderTarget);
	}

	public void revert_animal()
	{
		// Does nothing once the basket is empty, so cancel followed by dismiss, disable or pause
		// reverts the animal only once.
		assign(m_previous_habitat_type);
	}
	
	public void set_world_object_animal(WorldObjectAnimal world_object)
	{
		if (world_object == null)
		{
			remove_world_object_animal();
			return;
		}
		
		WorldObjectAnimal = world_object;
		WorldObjectAnimal.assign(Animal);
		WorldObjectAnimal.Position = BasketCenter;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		
		Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		WorldObjectAnimal.on_world_object_animal_drag_drop_end_event += on_world_object_animal_drag_drop_end_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		
		Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		WorldObjectAnimal.on_world_object_animal_drag_drop_end_event -= on_world_object_animal_drag_drop_end_listener;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		revert_animal();
	}

	private void center_world_object(WorldObjectAnimal world_object_animal)
	{
		if (world_object_animal == null)
		{
			return;
		}
		world_object_animal.Position = BasketCenter;
	}

	private void clear()
	{
		if (Animal == PopupHabitatFull.Animal)
		{
			PopupHabitatFull.clear_pending();
		}

		Animal = null;
		m_collider.enabled = true;
		m_previous_habitat_type = HabitatType.Invalid;
		remove_world_object_animal();
		
		if(on_widget_animal_basket_clear_event != null)
		{
			on_widget_animal_basket_clear_event();
		}
	}

	private bool is_intersecting(WorldObjectAnimal world_object)
	{
		if (world_object == null)
		{
			return false;
		}
		return UIHelper.contains_2D(m_collider, world_object);
	}

	private void load_resources()
	{
		// Loading is skipped while inactive; OnEnable calls this again, so an animal placed in a
		// hidden basket loads when it appears.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		if (m_resource_loader == null)
		{
			m_resource_loader = new AnimalResourceLoader();
			m_resource_loader.set_owner(this);
		}
		m_resource_loader.load();
	}

	private void on_wait_to_center_world_object()
	{
		if (WorldObjectAnimal == null)
		{
			return;
		}
		WorldObjectAnimal.stop_wait_to_center();
		center_world_object(WorldObjectAnimal);
		
		SoundManager.play_sound(SoundType.UIAnimalBasket);
	}
	
	public void remove_world_object_animal()
	{
		if (WorldObjectAnimal != null)
		{
			WorldObjectAnimal.return_to_pool(true);
		}
		
		WorldObjectAnimal = null;
	}

	protected override void on_main_pause_listener()
	{
		base.on_main_pause_listener();
		revert_animal();
	}

	private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
	{
		if (animal == null || Animal == null || animal != Animal)
		{
			return;
		}

		// If other code places the held animal in a habitat, the basket empties here, so it never
		// shows an animal that is already housed.
		if (animal.IsInHabitat)
		{
			clear();
		}
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		revert_animal();
		dismiss();
		HUD.Bottom.toggle_board(true);
	}

	private void on_world_object_animal_drag_drop_end_listener(WorldObjectAnimal world_object)
	{
		if (world_object == null || world_object.Animal == null)
		{
			return;
		}

		// The basket's own world object is moved back to BasketCenter after its wait, with the
		// basket sound.
		if (world_object == WorldObjectAnimal)
		{
			world_object.wait_to_center(on_wait_to_center_world_object);
		}
		else
		{
			// A different animal counts only when its world object lies inside the basket
			// collider.
			if (!is_intersecting(world_object))
			{
				return;
			}

			world_object.stop_wait_to_center();
			Animal current = Animal;
			Animal incoming = world_object.Animal;
			HabitatType incoming_habitat_type = incoming.HabitatType;

			// Swap: the held animal takes the incoming animal's habitat, and populate accepts the
			// incoming animal only if Animal has become null in between, as
			// on_animal_habitat_changed_listener does when current lands in a habitat; the
			// incoming habitat becomes the one revert_animal returns to.
			HabitatManager.assign_habitat(current, incoming_habitat_type);
			populate(incoming, incoming_habitat_type);
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		revert_animal();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		load_resources();
	}
}
