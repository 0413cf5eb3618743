using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the visual 2D grid of "sockets" that hold all usable "board objects."
/// </summary>
public class BoardManager : ManagerSingleton<BoardManager>
{
   //====================================================================================
   // Public
   //

   public const float COMBO_TIMEOUT = 3.0f; // in seconds
   public const int MIN_BOARD_SOCKETS = 4;
   public const int MAX_BOARD_SOCKETS = 12;
   public const int MIN_COMBO = 2;

   //====================================================================================
   // Static

   private const string SAVE_KEY_SOCKET_COUNT = "BoardManager::SocketCount";

   //====================================================================================
   // Private

   [SerializeField]
   private double[]              m_combo_bonus;
   [SerializeField]
   private int                   m_player_level_requirement_merge_combo;
   private static Coroutine s_coroutine_clear_board = null;
   private static Coroutine s_coroutine_combo       = null;
   private static List<BoardSocket> s_sockets;
   private static double s_combo_lucky_event_coefficient;

   //====================================================================================

   private const string SAVE_KEY_TIME_PAUSED = "BoardManager::TimePaused";

   #region Events

   public static event Action<BoardSocket, BoardSocket>      on_board_objects_swapped_event;
   public static event Action                                on_board_socket_count_changed_event;
   public static event Action<BoardSocket>                   on_board_socket_free_up_event;
   public static event Action<BoardSocket, CandyBox>         on_candy_box_created_event;
   public static event Action<BoardSocket, CandyBox, Candy, OpenType> on_candy_box_opened_event;
   public static event Action<CandyMergeData>                on_candy_merged_event;
   public static event Action<BoardSocket, Candy>            on_candy_consumed_event;
   public static event Action<BoardSocket, EggBox>           on_egg_box_created_event;
   public static event Action<BoardSocket, EggBox, Egg, OpenType> on_egg_box_opened_event;
   public static event Action<BoardSocket, Egg>              on_egg_consumed_event;
   public static event Action<BoardSocket, int, double, int> on_merge_combo_ended_event;

   #endregion

   //====================================================================================

   /// <summary>
   /// Indicates the highest level candy in the current merge combo, or zero otherwise.
   /// </summary>
   public static int CandyLevelHighestInCombo { get; private set; }

   /// <summary>
   /// Indicates the level of the last candy merged.
   /// </summary>
   public static int CandyLevelLastMerge { get; private set; }

   /// <summary>
   /// Indicates the length of the current merge combo, or zero otherwise.
   /// </summary>
   public static int ComboLength { get; private set; }

   /// <summary>
   /// Tells whether or not the player has unlocked candy merge combos.
   /// </summary>
   public static bool IsMergeComboUnlocked
   { get { return PlayerManager.Level >= Data.m_player_level_requirement_merge_combo; } }

   /// <summary>
   /// The highest merge candy level currently available.
   /// </summary>
   public static int MaxMergeLevelAvailable
   {
      // Capped by the number of candy definitions; otherwise each socket past the first allows one
      // level above the highest unlocked. Example: 6 sockets with level 3 unlocked gives 6 + 3 - 1
      // = 8.
      get {
         return Mathf.Min(
            CandyManager.NumCandyDefinitions,
            NumSockets + CandyManager.get_max_level_unlocked() - 1);
      }
   }

   /// <summary>
   /// Indicates the total number of sockets found on the board.
   /// </summary>
   public static int NumSockets
   {
      get {
         // Falls back to MIN_BOARD_SOCKETS when nothing has been saved yet, so a fresh board
         // starts with 4 sockets.
         return SaveSystem.get_int(SAVE_KEY_SOCKET_COUNT, MIN_BOARD_SOCKETS);
      }

      private set {
         SaveSystem.set_int(SAVE_KEY_SOCKET_COUNT, value);
      }
   }

