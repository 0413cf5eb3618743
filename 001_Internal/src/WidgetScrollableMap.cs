/*
 * Shows one habitat entry in a scrollable map list: its world object, its animal sockets, its egg
 * socket and overlay widgets for info, name, locked state and baby bonus. populate assigns a
 * HabitatDefinition and either rebuilds everything or refreshes. refresh sets what is visible from
 * the habitat's socket count and unlock state, and it restarts the maturation coroutine. The
 * listeners registered in add_listeners react to game events: most of them re-run
 * show_animal_to_feed, which picks one socket to show a feeding bubble. Mode changes reorder
 * animals into sockets or track a dragged egg. The scroll view and the 2D attach transform are
 * cached in static fields shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetScrollableMap : WidgetScrollable
{
  /// <summary>
  /// Static, so every map entry shares it. ScrollView fills it lazily from the parents of whichever
  /// instance asks first.
  /// </summary>
  private static UIScrollView s_scroll_view;
  private static Transform s_transform_2D = null;
  /// <summary>
  /// Animal sockets, indexed in step with the world object's paths. create_world_object_habitat
  /// populates them by index, and add fills the first empty one.
  /// </summary>
  [HideInInspector]
  [SerializeField]
  private WidgetMapSocketAnimal[] m_sockets;
  [HideInInspector]
  [SerializeField]
  private WidgetMapSocketEgg m_socket_egg;
  [SerializeField]
  private Transform m_anchor_2D;
  [SerializeField]
  private Transform m_attach_point_world_object;
  [SerializeField]
  private BoxCollider m_collider;
  /// <summary>
  /// Seconds that maturation_coroutine waits after each maturation flyoff before it takes the next
  /// animal.
  /// </summary>
  [SerializeField]
  private float m_maturation_flyoff_delay;
  private Coroutine m_coroutine_maturation;
  private Coroutine m_coroutine_widget_egg;
  private Choreography.Options m_flyoff_options = new Choreography.Options();
  private HabitatDefinition m_habitat_definition;
  private WidgetMapHabitatBaby m_widget_habitat_baby;
  private WidgetMapHabitatInfo m_widget_habitat_info;
  private WidgetMapHabitatLocked m_widget_habitat_locked;
  private WidgetMapHabitatName m_widget_habitat_name;
  /// <summary>
  /// Queue of matured animals awaiting a flyoff. The maturation listener adds to it,
  /// maturation_coroutine drains it from the front, and remove drops an animal that leaves the
  /// habitat.
  /// </summary>
  private List<Animal> m_maturation_animals = new List<Animal>(4);
  private WorldObjectHabitat m_world_object_habitat;

  /// <summary>
  /// Raised by show_animal_to_feed when it has not found an already-visible bubble on the chosen
  /// socket. Both arguments are null when no socket qualified.
  /// </summary>
  public static event Action<Animal, Candy> on_widget_scrollable_map_show_feed_event;

  public Transform AttachPointGrandOpening
  {
    get
    {
      // Null while no world object exists, for example before populate or after the definition is
      // cleared.
      return this.m_world_object_habitat != null ? this.m_world_object_habitat.AttachPointGrandOpening : null;
    }
  }

  public HabitatType HabitatType
  {
    get
    {
      // Invalid until a definition is assigned. Socket lookups and listener filters compare
      // against this value.
      return this.m_habitat_definition != null ? this.m_habitat_definition.HabitatType : HabitatType.Invalid;
    }
  }

  protected Transform AttachPoint2D
  {
    get
    {
      // Fetched once from ScreenMap and shared across instances. Unity's null check also treats a
      // destroyed transform as null, which triggers a fresh lookup.
      if (WidgetScrollableMap.s_transform_2D == null)
        WidgetScrollableMap.s_transform_2D = ScreenManager.get<ScreenMap>().Transform2D;
      return WidgetScrollableMap.s_transform_2D;
    }
  }

  protected UIScrollView ScrollView
  {
    get
    {
      if (WidgetScrollableMap.s_scroll_view == null)
        WidgetScrollableMap.s_scroll_view = NGUITools.FindInParents<UIScrollView>(this.transform);
      return WidgetScrollableMap.s_scroll_view;
    }
  }

  public override ISortable Data
  {
    get
    {
      return this.m_habitat_definition;
    }
  }

  /// <summary>
  /// Puts the animal into the first socket with no animal. If every socket is occupied, the animal
  /// is not placed anywhere.
  /// </summary>
  private void @add(Animal animal)
  {
    if (animal == null)
      return;
    for (int index = 0; index < this.m_sockets.Length; ++index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[index];
      if (socket.Animal == null)
      {
        socket.populate(animal);
        break;
      }
    }
  }

  /// <summary>
  /// Like the other create_ methods, this one does nothing if the widget already exists. Otherwise
  /// it instantiates the prefab under the shared 2D transform and anchors it to this entry's
  /// m_anchor_2D.
  /// </summary>
  private void create_widget_habitat_info()
  {
    if (this.m_widget_habitat_info != null)
      return;
    this.m_widget_habitat_info = ResourceManager.create<WidgetMapHabitatInfo>(UIPrefabReferences.get_resource_id<WidgetMapHabitatInfo>(), this.AttachPoint2D, true);
    this.m_widget_habitat_info.populate(this, this.m_anchor_2D);
  }

  private void create_widget_habitat_baby()
  {
    if (this.m_widget_habitat_baby != null)
      return;
    this.m_widget_habitat_baby = ResourceManager.create<WidgetMapHabitatBaby>(UIPrefabReferences.get_resource_id<WidgetMapHabitatBaby>(), this.AttachPoint2D, true);
    this.m_widget_habitat_baby.populate(this, this.m_anchor_2D);
  }

  private void create_widget_habitat_locked()
  {
    if (this.m_widget_habitat_locked != null)
      return;
    this.m_widget_habitat_locked = ResourceManager.create<WidgetMapHabitatLocked>(UIPrefabReferences.get_resource_id<WidgetMapHabitatLocked>(), this.AttachPoint2D, true);
    // The locked widget gets the scroll view before populate, unlike the other overlays.
    this.m_widget_habitat_locked.assign_scroll_view(this.ScrollView);
    this.m_widget_habitat_locked.populate(this, this.m_anchor_2D);
  }

  private void create_widget_habitat_name()
  {
    if (this.m_widget_habitat_name != null)
      return;
    this.m_widget_habitat_name = ResourceManager.create<WidgetMapHabitatName>(UIPrefabReferences.get_resource_id<WidgetMapHabitatName>(), this.AttachPoint2D, true);
    this.m_widget_habitat_name.populate(this, this.m_anchor_2D);
  }

  private void create_world_object_habitat()
  {
    // Any previous world object goes back to the pool first, so a missing definition leaves none
    // behind.
    if (this.m_world_object_habitat != null)
      this.m_world_object_habitat.return_to_pool(true);
    this.m_world_object_habitat = null;
    if (this.m_habitat_definition == null)
      return;
    this.m_world_object_habitat = ResourceManager.create<WorldObjectHabitat>(this.m_habitat_definition.WorldObjectID, this.m_attach_point_world_object, true);
    NGUITools.SetActive(this.m_world_object_habitat, true);
    // Sockets can only be populated after the world object exists, because each socket takes its
    // movement path from the world object by the same index.
    for (int index = 0; index < this.m_sockets.Length; ++index)
      this.m_sockets[index].populate(this.HabitatType, index, this.m_world_object_habitat.get_path(index));
    this.m_socket_egg.populate(this.HabitatType);
  }

  public void dismiss_name()
  {
    if (!(this.m_widget_habitat_name != null))
      return;
    this.m_widget_habitat_name.dismiss(false);
  }

  public void dismiss_widgets()
  {
    // The name widget is dismissed but kept, so show_widget_habitat_name can reuse it without
    // recreating it.
    if (this.m_widget_habitat_name != null)
      this.m_widget_habitat_name.dismiss(false);
    for (int index = 0; index < this.m_sockets.Length; ++index)
      this.m_sockets[index].dismiss_widgets();
    this.m_socket_egg.dismiss_widgets();
  }

  public WidgetMapHabitatInfo get_habitat_info()
  {
    return this.m_widget_habitat_info;
  }

  public WidgetMapSocketAnimal get_socket(Animal animal)
  {
    // The animal must be non-null, since its HabitatType is read first. An animal from another
    // habitat returns null without scanning.
    if (this.HabitatType != animal.HabitatType)
      return null;
    for (int index = 0; index < this.m_sockets.Length; ++index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[index];
      if (socket.Animal == animal)
        return socket;
    }
    return null;
  }

  public WidgetMapSocketAnimal get_socket(int index)
  {
    return this.m_sockets.value_or_default<WidgetMapSocketAnimal>(index);
  }

  public WidgetMapSocketEgg get_socket_egg()
  {
    return this.m_socket_egg;
  }

  public bool is_intersecting(Bounds bounds)
  {
    // Containment is tested in 2D against this entry's box collider. The Vector3 overload below
    // drops z by casting to Vector2.
    return UIHelper.contains_2D(this.m_collider, bounds);
  }

  public bool is_intersecting(Vector3 point)
  {
    return UIHelper.contains_2D(this.m_collider, (Vector2) point);
  }

  private bool is_intersecting(WidgetEgg widget_egg)
  {
    return UIHelper.contains_2D(this.m_collider, widget_egg);
  }

  public override void populate(object data)
  {
    // The baby, name and locked overlays are discarded on every populate, whichever branch
    // follows, and are recreated on demand later.
    this.remove_widget_habitat_baby();
    this.remove_widget_habitat_name();
    this.remove_widget_habitat_locked();
    // data is typed object, so this is a reference comparison. The same definition instance, while
    // the map is not loading, only refreshes instead of rebuilding.
    if (this.m_habitat_definition != null && data == this.m_habitat_definition && !ScreenMap.IsLoading)
    {
      this.refresh();
    }
    else
    {
      // Any data that is not a HabitatDefinition, including null, leaves the definition null and
      // hides the whole entry.
      this.m_habitat_definition = data as HabitatDefinition;
      if (this.m_habitat_definition == null)
      {
        NGUITools.SetActive(this, false);
      }
      else
      {
        this.remove_animals();
        this.remove_widget_habitat_info();
        this.remove_world_object_habitat();
        int numSockets = HabitatManager.get_num_sockets(this.HabitatType);
        NGUITools.SetActive(this, true);
        // Sockets are enabled here only when the habitat has at least one. refresh then narrows
        // this further to unlocked habitats.
        NGUITools.SetActive((IList<UnityEngine.Component>) this.m_sockets, numSockets > 0);
        NGUITools.SetActive(this.m_socket_egg, numSockets > 0);
        bool isUnlocked = HabitatManager.is_unlocked(this.HabitatType);
        this.create_world_object_habitat();
        // The brightness is applied instantly during a rebuild, whereas refresh passes false for
        // the same call.
        this.set_brightness(isUnlocked, true);
        // A ComingSoon habitat shows the info widget even with zero sockets.
        this.toggle_widget_habitat_info(numSockets > 0 || this.HabitatType == HabitatType.ComingSoon);
        this.refresh();
      }
    }
  }

  public void on_habitat_selected()
  {
    this.show_widget_habitat_name();
  }

  /// <summary>
  /// Reassigns this habitat's animals to sockets so that socket order follows the animals' world x
  /// order, then walks each socket's animal to its centre. The callback is passed on to
  /// path_to_center. The animal in WorldObjectAnimal.CurrentAnimal is excluded and keeps its
  /// socket.
  /// </summary>
  private void path_world_objects_to_closest_socket(Action<WorldObjectAnimal> callback = null)
  {
    List<WorldObjectAnimal> animals = WorldObjectManager.get_animals(this.HabitatType);
    if (ZooHelper.is_null_empty<WorldObjectAnimal>(animals))
      return;
    int count = animals.Count;
    // This sorts the list returned by WorldObjectManager in place, by x.
    animals.Sort(WorldObjectBase.compare_world_object_x);
    Animal currentAnimal = WorldObjectAnimal.CurrentAnimal;
    List<Animal> sorted_animals = new List<Animal>(count);
    List<float> sorted_positions_x = new List<float>(count);
    for (int index = 0; index < count; ++index)
    {
      WorldObjectAnimal worldObjectAnimal = animals[index];
      if (!(worldObjectAnimal == null))
      {
        Animal animal = worldObjectAnimal.Animal;
        if (animal != null && animal != currentAnimal)
        {
          sorted_animals.Add(animal);
          sorted_positions_x.Add(worldObjectAnimal.transform.position.x);
        }
      }
    }
    int socket_index = 0;
    int sorted_index = 0;
    for (; socket_index < this.m_sockets.Length; ++socket_index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[socket_index];
      Animal socket_animal = socket.Animal;
      // Only a socket holding the current animal is skipped. Every other socket, empty or not,
      // consumes the next sorted animal.
      if (socket_animal == null || socket_animal != currentAnimal)
      {
        Animal sorted_animal = sorted_animals.value_or_default<Animal>(sorted_index);
        float position_x = sorted_positions_x.value_or_default<float>(sorted_index);
        ++sorted_index;
        // When the sorted animals run out, or the socket already holds the right one, the animal
        // only walks to the centre with no reassignment.
        if (sorted_animal == null || socket_animal == sorted_animal)
        {
          socket.path_to_center(callback);
        }
        else
        {
          // For example, with sockets [B, A] and x values A=1, B=5, the sorted order is [A, B].
          // Socket 0 clears both A and B, takes A and paths from x=1. Socket 1 is then empty, so
          // it takes B and paths from x=5.
          for (int other_index = 0; other_index < this.m_sockets.Length; ++other_index)
          {
            socket = this.m_sockets[other_index];
            if (socket.Animal == sorted_animal || socket.Animal == socket_animal)
              socket.remove_animal();
          }
          // The inner loop reused socket, so it is reset to the socket being filled.
          socket = this.m_sockets[socket_index];
          socket.populate(sorted_animal);
          socket.path_to_center(position_x, callback);
        }
      }
    }
  }

  private void play_animation_feed_wait(WorldObjectAnimal world_object)
  {
    if (!(world_object != null))
      return;
    world_object.play_animation_feed_wait();
  }

  private void play_animation_idle(WorldObjectAnimal world_object)
  {
    if (!(world_object != null))
      return;
    world_object.play_animation(AnimationType.Idle);
  }

  /// <summary>
  /// Updates what is visible from the current unlock state and is called after most habitat events.
  /// It requires populate to have run, since an unlocked habitat uses the info widget that populate
  /// creates when sockets exist.
  /// </summary>
  public override void refresh()
  {
    if (this.m_world_object_habitat != null)
      this.m_world_object_habitat.refresh();
    int numSockets = HabitatManager.get_num_sockets(this.HabitatType);
    // A habitat without sockets stops here, so its overlays and the maturation coroutine are left
    // untouched.
    if (numSockets <= 0)
      return;
    bool is_habitat_unlocked = HabitatManager.is_unlocked(this.HabitatType);
    if (!is_habitat_unlocked)
      this.toggle_widget_habitat_locked(true);
    NGUITools.SetActive((IList<UnityEngine.Component>) this.m_sockets, is_habitat_unlocked);
    NGUITools.SetActive(this.m_socket_egg, is_habitat_unlocked);
    if (is_habitat_unlocked)
    {
      UIHelper.refresh(this.m_sockets);
      this.m_socket_egg.refresh();
      this.m_widget_habitat_info.refresh();
      this.show_animal_to_feed();
    }
    if (this.m_widget_habitat_baby != null)
      this.m_widget_habitat_baby.refresh();
    // Always requested here; toggle_widget_habitat_baby hides it anyway when the baby coefficient
    // is inactive.
    this.toggle_widget_habitat_baby(true);
    this.set_brightness(is_habitat_unlocked, false);
    // The coroutine handle is passed by reference so TimeHelper can keep m_coroutine_maturation
    // current.
    TimeHelper.start_coroutine<WidgetScrollableMap>(this, this.maturation_coroutine(), ref this.m_coroutine_maturation);
  }

  private void remove(Animal animal)
  {
    if (animal == null)
      return;
    // Dropping the animal from the queue keeps a flyoff from showing for an animal that has left
    // this habitat.
    this.m_maturation_animals.Remove(animal);
    for (int index = 0; index < this.m_sockets.Length; ++index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[index];
      if (animal == socket.Animal)
      {
        socket.remove_animal();
        break;
      }
    }
  }

  public void remove_animals()
  {
    for (int index = 0; index < this.m_sockets.Length; ++index)
      this.m_sockets[index].remove_animal();
  }

  private void remove_widget_habitat_info()
  {
    if (!(this.m_widget_habitat_info != null))
      return;
    // Like the other remove_ methods, it returns the object to the pool and nulls the field, so
    // the matching create_ method builds a new one next time.
    this.m_widget_habitat_info.return_to_pool(true);
    this.m_widget_habitat_info = null;
  }

  private void remove_widget_habitat_baby()
  {
    if (!(this.m_widget_habitat_baby != null))
      return;
    this.m_widget_habitat_baby.return_to_pool(true);
    this.m_widget_habitat_baby = null;
  }

  private void remove_widget_habitat_locked()
  {
    if (!(this.m_widget_habitat_locked != null))
      return;
    this.m_widget_habitat_locked.return_to_pool(true);
    this.m_widget_habitat_locked = null;
  }

  private void remove_widget_habitat_name()
  {
    if (!(this.m_widget_habitat_name != null))
      return;
    this.m_widget_habitat_name.return_to_pool(true);
    this.m_widget_habitat_name = null;
  }

  private void remove_world_object_habitat()
  {
    if (!(this.m_world_object_habitat != null))
      return;
    this.m_world_object_habitat.return_to_pool(true);
    this.m_world_object_habitat = null;
  }

  private void set_brightness(bool is_bright, bool is_instant)
  {
    if (!(this.m_world_object_habitat != null))
      return;
    this.m_world_object_habitat.set_brightness(is_bright, is_instant);
  }

  public void show_widget_habitat_name()
  {
    // No name is shown while the habitat is in transition.
    if (HabitatManager.is_transition(this.HabitatType))
      return;
    this.create_widget_habitat_name();
    if (!(this.m_widget_habitat_name != null))
      return;
    this.m_widget_habitat_name.show(false);
  }

  /// <summary>
  /// Chooses at most one socket to show a feeding bubble, removes the bubble from every other
  /// socket, and raises the feed event when no bubble was already shown there. The method is
  /// skipped while the map is loading, in egg or move mode, while any popup is active, or while a
  /// current candy widget exists.
  /// </summary>
  private void show_animal_to_feed()
  {
    if (ScreenMap.IsLoading || ScreenMap.IsEggMode || (ScreenMap.IsMoveMode || PopupManager.is_any_active(false)) || WidgetCandy.Current != null)
      return;
    WidgetMapSocketAnimal socket_to_feed = null;
    Animal animal_to_feed = null;
    Candy candy_to_feed = null;
    bool is_bubble_shown = false;
    for (int index = 0; index < this.m_sockets.Length; ++index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[index];
      Animal socket_animal = socket.Animal;
      if (socket_animal != null)
      {
        Candy socket_candy = CandyManager.find_highest_level_candy(socket_animal.Level);
        // A socket qualifies only if CandyManager finds a candy for its animal's level. It
        // replaces the current pick if its level is lower or its rarity or profit is higher, with
        // any one of these enough. For example, a pick at level 2, rarity 1 and profit 10 is
        // replaced by an animal at level 5, rarity 1 and profit 12.
        if (socket_candy != null && (animal_to_feed == null || socket_animal.Level < animal_to_feed.Level || ((int) socket_animal.Rarity > (int) animal_to_feed.Rarity || socket_animal.ProfitPerSecond > animal_to_feed.ProfitPerSecond)))
        {
          socket_to_feed = socket;
          animal_to_feed = socket_animal;
          candy_to_feed = socket_candy;
        }
      }
    }
    // This second pass runs after the choice is final, so only the chosen socket keeps a bubble.
    // It notes whether that bubble was already active.
    for (int index = 0; index < this.m_sockets.Length; ++index)
    {
      WidgetMapSocketAnimal socket = this.m_sockets[index];
      if (socket != socket_to_feed)
        socket.remove_widget_animal_bubble();
      else if (socket.is_active<WidgetMapAnimalBubble>())
        is_bubble_shown = true;
    }
    if (socket_to_feed != null && animal_to_feed != null && candy_to_feed != null)
      socket_to_feed.toggle_widget_animal_bubble(candy_to_feed);
    // The event is skipped when the chosen bubble was already visible, so a repeated call does not
    // notify again.
    if (is_bubble_shown || WidgetScrollableMap.on_widget_scrollable_map_show_feed_event == null)
      return;
    WidgetScrollableMap.on_widget_scrollable_map_show_feed_event(animal_to_feed, candy_to_feed);
  }

  private void show_flyoff_maturation(Animal animal)
  {
    if (animal == null || animal.HabitatType != this.HabitatType)
      return;
    List<WorldObjectAnimal> animals = WorldObjectManager.get_animals(this.HabitatType);
    for (int index = 0; index < animals.Count; ++index)
    {
      WorldObjectAnimal worldObjectAnimal = animals[index];
      if (!(worldObjectAnimal == null) && worldObjectAnimal.Animal == animal)
      {
        // One options object is reused, so it is reset before each flyoff. Every world object for
        // this animal gets its own flyoff, starting at its Top.
        this.m_flyoff_options.reset();
        this.m_flyoff_options.BezierOptions.Start = worldObjectAnimal.Top;
        FlyoffManager.show_flyoff<FlyoffCurrencySoftAnimal>(this.m_flyoff_options);
      }
    }
  }

  private void toggle_widget_habitat_locked(bool is_visible)
  {
    // Unless the habitat before this one, per LineageManager, is unlocked, the locked widget is
    // neither shown nor dismissed.
    if (!HabitatManager.is_unlocked(LineageManager.get_previous(this.HabitatType)))
      return;
    if (is_visible)
      this.create_widget_habitat_locked();
    if (!(this.m_widget_habitat_locked != null))
      return;
    if (is_visible)
      this.m_widget_habitat_locked.show(false);
    else
      this.m_widget_habitat_locked.dismiss(false);
  }

  public void toggle_widget_habitat_baby(bool is_visible)
  {
    // Visibility is forced off while the habitat's baby coefficient is inactive. That also
    // dismisses an existing baby widget.
    if (!HabitatManager.is_baby_coefficient_active(this.HabitatType))
      is_visible = false;
    if (is_visible)
      this.create_widget_habitat_baby();
    if (!(this.m_widget_habitat_baby != null))
      return;
    if (is_visible)
      this.m_widget_habitat_baby.show(false);
    else
      this.m_widget_habitat_baby.dismiss(false);
  }

  public void toggle_widget_habitat_info(bool is_visible)
  {
    // The widget is created only when showing; hiding dismisses it and keeps it.
    if (is_visible)
      this.create_widget_habitat_info();
    if (!(this.m_widget_habitat_info != null))
      return;
    if (is_visible)
      this.m_widget_habitat_info.show(false);
    else
      this.m_widget_habitat_info.dismiss(false);
  }

  private IEnumerator widget_egg_coroutine()
  {
    int num_animals = HabitatManager.get_num_animals(this.HabitatType);
    // Both values are read once at start. With no unlocked sockets the loop never runs, and the
    // coroutine ends at once.
    bool is_infinite = HabitatManager.get_num_sockets_unlocked(this.HabitatType) > 0;
    while (is_infinite)
    {
      yield return null;
      // Tracking ends as soon as egg mode is off, no current egg exists, or the egg is no longer
      // being dragged.
      if (ScreenMap.IsEggMode)
      {
        WidgetEgg current = WidgetEgg.Current;
        if (!(current == null))
        {
          if (current.WidgetBoardObject.State == WidgetBoardObjectState.Dragging)
          {
            // The dragged egg must be at or above the top of the board on screen and inside this
            // entry's collider.
            if ((double) current.WorldToScreen.y >= (double) ScreenMap.TopOfBoard && this.is_intersecting(current))
            {
              // This runs only while the map egg widget is inactive, so the show calls are not
              // repeated every frame while hovering. The egg widget is enabled only when the
              // habitat has animals.
              if (!this.m_socket_egg.is_active<WidgetMapEgg>())
              {
                this.m_socket_egg.toggle_widget_egg(num_animals > 0);
                
                this.m_socket_egg.toggle_widget_egg_assign(true);
              }
            }
            else
            {
              this.m_socket_egg.toggle_widget_egg(false);
              
              this.m_socket_egg.toggle_widget_egg_assign(false);
            }
          }
          else
            break;
        }
        else
          break;
      }
      else
        break;
    }
    // The handle is cleared so the egg-mode listener does not stop a coroutine that has already
    // finished.
    this.m_coroutine_widget_egg = null;
  }

  private IEnumerator maturation_coroutine()
  {
    // The queue field is never set to null in this class, so the loop runs until the coroutine is
    // stopped from outside.
    while (this.m_maturation_animals != null)
    {
      yield return null;
      Animal animal = this.m_maturation_animals.pop<Animal>(0);
      if (animal != null)
      {
        this.show_flyoff_maturation(animal);
        // This wait spaces successive flyoffs by m_maturation_flyoff_delay. Frames with nothing
        // queued yield only one frame.
        yield return TimeHelper.get_yield(this.m_maturation_flyoff_delay);
      }
    }
    this.m_coroutine_maturation = null;
  }

  private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
  {
    // Events between two other habitats are ignored. When both sides equal this habitat, removal
    // wins.
    if (habitat_type_previous != this.HabitatType && habitat_type_new != this.HabitatType)
      return;
    if (habitat_type_previous == this.HabitatType)
      this.remove(animal);
    else if (habitat_type_new == this.HabitatType)
      this.add(animal);
    this.refresh();
  }

  private void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
  {
    this.show_animal_to_feed();
  }

  private void on_animal_maturation_listener(Animal animal)
  {
    // Only maturations in this habitat are queued, via add_unique, for maturation_coroutine.
    if (animal == null || animal.HabitatType != this.HabitatType)
      return;
    this.m_maturation_animals.add_unique<Animal>(animal);
  }

  private void on_candy_box_opened_listener(BoardSocket board_socket, CandyBox candy_box, Candy candy, OpenType open_type)
  {
    this.show_animal_to_feed();
  }

  private void on_candy_consumed_listener(BoardSocket socket, Candy candy)
  {
    this.show_animal_to_feed();
  }

  private void on_candy_merged_listener(CandyMergeData candy_merge_data)
  {
    this.show_animal_to_feed();
  }

  private void on_habitat_unlocked_listener(HabitatType habitat_type)
  {
    // The unlock effect plays only for this habitat. Every entry refreshes on any unlock, because
    // the locked widget depends on the previous habitat's unlock state.
    if (habitat_type == this.HabitatType)
      VisualEffectsManager.spawn(VisualEffectType.HabitatUnlocked, this.AttachPoint2D, 0.0f);
    this.refresh();
  }

  private void on_popup_dismiss_listener(PopupBase popup)
  {
    this.show_animal_to_feed();
  }

  private void on_screen_map_egg_mode_listener(bool is_egg_mode)
  {
    // Any running egg tracker is always stopped first, so leaving egg mode ends it and entering
    // egg mode starts exactly one.
    TimeHelper.stop_coroutine<WidgetScrollableMap>(this, ref this.m_coroutine_widget_egg);
    if (!is_egg_mode)
      return;
    TimeHelper.start_coroutine<WidgetScrollableMap>(this, this.widget_egg_coroutine(), ref this.m_coroutine_widget_egg);
  }

  private void on_screen_map_feed_mode_listener(bool is_feed_mode)
  {
    // Entering feed mode hides the baby widget and reorders animals into sockets, with
    // play_animation_feed_wait as the path callback. Leaving it shows the baby widget again.
    if (is_feed_mode)
    {
      this.toggle_widget_habitat_baby(false);
      this.path_world_objects_to_closest_socket(new Action<WorldObjectAnimal>(this.play_animation_feed_wait));
    }
    else
      this.toggle_widget_habitat_baby(true);
  }

  private void on_screen_map_move_mode_listener(bool is_move_mode)
  {
    // Only entering move mode reorders animals. Leaving it does nothing here.
    if (!is_move_mode)
      return;
    this.path_world_objects_to_closest_socket(new Action<WorldObjectAnimal>(this.play_animation_idle));
  }

  private void on_widget_candy_drag_drop_end_listener(WidgetCandy widget)
  {
    this.show_animal_to_feed();
  }

  private void on_widget_map_animal_radial_dismiss_listener(WidgetMapAnimalRadial widget)
  {
    this.show_animal_to_feed();
  }

  protected override void add_listeners()
  {
    // Every subscription here needs a matching removal in remove_listeners. Removal with a new
    // delegate works because delegates to the same instance method compare equal.
    base.add_listeners();
    Animal.on_animal_habitat_changed_event += new Action<Animal, HabitatType, HabitatType>(this.on_animal_habitat_changed_listener);
    Animal.on_animal_level_changed_event += new Action<AnimalLevelDelta>(this.on_animal_level_changed_listener);
    Animal.on_animal_maturation_event += new Action<Animal>(this.on_animal_maturation_listener);
    HabitatManager.on_habitat_unlocked_event += new Action<HabitatType>(this.on_habitat_unlocked_listener);
    BoardManager.on_candy_box_opened_event += new Action<BoardSocket, CandyBox, Candy, OpenType>(this.on_candy_box_opened_listener);
    BoardManager.on_candy_consumed_event += new Action<BoardSocket, Candy>(this.on_candy_consumed_listener);
    BoardManager.on_candy_merged_event += new Action<CandyMergeData>(this.on_candy_merged_listener);
    PopupBase.on_popup_dismiss_event += new Action<PopupBase>(this.on_popup_dismiss_listener);
    ScreenMap.on_screen_map_egg_mode_event += new Action<bool>(this.on_screen_map_egg_mode_listener);
    ScreenMap.on_screen_map_feed_mode_event += new Action<bool>(this.on_screen_map_feed_mode_listener);
    ScreenMap.on_screen_map_move_mode_event += new Action<bool>(this.on_screen_map_move_mode_listener);
    WidgetCandy.on_widget_candy_drag_drop_end_event += new Action<WidgetCandy>(this.on_widget_candy_drag_drop_end_listener);
    WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event += new Action<WidgetMapAnimalRadial>(this.on_widget_map_animal_radial_dismiss_listener);
  }

  protected override void remove_listeners()
  {
    base.remove_listeners();
    Animal.on_animal_habitat_changed_event -= new Action<Animal, HabitatType, HabitatType>(this.on_animal_habitat_changed_listener);
    Animal.on_animal_level_changed_event -= new Action<AnimalLevelDelta>(this.on_animal_level_changed_listener);
    Animal.on_animal_maturation_event -= new Action<Animal>(this.on_animal_maturation_listener);
    HabitatManager.on_habitat_unlocked_event -= new Action<HabitatType>(this.on_habitat_unlocked_listener);
    BoardManager.on_candy_box_opened_event -= new Action<BoardSocket, CandyBox, Candy, OpenType>(this.on_candy_box_opened_listener);
    BoardManager.on_candy_consumed_event -= new Action<BoardSocket, Candy>(this.on_candy_consumed_listener);
    BoardManager.on_candy_merged_event -= new Action<CandyMergeData>(this.on_candy_merged_listener);
    PopupBase.on_popup_dismiss_event -= new Action<PopupBase>(this.on_popup_dismiss_listener);
    ScreenMap.on_screen_map_egg_mode_event -= new Action<bool>(this.on_screen_map_egg_mode_listener);
    ScreenMap.on_screen_map_feed_mode_event -= new Action<bool>(this.on_screen_map_feed_mode_listener);
    ScreenMap.on_screen_map_move_mode_event -= new Action<bool>(this.on_screen_map_move_mode_listener);
    WidgetCandy.on_widget_candy_drag_drop_end_event -= new Action<WidgetCandy>(this.on_widget_candy_drag_drop_end_listener);
    WidgetMapAnimalRadial.on_widget_map_animal_radial_dismiss_event -= new Action<WidgetMapAnimalRadial>(this.on_widget_map_animal_radial_dismiss_listener);
  }

  public override void on_stop_all_coroutines()
  {
    base.on_stop_all_coroutines();
    // The handles are cleared because the coroutines they referred to no longer run.
    this.m_coroutine_maturation = null;
    this.m_coroutine_widget_egg = null;
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    // The feeding bubble is re-evaluated each time the entry becomes active.
    this.show_animal_to_feed();
  }
}
