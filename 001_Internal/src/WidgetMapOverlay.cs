/*
 * Overlay on one animal socket of a habitat that shows the socket's animal or an empty display and
 * handles swaps. populate(socket) stores the socket index, and refresh reads the socket's unlock
 * state and syncs the animal info widget and the animal's render target. A click moves the bottom
 * HUD basket animal into this socket and sends the previous occupant to the basket. Dropping a
 * world animal from another habitat onto the collider exchanges animals between the habitats. The
 * show and dismiss tweens snap instead of animating when the scale is already near the target.
 */
using UnityEngine;

public class WidgetMapOverlay : WidgetMap
{
    public RenderQueueTarget RenderTarget
    {
        get
        {
            return (m_render_target);
        }
    }

    [HideInInspector]
    [SerializeField]
    private Transform m_transform_tweens;

    [SerializeField]
    private BoxCollider m_collider;
    [SerializeField]
    private GameObject m_display_empty;
    [SerializeField]
    private RenderQueueTarget m_render_target;
    [SerializeField]
    private WidgetAnimalInfo m_widget_animal_info;

    /// <summary>
    /// Socket index taken from populate; refresh uses it to look up the unlock state.
    /// </summary>
    private int m_index;
    /// <summary>
    /// Cached by refresh; both the click and the drop handlers do nothing while it is false.
    /// </summary>
    private bool m_is_unlocked;

    public override void on_click()
    {
        var animal = HUD.Bottom.BasketAnimal;
        if(animal == null || !m_is_unlocked)
        {
            return;
        }

        var animal_existing = Animal;
        // The occupant is removed before the basket animal is assigned, then goes to the basket
        // tagged with this habitat type.
        HabitatManager.remove_animal(animal_existing);
        HabitatManager.assign_habitat(animal, HabitatType);
        HUD.Bottom.add_to_basket(animal_existing, HabitatType);
    }

    public bool is_intersecting(WorldObjectAnimal world_object)
    {
        if(world_object == null || !IsIdle)
        {
            // False for a null object or while the overlay isn't idle.
            return false;
        }
        return UIHelper.contains_2D(m_collider, world_object);
    }

    public void populate(WidgetMapSocketAnimal socket)
    {
        // Base
        populate(socket, Direction.Invalid, null);

        // Null
        if(socket == null)
        {
            return;
        }

        // Member data
        m_index = socket.Index;
        m_widget_animal_info.populate(Animal);

        // Dismiss tweens are reset and running tweens stopped, so a reused overlay starts from its
        // reset pose.
        UIHelper.reset(m_tweens_dismiss, true);
        stop_tweens();
        refresh();
    }

    public override void refresh()
    {
        // Base
        base.refresh();

        // Display empty
        NGUITools.SetActive(m_display_empty, Animal == null);

        // Refresh member data
        m_is_unlocked = HabitatManager.is_socket_unlocked(HabitatType, m_index);
        // The info widget is repopulated only when the socket's animal has changed.
        if(m_widget_animal_info.Animal != Animal)
        {
            m_widget_animal_info.populate(Animal);
        }

        if(Animal == null)
        {
            return;
        }

        m_widget_animal_info.refresh();
        if(WorldObjectAnimal != null)
        {
            // The animal is drawn into this overlay's render target.
            WorldObjectAnimal.set_render_target(RenderTarget);
        }
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        global::Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_socket_unlocked_event += on_habitat_socket_unlocked_listener;
        HabitatManager.on_habitat_unlocked_event += on_habitat_unlocked_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event += on_world_object_animal_drag_drop_end_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        global::Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
        HabitatManager.on_habitat_socket_unlocked_event -= on_habitat_socket_unlocked_listener;
        HabitatManager.on_habitat_unlocked_event -= on_habitat_unlocked_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event -= on_world_object_animal_drag_drop_end_listener;
    }

    protected override float play_tweens_dismiss(bool is_skipped)
    {
        // Skipping, or a scale x already under 0.1 (for example 0.05), snaps the scale to zero and
        // reports zero duration instead of animating.
        if(is_skipped || m_transform_tweens != null && m_transform_tweens.localScale.x < 0.1f)
        {
            m_transform_tweens.localScale = Vector3.zero;
            return 0.0f;
        }

        return base.play_tweens_dismiss(is_skipped);
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        // Skipping, or a scale x already over 0.9 (for example 0.95), snaps the scale to one and
        // reports zero duration.
        if(is_skipped || m_transform_tweens != null && m_transform_tweens.localScale.x > 0.9f)
        {
            m_transform_tweens.localScale = Vector3.one;
            return 0.0f;
        }

        return base.play_tweens_show(is_skipped);
    }
    
    private void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        if(habitat_type == HabitatType)
        {
            refresh();
        }
    }

    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        // Only animals leaving or entering this habitat update the overlay.
        if(habitat_type_previous == HabitatType || habitat_type_new == HabitatType)
        {
            refresh();
        }
    }

    private void on_habitat_socket_unlocked_listener(HabitatType habitat_type)
    {
        if(habitat_type == HabitatType)
        {
            refresh();
        }
    }

    private void on_world_object_animal_drag_drop_end_listener(WorldObjectAnimal world_object)
    {
        if(!m_is_unlocked)
        {
            return;
        }
        // Dropping this overlay's own animal does nothing.
        if(world_object == null || world_object == WorldObjectAnimal)
        {
            return;
        }

        var animal_other = world_object.Animal;
        if(animal_other == null)
        {
            return;
        }

        var habitat_type_other = animal_other.HabitatType;
        // Animals that already belong to this habitat are ignored.
        if(habitat_type_other == HabitatType)
        {
            return;
        }

        if(!is_intersecting(world_object))
        {
            return;
        }

        var animal_basket = HUD.Bottom.BasketAnimal;
        var animal_this = this.Animal;
        // This socket's animal is removed first, which frees the socket for the dropped animal.
        HabitatManager.remove_animal(animal_this);
        world_object.stop_wait_to_center();

        // When the dropped animal was the basket animal, the displaced animal goes back to the
        // basket. When it came from another habitat instead, the displaced animal moves to that
        // habitat, unless it already has that habitat type. For example, dropping a habitat B
        // animal onto this habitat A socket sends A's animal to B.
        bool should_restore_basket_animal = animal_this != null && animal_basket != null && ReferenceEquals(animal_other, animal_basket);
        bool should_swap_animal = animal_this != null && animal_other != null && ReferenceEquals(animal_other, animal_basket) == false && animal_this.HabitatType != habitat_type_other;

        // The dropped animal is assigned here before the displaced animal is placed, so each
        // side's move sees the new occupancy.
        HabitatManager.assign_habitat(animal_other, HabitatType);

        if(should_restore_basket_animal)
        {
            HUD.Bottom.add_to_basket(animal_this, HabitatType);
        }

        if(should_swap_animal)
        {
            HabitatManager.assign_habitat(animal_this, habitat_type_other);
        }
    }
}