   /// <summary>
   /// The player level required to unlock merge combo.
   /// </summary>
   public static int PlayerLevelRequirementMergeCombo
   { get { return Data.m_player_level_requirement_merge_combo; } }

   /// <summary>
   /// Indicates the number of starting candy sockets.
   /// </summary>
   public static int SocketCountInitial
   {
      get { return ABVariables.CANDY_MERGE_SOCKET_COUNT_INITIAL.Value; }
   }

   /// <summary>
   /// Indicates the time when the app was paused.
   /// </summary>
   public static double TimePaused
   {
      get {
         // With nothing saved, this returns the current time, so the offline gap on the first
         // unpause comes out as zero.
         return SaveSystem.get_double(SAVE_KEY_TIME_PAUSED, Main.CurrentTime);
      }

      set {
         // The stored pause time only moves forward: a value earlier than the current time or the
         // stored time is ignored.
         if (value < Main.CurrentTime || value < TimePaused)
            return;

         SaveSystem.set_double(SAVE_KEY_TIME_PAUSED, value);
      }
   }

   /// <summary>
   /// Sets up the board manager.
   /// </summary>
   public static void setup()
   {
      // Listen for events.
      add_listeners();

      // Patch save data.
      patch();

      // Add initial sockets, if applicable.
      int socket_count_initial = SocketCountInitial;

      // The initial count only ever raises the saved count, so a player who already earned more
      // sockets keeps them.
      if (socket_count_initial > NumSockets) {
         NumSockets = socket_count_initial;
      }

      // Create sockets.
      s_sockets = new List<BoardSocket>(NumSockets);

      // Each socket takes at most one object: candy is checked first, then candy box, egg and egg
      // box. If saved data puts two objects on one index, only the first in that order is placed.
      for (int index = 0; index < NumSockets; ++index) {
         BoardSocket socket = new BoardSocket(index);
         s_sockets.Add(socket);

         Candy candy = CandyManager.get_candy_at_socket(index);

         if (candy != null) {
            socket.BoardObject = candy;
            continue;
         }

         CandyBox candy_box = CandyManager.get_candy_box_at_socket(index);

         if (candy_box != null) {
            socket.BoardObject = candy_box;
            continue;
         }

         Egg egg = EggManager.get_egg_at_socket(index);

         if (egg != null) {
            socket.BoardObject = egg;
            continue;
         }

         EggBox egg_box = EggManager.get_egg_box_at_socket(index);

         if (egg_box != null) {
            socket.BoardObject = egg_box;
            continue;
         }
      }

      // Set only after every socket has been rebuilt from save data.
      QueuedCandy.IsPatchComplete = true;
   }

   /// <summary>
   /// Adds the given number of sockets to the board.
   /// </summary>
   public static void add_sockets(int amount)
   {
      // Caps the board at MAX_BOARD_SOCKETS. If the board is full, or amount is zero or negative,
      // nothing is added and no event fires.
      int addable_count = MAX_BOARD_SOCKETS - s_sockets.Count;
      amount = Mathf.Min(amount, addable_count);

      if (amount < 1)
         return;

      for (int i = 0; i < amount; ++i) {
         // New sockets take the next index, which keeps Index equal to the position in the list;
         // saved SocketIndex values depend on that.
         s_sockets.Add(new BoardSocket(s_sockets.Count));
      }

      NumSockets = s_sockets.Count;

      if (on_board_socket_count_changed_event != null)
         on_board_socket_count_changed_event();
   }

   /// <summary>
   /// Consumes the given candy and frees up its managed board socket.
   /// </summary>
   public static bool consume(Candy candy)
   {
      if (candy == null)
         return false;

      BoardSocket socket = get_socket(candy);

      if (socket == null)
         return false;

      // The candy is destroyed before the event fires, so listeners receive an object that is
      // already destroyed.
      CandyManager.destroy(candy);

      socket.clear();

      if (on_candy_consumed_event != null)
         on_candy_consumed_event(socket, candy);

      return true;
   }

