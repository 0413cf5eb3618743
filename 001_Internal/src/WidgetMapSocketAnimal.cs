/*
 * Runs one animal slot on the map: it holds a habitat animal, the pooled world object that draws
 * it, and the pooled widgets attached to it (candy bubble, feed panel, level badge, name label and
 * move overlay). All sockets share a single radial menu held in a static field. populate(habitat,
 * index, path) sets up the slot and the path. assign_animal then stores the animal and starts the
 * resource loader, and set_world_object_animal attaches a world object and brings up its widgets.
 * Static events for map modes, the basket, the radial, animal changes and world object input drive
 * the toggle methods, which apply the mode rules themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WidgetMapSocketAnimal : WidgetMapSocket, IWidgetAnimal
{
    private const float       PROFIT_FLYOFF_COOLDOWN = 0.8f;
    private const float       LOCKED_DISPLAY_TIME    = 1.5f;
    /// <summary>
    /// Path handed to the world object in refresh_world_object_animal. populate(Animal) does
    /// nothing while this is null, so populate(habitat, index, path) must run first.
    /// </summary>
    private BezierPath        m_bezier_path             = null;
    /// <summary>
    /// Cached result of HabitatManager.is_socket_unlocked, read in populate and refresh. While
    /// false, create_widget_overlay refuses to build the overlay.
    /// </summary>
    private bool              m_is_unlocked             = false;
    /// <summary>
    /// Created on the first load_resources call and reused after that, with this socket set as its
    /// owner. IsLoading reports false until it exists.
    /// </summary>
    private AnimalResourceLoader m_resource_loader      = null;
    /// <summary>
    /// One options object reused by every flyoff from this socket. show_flyoff_text resets it
    /// before filling it in.
    /// </summary>
    private Choreography.Options m_flyoff_text_options  = new Choreography.Options();
    /// <summary>
    /// Handle passed by ref to TimeHelper.wait_to_call. It is cleared in on_wait_to_dismiss_overlay
    /// and in on_stop_all_coroutines.
    /// </summary>
    private Coroutine         m_wait_to_dismiss_overlay = null;
    /// <summary>
    /// Handle for the delayed ambient start that show_animal schedules. It is cleared the same way
    /// as the overlay handle.
    /// </summary>
    private Coroutine         m_wait_to_start_ambient_behavior = null;
    /// <summary>
    /// Each widget field below stays null until its create_ method runs. It returns to null when
    /// its remove_ method sends the widget back to the pool.
    /// </summary>
    private WidgetMapAnimalBubble m_widget_map_animal_bubble   = null;
    private WidgetMapAnimalFeed   m_widget_map_animal_feed     = null;
    private WidgetMapAnimalLevel  m_widget_map_animal_level    = null;
    private WidgetMapAnimalName   m_widget_map_animal_name     = null;
    private WidgetMapOverlay      m_widget_map_overlay         = null;
    
    ///////////////////////////
    //INSTANCE PUBLIC METHODS//
    ///////////////////////////
    #region IWidgetAnimalable
    public Animal Animal { get; private set; }
    
    /// <summary>
    /// Set by populate. It is the key for unlock checks, WorldObjectManager registration and the
    /// habitat event filters.
    /// </summary>
    public HabitatType HabitatType { get; private set; }
    
    public WorldObjectAnimal WorldObjectAnimal { get; private set; }
    
    /// <summary>
    /// Slot position inside the habitat. It is passed to HabitatManager for unlock and animal
    /// lookups.
    /// </summary>
    public int Index { get; private set; }
    
    public Candy Candy
    {
        get
        {
            // Reads through is_active, so a bubble that is dismissing or was never created gives
            // null instead of its last candy.
            return this.is_active<WidgetMapAnimalBubble>() ? m_widget_map_animal_bubble.Candy : null;
        }
    }
    
    public bool IsLoading
    {
        get
        {
            // False both while no loader exists and while the loader is idle.
            return m_resource_loader != null && m_resource_loader.IsLoading;
        }
    }
    
    public WidgetIcon2D Portrait
    {
        get
        {
            // Always null for this socket type.
            return null;
        }
    }
    
    public string PortraitName
    {
        get
        {
            // Gives an empty string for an empty socket.
            return this.Animal != null ? this.Animal.PortraitName : string.Empty;
        }
    }
    
    public Rarity Rarity
    {
        get
        {
            // Gives Rarity.Invalid for an empty socket.
            return this.Animal != null ? this.Animal.Rarity : Rarity.Invalid;
        }
    }
    
    public WidgetMapAnimalFeed WidgetMapAnimalFeed
    {
        get
        {
            return m_widget_map_animal_feed;
        }
    }
    
    public WidgetMapAnimalLevel WidgetMapAnimalLevel
    {
        get
        {
            return m_widget_map_animal_level;
        }
    }
    
    public ResourceID WorldObjectID
    {
        get
        {
            // Gives null for an empty socket.
            return this.Animal != null ? this.Animal.WorldObjectID : null;
        }
    }
    #endregion
    
    /////////////////////////
    //STATIC PRIVATE FIELD//
    /////////////////////////
    private static WidgetMapAnimalRadial s_widget_animal_radial = null;

    /// <summary>
    /// The radial is shared by every socket, so this closes it no matter which socket opened it.
    /// Before the first radial is created it does nothing.
    /// </summary>
    public static void dismiss_widget_animal_radial()
    {
        if (s_widget_animal_radial != null)
        {
            s_widget_animal_radial.dismiss(false);
        }
    }
    
    ///////////////
    //OVERR PUBLIC METHODS//
    ///////////////
    public override void on_click()
    {
        // Read once before branching. Case 1: an empty socket opens the basket for this habitat.
        // Case 2: an occupied socket with an empty basket opens the radial. Case 3: an occupied
        // socket with a basket animal swaps the two. The socket's animal leaves its habitat, the
        // basket animal is assigned here, and the displaced animal goes into the basket tagged
        // with this habitat.
        Animal animal_basket = HUD.Bottom.BasketAnimal;

        //if there is no animal in the socket..
        if(this.Animal == null)
        {
            //show the animal basket.
            HUD.Bottom.assign_basket_animal(this.HabitatType);
        }
        //OTHERWISE, if there is no animal in the basket..
        else if(animal_basket == null)
        {
            //show the widget animal radial.
            this.show_widget_animal_radial();
        }
        //OTHERWISE, if there is some animal in the basket..
        else
        {
            //store this animal, that'll be replaced in the basket.
            Animal animal_replace = this.Animal;

            //remove this animal from its habitat.
            HabitatManager.remove_animal(animal_replace);
            //replace this animal with the animal in the basket.
            HabitatManager.assign_habitat(animal_basket, this.HabitatType);
            //add this animal into the basket.
            HUD.Bottom.add_to_basket(animal_replace, this.HabitatType);
        }
    }
    
    public void dismiss_animal()
    {
        // Hides the animal by deactivating its attach point instead of pooling the world object.
        // show_animal can then bring back the same object by reactivating it.
        NGUITools.SetActive(this.AttachPointWorldObject, false);

        this.WorldObjectAnimal.stop_pathing();

        this.remove_widget_animal_bubble();
    }
    
    public void dismiss_widgets()
    {
        // Dismisses each widget but keeps the reference, so a later toggle can show the same
        // instance again. The shared radial is closed too, even when another socket opened it.
        if(m_widget_map_animal_bubble != null)
        {
            m_widget_map_animal_bubble.dismiss(false);
        }
        
        if(m_widget_map_animal_feed != null)
        {
            m_widget_map_animal_feed.dismiss(false);
        }
        
        if(m_widget_map_animal_level != null)
        {
            m_widget_map_animal_level.dismiss(false);
        }
        
        if(m_widget_map_animal_name != null)
        {
            m_widget_map_animal_name.dismiss(false);
        }
        
        if (s_widget_animal_radial != null)
        {
            s_widget_animal_radial.dismiss(false);
        }
        
        if(m_widget_map_overlay != null)
        {
            m_widget_map_overlay.dismiss(false);
        }
    }
    
    public List<RenderQueueTarget> get_render_targets()
    {
        // Capacity three covers the feed, the overlay and this socket's own target. Order is feed,
        // then overlay, then this socket, and entries for widgets that don't exist are skipped. A
        // new list is built on every call.
        List<RenderQueueTarget> render_targets = new List<RenderQueueTarget>(3);

        if(m_widget_map_animal_feed != null)
        {
            render_targets.Add(m_widget_map_animal_feed.RenderTarget);
        }

        if(m_widget_map_overlay != null)
        {
            render_targets.Add(m_widget_map_overlay.RenderTarget);
        }

        render_targets.Add(this.RenderTarget);

        return render_targets;
    }

    /// <summary>
    /// Counts a widget as active only while it is idle or still showing. A missing widget or one
    /// that is being dismissed gives false. Any type not listed gives false.
    /// </summary>
    public bool is_active<T>() where T : WidgetMap
    {
        Type type = typeof(T);

        if(type == typeof(WidgetMapAnimalBubble))
        {
            return m_widget_map_animal_bubble != null && (m_widget_map_animal_bubble.IsIdle || m_widget_map_animal_bubble.IsShowInProgress);
        }
        else if(type == typeof(WidgetMapAnimalFeed))
        {
            return m_widget_map_animal_feed != null && (m_widget_map_animal_feed.IsIdle || m_widget_map_animal_feed.IsShowInProgress);
        }
        else if(type == typeof(WidgetMapAnimalLevel))
        {
            return m_widget_map_animal_level != null && (m_widget_map_animal_level.IsIdle || m_widget_map_animal_level.IsShowInProgress);
        }
        else if(type == typeof(WidgetMapAnimalName))
        {
            return m_widget_map_animal_name != null && (m_widget_map_animal_name.IsIdle || m_widget_map_animal_name.IsShowInProgress);
        }
        else if(type == typeof(WidgetMapAnimalRadial))
        {
            // Because the radial is shared, it also has to belong to this socket's animal. A
            // radial open on another socket gives false here.
            return s_widget_animal_radial != null && s_widget_animal_radial.Animal == this.Animal && (s_widget_animal_radial.IsIdle || s_widget_animal_radial.IsShowInProgress);
        }
        else if(type == typeof(WidgetMapOverlay))
        {
            return m_widget_map_overlay != null && (m_widget_map_overlay.IsIdle || m_widget_map_overlay.IsShowInProgress);
        }
        else
        {
            return false;
        }
    }
    
    public bool is_intersecting(WorldObjectAnimal world_object)
    {
        // A null world object never intersects.
        if(world_object == null)
        {
            return false;
        }

        // Tests the world object's Center against the socket's own point test in the base class.
        return base.is_intersecting(world_object.Center);
    }
    
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        // The base has just stopped every coroutine, so both handles are cleared to keep them from
        // pointing at stopped coroutines.
        m_wait_to_dismiss_overlay        = null;
        m_wait_to_start_ambient_behavior = null;
    }
    
    public void path_to_center(Action<WorldObjectAnimal> callback = null)
    {
        if(this.WorldObjectAnimal == null)
        {
            // Without a world object there is nothing to move, and the callback is never invoked.
            return;
        }

        // The callbacks array runs center_world_object(WorldObjectAnimal) first, which snaps or
        // reparents the object but does not start ambient behavior, then the caller's callback.
        // That callback may be null inside the array.
        this.WorldObjectAnimal.path_to_x(this.transform.position.x, new Action<WorldObjectAnimal>[]{this.center_world_object, callback});
    }

    public void path_to_center(float start, Action<WorldObjectAnimal> callback = null)
    {
        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        // Teleports to the start x before walking. Example: start -5 with the socket at x 2 places
        // the animal at -5, then it paths to 2.
        this.WorldObjectAnimal.transform.set_x(start);
        this.path_to_center(callback);
    }
    
    public void populate(HabitatType habitat_type, int index, BezierPath path)
    {
        // Clears every widget and the world object left from earlier use. Animal itself is not
        // cleared here.
        this.remove_all();

        this.HabitatType = habitat_type;
        this.Index       = index;
        m_bezier_path    = path;
        // Read before the animal is assigned, so the move-mode overlay below already sees the
        // current lock state.
        m_is_unlocked    = HabitatManager.is_socket_unlocked(this.HabitatType, this.Index);
        
        // A null from get_animal goes through assign_animal to remove_animal and empties the
        // socket.
        this.assign_animal(HabitatManager.get_animal(this.HabitatType, index));

        //if the map screen is in move mode..
        if(ScreenMap.IsMoveMode)
        {
            //toggle the overlay for this socket.
            this.toggle_widget_overlay(m_is_unlocked);
        }
    }
    
    //GLOBAL ANIMAL
    public void populate(Animal animal)
    {
        // HabitatType and Index are not touched by this overload; they keep the values set by the
        // earlier populate.
        if(m_bezier_path == null)
        {
            //we are unable to populate this socket animal until a path is provided.
            return;
        }

        // The create_ methods need a world object. If resources are still loading, the feed and
        // name toggles below create nothing.
        this.assign_animal(animal);

        //if the map screen is in feed mode..
        if(ScreenMap.IsFeedMode)
        {
            //toggle the widget animal feed.
            this.toggle_widget_animal_feed(true);

            //toggle the wigdet animal name displayed in feed mode.
            this.toggle_widget_animal_name(true);
        }
        //OTHERWISE, if the map screen is in move mode..
        else if(ScreenMap.IsMoveMode)
        {
            //toggle the overlay.
            this.toggle_widget_overlay(m_is_unlocked);
        }

        //refresh this socket.
        this.refresh();
    }
    
    public void remove_animal()
    {
        // An empty socket has nothing to remove, and the overlay is left untouched.
        if(this.Animal == null)
        {
            return;
        }
        
        //remove the animal.
        this.Animal = null;

        //remove all animal widgets.
        this.remove_animal_widgets();

        //refresh the overlay widget if it exists.
        if(m_widget_map_overlay != null)
        {
            // The overlay outlives the animal, so in move mode an emptied slot still shows its
            // overlay, refreshed for the new empty state.
            m_widget_map_overlay.refresh();
        }
    }
    
    public override void refresh()
    {
        // Base first, then each existing widget. Widgets that were never created are skipped.
        base.refresh();

        //refresh all widgets.
        if (m_widget_map_animal_bubble != null) m_widget_map_animal_bubble.refresh();
        // The four widget refreshes below follow the same null-guarded pattern as the bubble line.
        if (m_widget_map_animal_feed   != null) m_widget_map_animal_feed.refresh  ();
        if (m_widget_map_animal_level  != null) m_widget_map_animal_level.refresh ();
        if (m_widget_map_animal_name   != null) m_widget_map_animal_name.refresh  ();
        if (m_widget_map_overlay       != null) m_widget_map_overlay.refresh      ();

        //refresh unlocked state.
        m_is_unlocked = HabitatManager.is_socket_unlocked(this.HabitatType, this.Index);
    }
    
    /// <summary>
    /// Called from OnEnable to bring back an animal whose world object survived being disabled.
    /// </summary>
    public void refresh_world_object_animal()
    {
        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        // Reactivates the object, restores its layer and render targets, and resets its path from
        // the socket's x.
        NGUITools.SetActive(this.WorldObjectAnimal, true);

        this.WorldObjectAnimal.set_layer(this.AttachPointWorldObject, this.get_render_targets());
        this.WorldObjectAnimal.set_path(m_bezier_path, this.transform.position.x);
        this.WorldObjectAnimal.enable_dragging();

        //if the map screen is in egg/feed/move mode..
        if (ScreenMap.IsEggMode || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
        {
            //stop pathing.
            this.stop_pathing();
        }
        //OTHERWISE, start ambient behavior.
        else
        {
            // Egg, feed and move modes leave the animal still. Otherwise it goes back to ambient
            // behavior.
            this.start_ambient_behavior();
        }
    }
    
    public void remove_widget_animal_bubble()
    {
        // Pooling the bubble and clearing the field means the next toggle with candy builds a new
        // one.
        if(m_widget_map_animal_bubble == null)
        {
            return;
        }

        m_widget_map_animal_bubble.return_to_pool(true);
        m_widget_map_animal_bubble = null;
    }
    
    public void remove_world_object_animal()
    {
        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        // The bubble and the level badge need a world object to exist, so they go before it. Feed
        // and name are handled by remove_animal_widgets before it calls here.
        this.remove_widget_animal_bubble();
        this.remove_widget_animal_level();

        // Unregistered under this habitat before pooling, which mirrors the register call in
        // set_world_object_animal.
        WorldObjectManager.remove(this.WorldObjectAnimal, this.HabitatType);

        this.WorldObjectAnimal.return_to_pool(true);
        this.WorldObjectAnimal = null;
    }
    
    public void set_world_object_animal(WorldObjectAnimal world_object)
    {
        if(world_object == null)
        {
            // Null detaches and pools the current world object.
            this.remove_world_object_animal();
            return;
        }
        else if(world_object == this.WorldObjectAnimal)
        {
            // Passing the object already attached does nothing, so the widgets are not rebuilt.
            return;
        }
        else if(world_object != null && world_object.HabitatType != this.HabitatType && WorldObjectManager.is_registered(world_object))
        {
            // A registered object arriving from another habitat is unregistered there first. It is
            // then registered again under this habitat below.
            WorldObjectManager.remove(world_object);
        }

        this.WorldObjectAnimal = world_object;
        this.WorldObjectAnimal.assign(this.Animal);
        // Parenting uses the current render target list. The feed and overlay entries are present
        // only if those widgets already exist.
        this.WorldObjectAnimal.set_parent(this.AttachPointWorldObject, this.get_render_targets());

        WorldObjectManager.register(this.WorldObjectAnimal, this.HabitatType);

        this.remove_widget_animal_bubble();
        this.remove_widget_animal_level();

        // The bubble is removed here and not recreated; it only returns through
        // toggle_widget_animal_bubble. The level badge is rebuilt and shown at once.
        this.toggle_widget_animal_level(true);

        //if the map screen is in feed mode..
        if (ScreenMap.IsFeedMode)
        {
            // In feed mode the feed opens right away and ambient behavior is not started.
            this.toggle_widget_animal_feed(true);
        }
        //OTHERWISE, start ambient behavior.
        else
        {
            this.start_ambient_behavior();
        }
    }

    public void show_animal(AnimationType animation_type = AnimationType.Idle)
    {
        // The attach point is reactivated even when no world object exists.
        NGUITools.SetActive(this.AttachPointWorldObject, true);

        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        // play_animation returns a delay. Ambient behavior waits that long, so a returned 1.2
        // starts it 1.2 seconds later instead of cutting the animation short.
        float start_delay = this.WorldObjectAnimal.play_animation(animation_type);
        
        this.wait_to_start_ambient_behavior(start_delay);
    }
    
    public void toggle_widget_animal_bubble(Candy candy)
    {
        //if there is no world object animal, the map screen is 
        //in egg/move mode, or there is a basket animal..
        if(this.WorldObjectAnimal == null || ScreenMap.IsEggMode || ScreenMap.IsMoveMode || HUD.Bottom.BasketAnimal != null)
        {
            //forget the candy.
            candy = null;
        }

        //if there is some candy..
        if(candy != null)
        {
            // Creation happens only with candy, so a hide request never builds a bubble just to
            // dismiss it.
            this.create_widget_animal_bubble();
        }

        //if there is no widget animal bubble..
        if(m_widget_map_animal_bubble == null)
        {
            return;
        }
        //OTHERWISE, if the widget animal bubble is idle, 
        //and the candy is the same..
        else if(m_widget_map_animal_bubble.IsIdle && m_widget_map_animal_bubble.Candy == candy)
        {
            // Skips showing again when the bubble already sits idle on this candy. A null candy
            // with an idle, empty bubble also stops here.
            return;
        }

        //if there is some candy..
        if(candy != null)
        {
            m_widget_map_animal_bubble.populate(candy);
            m_widget_map_animal_bubble.show(false);
        }
        //OTHERWISE, dismiss the widget animal bubble.
        else
        {
            m_widget_map_animal_bubble.dismiss(false);
        }
    }
    
    public void toggle_widget_animal_feed(bool is_visible)
    {
        //if the map screen is in egg/move mode.
        if(ScreenMap.IsEggMode || ScreenMap.IsMoveMode || HUD.Bottom.BasketAnimal != null)
        {
            //do not display the animal feed.
            is_visible = false;
        }

        if(is_visible)
        {
            this.create_widget_animal_feed();
        }
        
        if(m_widget_map_animal_feed == null)
        {
            return;
        }
        
        if(is_visible)
        {
            m_widget_map_animal_feed.show(false);
            // Every show also opens the feed preview.
            m_widget_map_animal_feed.show_feed_preview();
        }
        else if (ZooHelper.is_active(m_widget_map_animal_feed, false))
        {
            m_widget_map_animal_feed.dismiss(false);

            this.start_ambient_behavior();
        }
    }
    
    /// <summary>
    /// Unlike the bubble, feed and overlay, the level badge has no mode checks.
    /// </summary>
    public void toggle_widget_animal_level(bool is_visible)
    {
        if(is_visible)
        {
            this.create_widget_animal_level();
        }
        
        if(m_widget_map_animal_level == null)
        {
            return;
        }
        
        if(is_visible)
        {
            m_widget_map_animal_level.show(false);
        }
        else
        {
            m_widget_map_animal_level.dismiss(false);
        }
    }
    
    public void toggle_widget_animal_name(bool is_visible)
    {
        if(is_visible)
        {
            this.create_widget_animal_name();
        }
        
        if(m_widget_map_animal_name == null)
        {
            return;
        }
        
        if(is_visible)
        {
            m_widget_map_animal_name.show(false);
        }
        else
        {
            m_widget_map_animal_name.dismiss(false);
        }
    }
    
    /// <summary>
    /// The x position is applied after toggling, for both show and hide, whenever the label exists.
    /// </summary>
    public void toggle_widget_animal_name(bool is_visible, float x)
    {
        this.toggle_widget_animal_name(is_visible);
        
        if(m_widget_map_animal_name == null)
        {
            return;
        }
        
        m_widget_map_animal_name.transform.set_x(x);
    }

    public void toggle_widget_overlay(bool is_visible)
    {
        // Move mode or an animal in the basket forces the overlay on.
        if(ScreenMap.IsMoveMode || HUD.Bottom.BasketAnimal != null)
        {
            is_visible = true;
        }

        // Checked second, so egg and feed mode win. Example: feed mode with a basket animal leaves
        // the overlay hidden.
        if(ScreenMap.IsEggMode || ScreenMap.IsFeedMode)
        {
            is_visible = false;
        }

        if(is_visible)
        {
            // Creation still needs m_is_unlocked, so a locked socket never gets an overlay and
            // simply returns below.
            this.create_widget_overlay();
        }
        
        if(m_widget_map_overlay == null)
        {
            return;
        }
        
        if(is_visible)
        {
            m_widget_map_overlay.show(false);
        }
        else
        {
            m_widget_map_overlay.dismiss(false);
        }
    }
    
    ////////////////////////////
    //INSTANCE PROTECTED METHODS
    ////////////////////////////
    protected override void add_listeners()
    {
        // Every socket subscribes to these static events, and each handler filters by habitat,
        // animal or world object. remove_listeners must mirror this list one for one. Otherwise a
        // static event keeps a reference to a socket that has gone.
        base.add_listeners();

        Animal.on_animal_habitat_changed_event     += this.on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event       += this.on_animal_level_changed_listener;
        HabitatManager.on_habitat_unlocked_event   += this.on_habitat_unlocked_listener;
        HabitatManager.on_habitat_socket_unlocked_event += this.on_habitat_socket_unlocked_listener;
        ScreenBase.on_screen_dismiss_event         += this.on_screen_dismiss_listener;
        ScreenMap.on_screen_map_egg_mode_event     += this.on_screen_map_egg_mode_listener;
        ScreenMap.on_screen_map_feed_mode_event    += this.on_screen_map_feed_mode_listener;
        ScreenMap.on_screen_map_move_mode_event    += this.on_screen_map_move_mode_listener;
        WidgetAnimalBasket.on_widget_animal_basket_populate_event += this.on_widget_animal_basket_populate_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event += this.on_widget_map_animal_radial_dismiss_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event    += this.on_widget_map_animal_radial_show_listener;
        WorldObjectAnimal.on_world_object_animal_click_event            += this.on_world_object_animal_click_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event    += this.on_world_object_animal_drag_drop_end_listener;
        WorldObjectAnimal.on_world_object_animal_pathing_complete_event += this.on_world_object_animal_pathing_complete_listener;
    }
    
    protected override void remove_listeners()
    {
        base.remove_listeners();

        Animal.on_animal_habitat_changed_event     -= this.on_animal_habitat_changed_listener;
        Animal.on_animal_level_changed_event       -= this.on_animal_level_changed_listener;
        HabitatManager.on_habitat_unlocked_event   -= this.on_habitat_unlocked_listener;
        HabitatManager.on_habitat_socket_unlocked_event -= this.on_habitat_socket_unlocked_listener;
        ScreenBase.on_screen_dismiss_event         -= this.on_screen_dismiss_listener;
        ScreenMap.on_screen_map_egg_mode_event     -= this.on_screen_map_egg_mode_listener;
        ScreenMap.on_screen_map_feed_mode_event    -= this.on_screen_map_feed_mode_listener;
        ScreenMap.on_screen_map_move_mode_event    -= this.on_screen_map_move_mode_listener;
        WidgetAnimalBasket.on_widget_animal_basket_populate_event -= this.on_widget_animal_basket_populate_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event -= this.on_widget_map_animal_radial_dismiss_listener;
        WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event    -= this.on_widget_map_animal_radial_show_listener;
        WorldObjectAnimal.on_world_object_animal_click_event            -= this.on_world_object_animal_click_listener;
        WorldObjectAnimal.on_world_object_animal_drag_drop_end_event    -= this.on_world_object_animal_drag_drop_end_listener;
        WorldObjectAnimal.on_world_object_animal_pathing_complete_event -= this.on_world_object_animal_pathing_complete_listener;
    }
    
    /////////////////////////
    //INSTANCE PRIVATE METHODS
    /////////////////////////
    private void assign_animal(Animal animal)
    {
        // A null animal empties the socket.
        if(animal == null)
        {
            this.remove_animal();
            return;
        }
        else if(this.Animal != null)
        {
            // An occupied socket ignores any new animal, so callers must empty the socket with
            // remove_animal before assigning another.
            return;
        }
        else if(animal == this.Animal)
        {
            return;
        }

        //assign the animal.
        this.Animal = animal;

        //remove the old animal widgets.
        this.remove_animal_widgets();

        //load the new resources..
        this.load_resources();
    }
    
    /// <summary>
    /// The default starts ambient behavior after centering. This is the path taken from
    /// on_wait_to_center_world_object.
    /// </summary>
    private void center_world_object(bool is_ambient_behavior = true)
    {
        if(this.WorldObjectAnimal == null)
        {
            return;
        }
        
        this.center_world_object(this.WorldObjectAnimal);
        
        if(is_ambient_behavior)
        {
            this.start_ambient_behavior();
        }
    }
    
    private void center_world_object(WorldObjectAnimal world_object)
    {
        if(this.WorldObjectAnimal == null)
        {
            return;
        }
        
        //ensure the world object is on the proper layer.
        if(this.WorldObjectAnimal.transform.parent != this.AttachPointWorldObject || this.WorldObjectAnimal.get_layer() != this.AttachPointWorldObject.get_layer())
        {
            this.WorldObjectAnimal.set_parent(this.AttachPointWorldObject, this.get_render_targets());
        }
        else
        {
            this.WorldObjectAnimal.transform.set_x(this.transform.position.x);
        }
    }
    
    private void create_widget_animal_bubble()
    {
        // Skipped if a bubble already exists or no world object exists to anchor it.
        if(m_widget_map_animal_bubble != null || this.WorldObjectAnimal == null)
        {
            return;
        }
        
        m_widget_map_animal_bubble = ResourceManager.create<WidgetMapAnimalBubble>(UIPrefabReferences.get_resource_id<WidgetMapAnimalBubble>(), this.AttachPoint2D);
        m_widget_map_animal_bubble.populate(this, Direction.Top, null);

        //ensure the widget animal bubble is inactive.
        NGUITools.SetActive(m_widget_map_animal_bubble, false);
    }
    
    private void create_widget_animal_feed()
    {
        if(m_widget_map_animal_feed != null || this.WorldObjectAnimal == null)
        {
            return;
        }
        
        // Unlike the other widgets, the feed hangs under AttachPointWidget and gets the socket's
        // scroll view.
        m_widget_map_animal_feed = ResourceManager.create<WidgetMapAnimalFeed>(UIPrefabReferences.get_resource_id<WidgetMapAnimalFeed>(), this.AttachPointWidget);
        m_widget_map_animal_feed.assign_scroll_view(this.ScrollView);
        m_widget_map_animal_feed.populate(this);

        //ensure the widget animal feed is inactive.
        NGUITools.SetActive(m_widget_map_animal_feed, false);

        //assign the widget animal feed render target.
        this.set_render_targets();
    }
    
    private void create_widget_animal_level()
    {
        if(m_widget_map_animal_level != null || this.WorldObjectAnimal == null)
        {
            return;
        }

        // Anchored below the animal on the 2D attach point. It starts inactive until
        // toggle_widget_animal_level shows it.
        m_widget_map_animal_level = ResourceManager.create<WidgetMapAnimalLevel>(UIPrefabReferences.get_resource_id<WidgetMapAnimalLevel>(), this.AttachPoint2D);
        m_widget_map_animal_level.populate(this, Direction.Bottom);

        //ensure the widget animal level is inactive.
        NGUITools.SetActive(m_widget_map_animal_level, false);
    }
    
    private void create_widget_animal_name()
    {
        if(m_widget_map_animal_name != null || this.WorldObjectAnimal == null)
        {
            return;
        }
        
        // Anchored below the animal and created inactive. It is shown and positioned by the
        // toggle_widget_animal_name overloads.
        m_widget_map_animal_name = ResourceManager.create<WidgetMapAnimalName>(UIPrefabReferences.get_resource_id<WidgetMapAnimalName>(), this.AttachPoint2D);
        m_widget_map_animal_name.populate(this, Direction.Bottom, null);

        //ensure the widget animal name is inactive.
        NGUITools.SetActive(m_widget_map_animal_name, false);
    }
    
    private void create_widget_animal_radial()
    {
        if (s_widget_animal_radial == null || m_is_unlocked == false)
        {
            // The radial instance lives in a static field shared by every socket.
            s_widget_animal_radial = ResourceManager.create<WidgetMapAnimalRadial>(UIPrefabReferences.get_resource_id<WidgetMapAnimalRadial>(), this.AttachPoint2D);
        }

        // Populated again on each call, so the shared radial follows whichever socket opened it
        // last.
        s_widget_animal_radial.populate(this, Direction.Center, null);
    }
    
    private void create_widget_overlay()
    {
        // Skipped if an overlay already exists or the socket is locked.
        if(m_widget_map_overlay != null || m_is_unlocked == false)
        {
            return;
        }
        
        m_widget_map_overlay = ResourceManager.create<WidgetMapOverlay>(UIPrefabReferences.get_resource_id<WidgetMapOverlay>(), this.AttachPointWidget);
        m_widget_map_overlay.populate(this);

        //ensure the widget animal overlay is inactive.
        NGUITools.SetActive(m_widget_map_overlay, false);

        //assign the widget animal overlay render target.
        this.set_render_targets();
    }
    
    private void load_resources()
    {
        //if this actor is not inside a visible game object..
        if(this.gameObject.activeInHierarchy == false)
        {
            //do nothing.
            return;
        }
        else if(this.Animal == null)
        {
            // Loading with no animal falls back to emptying the socket.
            this.remove_animal();
            return;
        }
        
        if(m_resource_loader == null)
        {
            m_resource_loader = new AnimalResourceLoader();
            m_resource_loader.set_owner(this);
        }
        
        m_resource_loader.load();
    }
    
    private void on_wait_to_center_world_object()
    {
        // Runs after a dragged animal finishes waiting to center on its own socket.
        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        this.WorldObjectAnimal.stop_wait_to_center();
        // Centers and restarts ambient behavior through the bool overload.
        this.center_world_object();

        Animal animal_old = this.WorldObjectAnimal.Animal;
        Animal animal_new = HUD.Bottom.BasketAnimal;

        // The socket sound plays only when the dropped animal differs from the basket animal.
        // Example: dropping the animal that is also in the basket stays silent.
        if(animal_old != null && animal_old != animal_new)
        {
            SoundManager.play_sound(SoundType.EventAnimalSocket);
        }
    }
    
    private void on_wait_to_dismiss_overlay()
    {
        // Clears the handle first so a later wait_to_dismiss_overlay can schedule a new wait.
        m_wait_to_dismiss_overlay = null;

        // Hides the overlay, unless toggle_widget_overlay's move-mode or basket rule forces it
        // back on.
        this.toggle_widget_overlay(false);
    }

    private void on_wait_to_start_ambient_behavior()
    {
        // Cleared before the call so a new delay can be scheduled.
        m_wait_to_start_ambient_behavior = null;

        //this will start ambient behavior once the animal is idle.
        this.start_ambient_behavior();
    }
    
    /// <summary>
    /// Clears widgets, the world object and the overlay, but leaves the Animal property set.
    /// </summary>
    private void remove_all()
    {
        this.remove_animal_widgets();
        this.remove_widget_overlay();
    }
    
    private void remove_animal_widgets()
    {
        // Feed, level and name first, then the world object, which also pools the bubble.
        this.remove_widget_animal_feed();
        this.remove_widget_animal_level();
        this.remove_widget_animal_name();
        this.remove_world_object_animal();
    }
    
    private void remove_widget_animal_feed()
    {
        if(m_widget_map_animal_feed == null)
        {
            return;
        }

        m_widget_map_animal_feed.return_to_pool(true);
        m_widget_map_animal_feed = null;
    }
    
    private void remove_widget_animal_level()
    {
        if(m_widget_map_animal_level == null)
        {
            return;
        }

        m_widget_map_animal_level.return_to_pool(true);
        m_widget_map_animal_level = null;
    }
    
    private void remove_widget_animal_name()
    {
        if(m_widget_map_animal_name == null)
        {
            return;
        }
        
        m_widget_map_animal_name.return_to_pool(true);
        m_widget_map_animal_name = null;
    }
    
    private void remove_widget_overlay()
    {
        if(m_widget_map_overlay == null)
        {
            return;
        }

        m_widget_map_overlay.return_to_pool(true);
        m_widget_map_overlay = null;
    }

    private void set_render_targets()
    {
        // Without a world object there is nothing to update. The list is placed at
        // QueuePosition.Front.
        if(this.WorldObjectAnimal != null)
        {
            this.WorldObjectAnimal.set_render_target(this.get_render_targets(), QueuePosition.Front);
        }
    }
    
    private void show_flyoff_text<T>(string text, Transform origin) where T : FlyoffAnimalText
    {
        // Empty text or a missing origin shows nothing.
        if(string.IsNullOrEmpty(text) || origin == null || m_flyoff_text_options == null)
        {
            return;
        }

        // Reset first so fields from the previous flyoff don't carry over into this one.
        m_flyoff_text_options.reset();

        m_flyoff_text_options.ShowDelay                 = 0f;
        m_flyoff_text_options.BezierOptions.Start       = origin;
        m_flyoff_text_options.Text                      = text;
        
        FlyoffManager.show_flyoff<T>(m_flyoff_text_options);
    }

    private void show_widget_animal_radial()
    {
        // Needs both the animal and its world object.
        if(this.Animal == null || this.WorldObjectAnimal == null)
        {
            return;
        }

        // The radial is not offered in egg, feed or move mode.
        if (ScreenMap.IsEggMode || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
        {
            return;
        }

        //display the widget animal radial.
        this.create_widget_animal_radial();

        if (s_widget_animal_radial == null)
        {
            return;
        }

        // Showing it raises on_widget_map_animal_radial_show_event, which every socket handles.
        s_widget_animal_radial.show(false);

        //play the affection animation.
        this.WorldObjectAnimal.play_animation(AnimationType.Affection);
    }
    
    private void start_ambient_behavior()
    {
        // Ambient behavior is blocked without a world object and in egg, feed and move modes. This
        // single check covers every caller.
        if(this.WorldObjectAnimal == null || ScreenMap.IsEggMode || ScreenMap.IsFeedMode || ScreenMap.IsMoveMode)
        {
            return;
        }
        
        this.WorldObjectAnimal.start_ambient_behavior();
    }
    
    private void stop_pathing()
    {
        // Does nothing when no world object is attached.
        if(this.WorldObjectAnimal == null)
        {
            return;
        }
        
        this.WorldObjectAnimal.stop_pathing();
    }

    private void wait_to_dismiss_overlay(float delay = 0f)
    {
        // The ref handle lets TimeHelper track the pending call. The delay defaults to zero.
        TimeHelper.wait_to_call(this, on_wait_to_dismiss_overlay, ref m_wait_to_dismiss_overlay, delay);
    }

    private void wait_to_start_ambient_behavior(float delay = 0f)
    {
        // Same pattern as the overlay wait, using the ambient handle. show_animal passes the
        // animation delay.
        TimeHelper.wait_to_call(this, on_wait_to_start_ambient_behavior, ref m_wait_to_start_ambient_behavior, delay);
    }

    /// <summary>
    /// Has no animal or habitat filter, so any animal moving between habitats schedules every
    /// socket's overlay dismissal.
    /// </summary>
    private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
    {
        //wait to dismiss the overlay.
        this.wait_to_dismiss_overlay();
    }
    
    private void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
    {
        if(animal_level_data == null)
        {
            return;
        }

        Animal animal = animal_level_data.Animal;

        // Only this socket's own animal reacts.
        if(animal == null || animal != this.Animal)
        {
            return;
        }
        
        // The upgrade effect spawns on the world attach point before the widgets refresh to the
        // new level.
        VisualEffectsManager.spawn(VisualEffectType.AnimalUpgrade, this.AttachPointWorldObject);

        //refresh this socket.
        this.refresh();
    }

    /// <summary>
    /// refresh also re-reads m_is_unlocked, which lets a newly unlocked socket build its overlay.
    /// </summary>
    private void on_habitat_unlocked_listener(HabitatType habitat_type)
    {
        if(habitat_type == this.HabitatType)
        {
            //refresh this socket.
            this.refresh();
        }
    }
    
    /// <summary>
    /// Same handling as a habitat unlock, filtered to this habitat.
    /// </summary>
    private void on_habitat_socket_unlocked_listener(HabitatType habitat_type)
    {
        if (habitat_type == this.HabitatType)
        {
            //refresh this socket.
            this.refresh();
        }
    }

    private void on_screen_dismiss_listener(ScreenBase screen)
    {
        // An empty socket or one without a world object ignores screen dismissals.
        if(this.Animal == null || this.WorldObjectAnimal == null)
        {
            return;
        }

        Animal animal = ScreenManager.get_animal(screen);

        if(animal != this.Animal)
        {
            return;
        }

        // Celebrate after a level-up screen for this animal; Idle after any other screen for it.
        AnimationType animation_type = (screen is ScreenAnimalLevelUp) ? AnimationType.Celebrate : AnimationType.Idle;
        this.show_animal(animation_type);
    }

    private void on_screen_map_egg_mode_listener(bool is_egg_mode)
    {
        // Leaving egg mode only restarts ambient behavior. Hidden widgets stay hidden until a
        // later toggle.
        if(is_egg_mode)
        {
            //remove the widget animal bubble..
            this.remove_widget_animal_bubble();

            //hide the widget animal feed.
            this.toggle_widget_animal_feed(false);

            //hide the widget animal overlay.
            this.toggle_widget_overlay(false);
        }
        else
        {
            //start ambient behavior.
            this.start_ambient_behavior();
        }
    }
    
    private void on_screen_map_feed_mode_listener(bool is_feed_mode)
    {
        // Sockets without a world object ignore feed mode.
        if(this.WorldObjectAnimal == null)
        {
            return;
        }

        // Ambient behavior restarts before the widgets change, and start_ambient_behavior blocks
        // it anyway while any mode is active.
        if(is_feed_mode == false)
        {
            //start ambient behavior.
            this.start_ambient_behavior();
        }

        // The level badge refreshes on both entering and leaving feed mode.
        if(m_widget_map_animal_level != null)
        {
            m_widget_map_animal_level.refresh();
        }
        
        //toggle the widget animal feed.
        this.toggle_widget_animal_feed(is_feed_mode);

        //toggle the widget animal name.
        this.toggle_widget_animal_name(is_feed_mode, this.transform.position.x);

        //hide the widget animal overlay..
        this.toggle_widget_overlay(false);
    }
    
    private void on_screen_map_move_mode_listener(bool is_move_mode)
    {
        // Entering move mode clears the bubble and feed. toggle_widget_overlay then forces the
        // overlay on, and creation still needs an unlocked socket.
        if(is_move_mode)
        {
            //remove the widget animal bubble..
            this.remove_widget_animal_bubble();

            //hide the widget animal feed.
            this.toggle_widget_animal_feed(false);
            
            //toggle the widget animal overlay.
            this.toggle_widget_overlay(m_is_unlocked);
        }
        else
        {
            //wait to dismiss the overlay.
            this.wait_to_dismiss_overlay();

            //start ambient behavior.
            this.start_ambient_behavior();
        }
    }
    
    /// <summary>
    /// A null animal asks to hide the overlay, but toggle_widget_overlay keeps it visible while in
    /// move mode.
    /// </summary>
    private void on_widget_animal_basket_populate_listener(Animal animal)
    {
        //toggle the widget animal overlay..
        this.toggle_widget_overlay(animal != null);
    }

    /// <summary>
    /// Every socket reacts to any radial dismissal, not only the one that opened it.
    /// </summary>
    private void on_widget_map_animal_radial_dismiss_listener(WidgetMapAnimalRadial widget)
    {
        //move this world object animal on top.
        NGUITools.SetLayer(this.WorldObjectAnimal, LayerDefinitions.Map);

        //start ambient behavior.
        this.start_ambient_behavior();

        //hide the widget animal name.
        this.toggle_widget_animal_name(false);
    }
    
    /// <summary>
    /// Every socket stops and hides its feed and overlay while the shared radial is open.
    /// </summary>
    private void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
    {
        if(widget == null)
        {
            return;
        }

        this.stop_pathing();

        //hide the widget animal feed.
        this.toggle_widget_animal_feed(false);
        
        //hide the widget animal overlay.
        this.toggle_widget_overlay(false);

        //if the widget's animal does not match.
        if(widget.Animal != this.Animal)
        {
            // Only the socket whose animal the radial belongs to shows its name, at the radial's
            // x.
            return;
        }

        float x = widget.transform.position.x;

        //show the widget animal name.
        this.toggle_widget_animal_name(true, x);
    }
    
    private void on_world_object_animal_click_listener(WorldObjectAnimal world_object)
    {
        // Clicks on other sockets' world objects are ignored.
        if(world_object == null || world_object != this.WorldObjectAnimal)
        {
            return;
        }
        
        this.on_click();
    }
    
    private void on_world_object_animal_drag_drop_end_listener(WorldObjectAnimal world_object)
    {
        if(world_object == null || world_object.Animal == null)
        {
            // Drops of world objects with no animal are ignored.
            return;
        }
        
        //if this world object animal matches..
        if(world_object == this.WorldObjectAnimal)
        {
            // The world object waits, then calls back to center on this socket.
            world_object.wait_to_center(this.on_wait_to_center_world_object);
        }
    }

    private void on_world_object_animal_pathing_complete_listener(WorldObjectAnimal world_object)
    {
        // Reacts only when another animal finishes pathing, then re-evaluates this animal's layer
        // against it.
        if(world_object == null || this.WorldObjectAnimal == null || world_object == this.WorldObjectAnimal)
        {
            return;
        }

        //updates the layer of this animal in relation to the other animal.
        this.WorldObjectAnimal.evaluate_position();
    }
    
    protected override void OnDisable()
    {
        // The level badge and the world object stay alive. Only the overlay, bubble, feed and name
        // are hidden.
        base.OnDisable();

        //hide the widget animal overlay.
        this.toggle_widget_overlay(false);
        
        //hide the animal bubble.
        this.toggle_widget_animal_bubble(null);

        //hide the widget animal feed.
        this.toggle_widget_animal_feed(false);
        
        //hide the widget animal name.
        this.toggle_widget_animal_name(false);
    }
    
    /// <summary>
    /// An existing world object is restored in place. An animal without one is loaded now, since
    /// load_resources skipped it while the socket was inactive.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        
        //if this animal is already generated..
        if(this.WorldObjectAnimal != null)
        {
            this.refresh_world_object_animal();
        }
        //OTHERWISE, if this animal is not null, but not generated either..
        else if(this.Animal != null)
        {
            this.load_resources();
        }
    }
}