   /// <summary>
   /// Consumes the given egg and frees up its managed board socket.
   /// </summary>
   public static bool consume(Egg egg, HabitatType habitat_type = HabitatType.Invalid)
   {
      if (egg == null)
         return false;

      BoardSocket socket = get_socket(egg);

      if (socket == null)
         return false;

      // When a habitat is given, the egg is only taken off the board and is not destroyed.
      if (habitat_type == HabitatType.Invalid) {
         EggManager.destroy(egg);
      }

      socket.clear();

      if (on_egg_consumed_event != null)
         on_egg_consumed_event(socket, egg);

      return true;
   }

   public static void create_candy_box(CandyDefinition definition, int amount, CandySource source)
   {
      for (int i = 0; i < amount; ++i) {
         create_candy_box(definition, source);
      }
   }

   /// <summary>
   /// Creates a new candy box.
   /// </summary>
   public static CandyBox create_candy_box(CandySource source)
   { return create_candy_box(null, source); }

   /// <summary>
   /// Creates a new candy box, and places it in a random empty socket.
   /// </summary>
   public static CandyBox create_candy_box(CandyDefinition definition, CandySource source)
   {
      BoardSocket socket = get_empty_socket();
      return create_candy_box(socket, definition, source);
   }

   /// <summary>
   /// Creates a new candy box, and places it in the given socket;
   /// queues a candy box if no socket specified.
   /// </summary>
   public static CandyBox create_candy_box(BoardSocket socket, CandyDefinition definition, CandySource source)
   {
      // Without a free socket the box goes to the queue rather than the board, and callers get
      // null back.
      if (socket == null) {
         QueueManager.enqueue(definition, source);
         return null;
      }

      CandyBox candy_box = CandyManager.create_candy_box(definition, source);
      socket.BoardObject = candy_box;

      if (on_candy_box_created_event != null)
         on_candy_box_created_event(socket, candy_box);

      return candy_box;
   }

   public static void create_egg_box(EggDefinition definition, int amount, EggSource source)
   {
      for (int i = 0; i < amount; ++i) {
         create_egg_box(definition, source);
      }
   }

   /// <summary>
   /// Creates a new egg box.
   /// </summary>
   public static EggBox create_egg_box(EggSource source)
   { return create_egg_box(EggManager.get_definition(source), source); }

   /// <summary>
   /// Creates a new egg box, and places it in a random empty socket.
   /// </summary>
   public static EggBox create_egg_box(EggDefinition definition, EggSource source)
   {
      if (definition == null)
         return null;

      // Egg boxes are never queued while a candy or candy box can be cleared away: the lowest
      // candy is pushed into the queue first to make room.
      free_up_socket();
      BoardSocket socket = get_empty_socket();
      return create_egg_box(socket, definition, source);
   }

   /// <summary>
   /// Creates a new egg box, and places it in the given socket;
   /// queues a egg box if no socket specified.
   /// </summary>
   public static EggBox create_egg_box(BoardSocket socket, EggDefinition definition, EggSource source)
   {
      if (definition == null)
         return null;

      if (socket == null) {
         QueueManager.enqueue(definition, source);
         return null;
      }

      EggBox egg_box = EggManager.create_egg_box(definition, source);
      socket.BoardObject = egg_box;

      if (on_egg_box_created_event != null)
         on_egg_box_created_event(socket, egg_box);

      return egg_box;
   }

   /// <summary>
   /// Finds the first object of the given type on the board.
   /// </summary>
   public static T find<T>(int start_index = 0) where T : BoardObject
   {
      // Scans forward from start_index, so a caller can continue a search past an earlier match.
      for (int index = start_index; index < s_sockets.Count; ++index) {
         BoardSocket socket = s_sockets[index];

         T board_object = socket.BoardObject as T;

         if (board_object != null) {
            return board_object;
         }
      }

      return null;
   }

   /// <summary>
   /// Finds a pair of candy, or null if no pair available.
   /// </summary>
   public static KeyValuePair<Candy, Candy> find_merge_pair()
   {
      for (int index_0 = 0; index_0 < s_sockets.Count; ++index_0) {
         BoardSocket socket_0 = s_sockets[index_0];
         Candy candy_0 = socket_0.BoardObject as Candy;

         if (candy_0 == null) {
            continue;
         }

         int index_1  = index_0 + 1;

         for (; index_1 < s_sockets.Count; ++index_1) {
            BoardSocket socket_1 = s_sockets[index_1];
            Candy candy_1 = socket_1.BoardObject as Candy;

            if (candy_1 == null) {
               continue;
            }

            // Returns the first same-level pair in socket order. Both members of the pair are null
            // when no pair is found.
            if (candy_0.Level == candy_1.Level) {
               return new KeyValuePair<Candy, Candy>(candy_0, candy_1);
            }
         }
      }

      return new KeyValuePair<Candy, Candy>(null, null);
   }

   /// <summary>
   /// Frees up a socket for player to use.
   /// </summary>
   public static void free_up_socket()
   {
      // Does nothing while any socket is empty.
      if (has_empty_socket())
         return;

      BoardSocket            socket      = null;
      Candy                  candy       = null;
      CandyBox               candy_box   = null;

      for (int index = 0; index < s_sockets.Count; ++index) {
         Candy candy_in_socket = s_sockets[index].BoardObject as Candy;

         if (candy_in_socket == null) {
            continue;
         }

         // The strict less-than keeps the earliest socket when several candies share the lowest
         // level.
         if (candy == null || candy_in_socket.Level < candy.Level) {
            candy = candy_in_socket;
            socket = s_sockets[index];
         }
      }

      // Candy boxes are only considered when the board holds no candy at all.
      for (int index = 0; index < s_sockets.Count && socket == null; ++index) {
         CandyBox candy_box_in_socket = s_sockets[index].BoardObject as CandyBox;

         if (candy_box_in_socket == null) {
            continue;
         }

         candy_box = candy_box_in_socket;
         socket = s_sockets[index];
      }

      if (socket == null) {
         return;
      }

      if (candy_box != null) {
         // The box is opened first so its definition can be queued as a candy. open_candy_box has
         // already destroyed the box, which makes the second destroy below act on an
         // already-destroyed box.
         candy = open_candy_box(candy_box, OpenType.Auto);
      }

      CandyDefinition def = candy != null ? candy.Definition : null;

      if (def == null) {
         return;
      }

      CandyManager.destroy(candy);
      CandyManager.destroy(candy_box);

      // The removed item is queued rather than lost, so it can return to the board later.
      QueueManager.enqueue(def, CandySource.Enqueue);

      socket.clear();

      if (on_board_socket_free_up_event != null) {
         on_board_socket_free_up_event(socket);
      }
   }

   /// <summary>
   /// Gets the first candy found on the board.
   /// </summary>
   public static Candy get_candy()
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Candy candy = s_sockets[index].BoardObject as Candy;

         if (candy != null) {
            return candy;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first candy found from the given source.
   /// </summary>
   public static Candy get_candy(CandySource source)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Candy candy = s_sockets[index].BoardObject as Candy;

         if (candy != null && candy.CandySource == source) {
            return candy;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first candy found of the given type.
   /// </summary>
   public static Candy get_candy(CandyType candy_type)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Candy candy = s_sockets[index].BoardObject as Candy;

         if (candy != null && candy.CandyType == candy_type) {
            return candy;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first candy box found from the given source.
   /// </summary>
   public static CandyBox get_candy_box(CandySource source)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         CandyBox candy_box = s_sockets[index].BoardObject as CandyBox;

         if (candy_box != null && candy_box.CandySource == source) {
            return candy_box;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first candy box found of the given type.
   /// </summary>
   public static CandyBox get_candy_box(CandyType candy_type)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         CandyBox candy_box = s_sockets[index].BoardObject as CandyBox;

         if (candy_box != null && candy_box.CandyType == candy_type) {
            return candy_box;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the currently active combo bonus.
   /// </summary>
   public static double get_combo_bonus()
   { return get_combo_bonus(ComboLength); }

   /// <summary>
   /// Gets a combo bonus for the given length of merge combo.
   /// </summary>
   public static double get_combo_bonus(int combo_length)
   {
      // Indexes are clamped to the configured table, so combos longer than the table reuse its
      // last entry.
      double result = Data.m_combo_bonus.clamped_value_or_default(combo_length);

      // Multipliers apply only when greater than 1, so a coefficient of 0 or 1 never shrinks the
      // bonus. Example: base 10 × lucky 1.5 × perk 1.2 = 18.
      if (s_combo_lucky_event_coefficient > 1) {
         result *= s_combo_lucky_event_coefficient;
      }

      double total_coeff = PerkManager.get_total_value(PerkType.MergeComboXP);

      if (total_coeff > 1) {
         result *= total_coeff;
      }

      // Floored, so fractional bonus points are dropped.
      return Math.Floor(result);
   }

   /// <summary>
   /// Gets the corresponding visual effect for burst, based on the given combo length.
   /// </summary>
   public static VisualEffectType get_combo_visual_effect_type_burst(int combo_length)
   {
      if (combo_length <= 1) {
         return VisualEffectType.Invalid;
      }

      switch (combo_length) {
      case 2:  return VisualEffectType.MergeCombo_02;
      case 3:  return VisualEffectType.MergeCombo_03;
      case 4:  return VisualEffectType.MergeCombo_04;
      case 5:  return VisualEffectType.MergeCombo_05;
      case 6:  return VisualEffectType.MergeCombo_06;
      case 7:  return VisualEffectType.MergeCombo_07;
      case 8:  return VisualEffectType.MergeCombo_08;
      case 9:  return VisualEffectType.MergeCombo_09;
      case 10: return VisualEffectType.MergeCombo_10;
      // Every combo of 11 or longer shares the top effect.
      default: return VisualEffectType.MergeCombo_11;
      }
   }

   /// <summary>
   /// Gets a random, usable socket.
   /// </summary>
   public static BoardSocket get_empty_socket()
   {
      // Sockets are weighted by their cached weight (1 when empty, 0 when filled), which the pick
      // caches first.
      return s_sockets.get_random_weighted_entry();
   }

   /// <summary>
   /// Gets the first egg found on the board.
   /// </summary>
   public static Egg get_egg()
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Egg egg = s_sockets[index].BoardObject as Egg;

         if (egg != null) {
            return egg;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first egg found from the given source.
   /// </summary>
   public static Egg get_egg(EggSource source)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Egg egg = s_sockets[index].BoardObject as Egg;

         if (egg != null && egg.EggSource == source) {
            return egg;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first egg found of the given type.
   /// </summary>
   public static Egg get_egg(EggType egg_type)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         Egg egg = s_sockets[index].BoardObject as Egg;

         if (egg != null && egg.EggType == egg_type) {
            return egg;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first egg box found from the given source.
   /// </summary>
   public static EggBox get_egg_box(EggSource source)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         EggBox egg_box = s_sockets[index].BoardObject as EggBox;

         if (egg_box != null && egg_box.EggSource == source) {
            return egg_box;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the first egg box found of the given type.
   /// </summary>
   public static EggBox get_egg_box(EggType egg_type)
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         EggBox egg_box = s_sockets[index].BoardObject as EggBox;

         if (egg_box != null && egg_box.EggType == egg_type) {
            return egg_box;
         }
      }

      return null;
   }

   /// <summary>
   /// Gets the number of open sockets on the board.
   /// </summary>
   public static int get_num_empty_sockets()
   {
      int count = 0;

      for (int i = 0; i < s_sockets.Count; ++i) {
         if (s_sockets[i].IsEmpty)
            ++count;
      }

      return count;
   }

   /// <summary>
   /// Gets the socket at the given managed index, if any.
   /// </summary>
   public static BoardSocket get_socket(int index)
   {
      return s_sockets.value_or_default(index);
   }

   /// <summary>
   /// Finds the board socket for the given board object.
   /// </summary>
   public static BoardSocket get_socket(BoardObject board_object)
   {
      for (int i = 0; i < s_sockets.Count; ++i) {
         BoardSocket socket = s_sockets[i];

         if (socket == null)
            continue;

         if (socket.BoardObject == board_object) {
            return socket;
         }
      }
      return null;
   }

   public static bool has_empty_socket()
   {
      for (int index = 0; index < s_sockets.Count; ++index) {
         BoardSocket socket = s_sockets[index];

         if (socket.IsEmpty) {
            return true;
         }
      }

      return false;
   }

   /// <summary>
   /// Determines whether or not the given candy is on the board and able to be consumed.
   /// </summary>
   public static bool is_consumable(Candy candy)
   {
      if (candy == null)
         return false;

      BoardSocket socket = get_socket(candy);

      if (socket == null)
         return false;

      return true;
   }

   /// <summary>
   /// Determine whether or not the given egg is on the board and able to be consumed.
   /// </summary>
   public static bool is_consumable(Egg egg)
   {
      if (egg == null)
         return false;

      BoardSocket socket = get_socket(egg);

      if (socket == null)
         return false;

      return true;
   }

   /// <summary>
   /// Moves the given object to the given sockets, swapping objects if applicable.
   /// </summary>
   public static void move_object(BoardObject object_source, BoardSocket socket_target)
   {
      if (object_source == null || socket_target == null)
         return;

      BoardSocket socket_source = get_socket(object_source);

      if (socket_source == null)
         return;

      if (socket_source == socket_target)
         return;

      // A merge between two matching candies takes priority over moving and ignores CanMove.
      if (merge_candy(socket_source, socket_target))
         return;

      if (!object_source.CanMove) {
         return;
      }

      // Check if swapping.
      BoardObject board_object = socket_target.BoardObject;

      // An object in the target socket that cannot move blocks the whole swap.
      if (board_object != null && !board_object.CanMove) {
         return;
      }

      // Clearing both sockets (for setting below) avoids issues with save data.
      socket_source.clear();
      socket_target.clear();

      if (object_source != null) {
         // The setter ignores null, so an empty target leaves the source socket cleared.
         socket_target.BoardObject = object_source;
      }

      if (board_object != null) {
         socket_source.BoardObject = board_object;
      }

      if (on_board_objects_swapped_event != null)
         on_board_objects_swapped_event(socket_source, socket_target);
   }

   /// <summary>
   /// Opens a candy box into a candy.
   /// </summary>
   public static Candy open_candy_box(CandyBox candy_box, OpenType open_type)
   {
      BoardSocket socket = get_socket(candy_box);

      if (socket == null)
         return null;

      // The candy is created from the box before the box is destroyed, because destroying clears
      // the box's definition.
      Candy candy = CandyManager.create_candy(candy_box);
      CandyManager.destroy(candy_box);

      socket.BoardObject = candy;

      if (on_candy_box_opened_event != null)
         on_candy_box_opened_event(socket, candy_box, candy, open_type);

      return candy;
   }

   /// <summary>
   /// Opens an egg box into an egg.
   /// </summary>
   public static Egg open_egg_box(EggBox egg_box, OpenType open_type)
   {
      BoardSocket socket = get_socket(egg_box);

      if (socket == null)
         return null;

      Egg egg = EggManager.create_egg(egg_box);
      EggManager.destroy(egg_box);

      socket.BoardObject = egg;

      if (on_egg_box_opened_event != null)
         on_egg_box_opened_event(socket, egg_box, egg, open_type);

      return egg;
   }

   //====================================================================================

#region BaseManager

   //--------------------------------------------------
   // on_stop_all_coroutines

   public override void on_stop_all_coroutines()
   {
      base.on_stop_all_coroutines();
      // The stopped combo coroutine would otherwise leave a stale handle behind. The combo
      // counters are left as they are.
      s_coroutine_combo = null;
   }

#endregion

   //====================================================================================

   /// <summary>
   /// Adds the required Candy listeners.
   /// </summary>
   private static void add_listeners()
   {
      // Removing first stops handlers from being attached twice if setup runs again.
      remove_listeners();

      CandyManager.on_candy_sold_event            += on_candy_sold_listener;
      EggManager.on_egg_donation_event            += on_egg_donation_listener;
      Main.on_main_pause_event                    += on_main_pause_listener;
      Main.on_main_unpause_event                  += on_main_unpause_listener;
      PerkManager.on_perk_activated_event         += on_perk_activated_listener;
   }

   /// <summary>
   /// Removes the required Candy listeners.
   /// </summary>
   private static void remove_listeners()
   {
      CandyManager.on_candy_sold_event            -= on_candy_sold_listener;
      EggManager.on_egg_donation_event            -= on_egg_donation_listener;
      Main.on_main_pause_event                    -= on_main_pause_listener;
      Main.on_main_unpause_event                  -= on_main_unpause_listener;
      PerkManager.on_perk_activated_event         -= on_perk_activated_listener;
   }

   /// <summary>
   /// Attempts to merge candy in the given sockets.
   /// </summary>
   private static bool merge_candy(BoardSocket socket_source, BoardSocket socket_target)
   {
      Candy candy_0 = socket_source.BoardObject as Candy;
      Candy candy_1 = socket_target.BoardObject as Candy;

      if (candy_0 == null || candy_1 == null || candy_0.Level != candy_1.Level)
         return false;

      // Check if either candy's merge is disabled.
      if (!candy_0.CanMerge ||
          !candy_1.CanMerge)
      {
         return false;
      }

      int level_before = candy_0.Level;
      int level_after = level_before + 1;
      // Compared before the new candy is created, in case creating it raises the level reached.
      bool is_new_level_reached = (level_after > CandyManager.CandyLevelReached);

      // Create.
      Candy candy_new = CandyManager.create_candy(level_after, CandySource.Merge);

      if (candy_new == null)
         return false;

      // Record the merge.
      CandyLevelLastMerge = level_after;

      // Continue the combo, if applicable.
      process_combo(socket_target, level_after);

      // Destroy the merged candy.
      // (this has to go after combo check because destruction will invalidate)
      CandyManager.destroy(candy_0);
      CandyManager.destroy(candy_1);

      // Null needs to be set here for save progress to record correctly.
      socket_source.clear();
      // The object setter ignores null, so clear() is the only way to empty a socket.
      socket_target.clear();

      // Assign the newly created candy.
      socket_target.BoardObject = candy_new;

      if (on_candy_merged_event != null)
         on_candy_merged_event(new CandyMergeData{ 
            CandyNew = candy_new,
            CandySource = candy_0,
            CandyTarget = candy_1,
            ComboLength = ComboLength,
            IsNewLevelReached = is_new_level_reached,
            LevelAfter = level_after,
            LevelBefore = level_before,
            LuckyEventCoefficient = s_combo_lucky_event_coefficient,
            SocketSource = socket_source,
            SocketTarget = socket_target });

      return true;
   }

   /// <summary>
   /// Patches data to the latest standard.
   /// </summary>
   private static void patch()
   {
      // Patch number of individual sockets.
      SaveSystem.patch_int("Merge::SocketCount", SAVE_KEY_SOCKET_COUNT, SavePatchType.CopyOld);
      // Old keys are copied into the current ones so that older saves keep their socket count and
      // pause time.
      SaveSystem.patch_double("Merge::TimePaused", SAVE_KEY_TIME_PAUSED, SavePatchType.CopyOld);
   }

   /// <summary>
   /// Processes the merge combo system.
   /// </summary>
   private static void process_combo(BoardSocket socket, int level)
   {
      if (IsMergeComboUnlocked) {
         // Restarting the coroutine on every merge resets the 3-second timeout while keeping the
         // counts gathered so far.
         start_coroutine(combo_coroutine(socket, level), ref s_coroutine_combo);
      }
   }

   /// <summary>
   /// Handles the candy sold event.
   /// </summary>
   private static void on_candy_sold_listener(Candy candy, CurrencyDelta currency_delta)
   {
      consume(candy);
   }

   /// <summary>
   /// Handles egg donation.
   /// </summary>
   private static void on_egg_donation_listener(Egg egg)
   {
      consume(egg);
   }

   /// <summary>
   /// Records the time of the pause.
   /// </summary>
   private static void on_main_pause_listener()
   {
      TimePaused = Main.CurrentTime;
   }

   /// <summary>
   /// Processes candy logic on unpause.
   /// </summary>
   private static void on_main_unpause_listener()
   {
      if (!CandyManager.IsRandomCandyUnlocked)
         return;

      // The gap counts whole intervals only. Example: 950 seconds away with a 300-second interval
      // gives 3 boxes.
      double time_paused_total = Main.CurrentTime - TimePaused;
      double interval = ABVariables.CANDY_SPAWN_OFFLINE_INTERVAL.Value;
      int candy_count = 0;

      // An interval of zero or less spawns nothing and avoids dividing by zero.
      if (interval > 0)
         candy_count = (int)(time_paused_total / interval);

      // Stops early once the board is full. Any remaining offline boxes are dropped rather than
      // queued.
      for (int i = 0; i < candy_count && has_empty_socket(); ++i) {
         create_candy_box(CandySource.Offline);
      }
   }

   /// <summary>
   /// Handles the perk activated event.
   /// </summary>
   private static void on_perk_activated_listener(PerkDefinition definition)
   {
      if (definition == null || definition.PerkType != PerkType.BoardSocket)
         return;

      add_sockets(MathHelperZoo.to_int(definition.Value));
   }

   /// <summary>
   /// A coroutine which handles combo logic and timeout delegation.
   /// </summary>
   private static System.Collections.IEnumerator combo_coroutine(BoardSocket socket, int level)
   {
      ComboLength++;

      // The lucky coefficient is fixed by the first merge of a combo and then stays the same until
      // the combo ends.
      if (s_combo_lucky_event_coefficient < 1) {
         s_combo_lucky_event_coefficient = LuckyEventManager.get_coefficient(LuckyEventType.MergeComboXP);
      }

      if (level > CandyLevelHighestInCombo) {
         CandyLevelHighestInCombo = level;
      }

      // A new merge stops and restarts this coroutine before the wait ends, so the code below runs
      // only after 3 seconds without a merge.
      yield return TimeHelper.get_yield(COMBO_TIMEOUT);

      int combo_length = ComboLength;
      int highest_level = CandyLevelHighestInCombo;
      // Read before the counters are reset, since the bonus depends on the lucky coefficient.
      double combo_bonus = get_combo_bonus(combo_length);
      ComboLength = 0;
      CandyLevelHighestInCombo = 0;
      s_combo_lucky_event_coefficient = 0;

      // A single merge only resets the combo state. No event fires for it.
      if (combo_length < MIN_COMBO) {
         s_coroutine_combo = null;
         yield break;
      }

      // Deliver combo bonus.
      if (on_merge_combo_ended_event != null)
         on_merge_combo_ended_event(socket, combo_length, combo_bonus, highest_level);

      s_coroutine_combo = null;
   }
}
