/*
 * Tracks tutorial progress as one saved boolean per tutorial type and decides when tutorials and
 * hint widgets may appear. setup subscribes to gameplay and UI events, applies unlocks from saved
 * progress and starts a heartbeat coroutine. Tutorial classes listen to the heartbeat events and
 * call show or show_helper, which allow at most one tutorial and one hint at a time. Almost every
 * subscribed event restarts a shared repeatable cooldown, so the repeatable heartbeat only fires
 * after a quiet spell while the UI is not busy. Dismissing the current non-repeatable tutorial
 * marks it complete, reapplies unlocks and raises the completion event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class TutorialManager : ManagerSingleton<TutorialManager>
{
	/// <summary>
	/// Prepended to the type's cached string to form each tutorial's save key; the result is cached
	/// per type in s_save_keys.
	/// </summary>
	private const string SAVE_KEY_TUTORIAL_PREFIX = "TutorialManager::";
	/// <summary>
	/// Characters dropped from the end of a tutorial's type string in skip_tutorial_chain, so a
	/// name ending in a two-digit step number leaves just the chain prefix.
	/// </summary>
	private const int SUFFIX_LENGTH = 2;
	/// <summary>
	/// Window after a popup shows or is dismissed during which is_ui_busy still reports busy.
	/// </summary>
	public const float POPUP_BUFFER = 0.5f;

	/// <summary>
	/// Raised by the heartbeat coroutine after every wait, whatever the UI state.
	/// </summary>
	public static event Action on_tutorial_heartbeat_event = null;
	/// <summary>
	/// Raised only when the repeatable cooldown has ended, the UI is not busy and the map is idle;
	/// repeatable tutorials such as TutorialMerge_00 subscribe here.
	/// </summary>
	public static event Action on_tutorial_repeatable_heartbeat_event = null;
	/// <summary>
	/// Passes the tutorial instance (null when raised from skip), its type and how it completed.
	/// </summary>
	public static event Action<TutorialBase, Type, CompletionType> on_tutorial_complete_event = null;

	[SerializeField] private double m_cooldown_repeatable_duration_multiplier;
	[SerializeField] private double m_cooldown_repeatable_duration_max;
	[SerializeField] private int m_player_level_requirement_helper;
	[SerializeField] private Transform m_helpers_root;
	[SerializeField] private Transform m_tutorials_root;

	/// <summary>
	/// Caches get_chain_name results so the substring work runs once per type.
	/// </summary>
	private static Dictionary<Type, string> s_chain_names = new Dictionary<Type, string>(100);
	/// <summary>
	/// Created in setup and restarted by every subscribed listener except the cloud-save one.
	/// </summary>
	private static CooldownVolatile s_cooldown_repeatable = null;
	private static Coroutine s_coroutine_heartbeat = null;
	/// <summary>
	/// The single hint widget allowed at a time; cleared only when that same widget reports its
	/// dismissal.
	/// </summary>
	private static WidgetHint s_current_hint = null;
	/// <summary>
	/// The single tutorial allowed at a time; cleared only when that same tutorial reports its
	/// dismissal.
	/// </summary>
	private static TutorialBase s_current_tutorial = null;
	private static Dictionary<Type, string> s_save_keys = new Dictionary<Type, string>(100);
	/// <summary>
	/// Game time at which a tutorial whose class name ends in 00 was last shown, keyed by its type.
	/// </summary>
	private static Dictionary<Type, double> s_time_chain_start = new Dictionary<Type, double>(100);
	/// <summary>
	/// Types in this set are not saved as complete on dismissal; skip and toggle_all_tutorials
	/// remove types from it.
	/// </summary>
	private static HashSet<Type> s_tutorials_repeatable = new HashSet<Type>();
	public static double CooldownRepeatableDuration
	{
		// Grows linearly with player level and is capped: with multiplier 2 and max 8, level 3
		// gives 6 and level 5 gives min(10, 8) = 8.
		get { return Math.Min(PlayerManager.Level * Data.m_cooldown_repeatable_duration_multiplier, Data.m_cooldown_repeatable_duration_max); }
	}
	public static bool IsUnlockedHelper
	{
		get { return PlayerManager.Level >= Data.m_player_level_requirement_helper; }
	}
	public static int PlayerLevelRequirementHelper
	{
		get { return Data.m_player_level_requirement_helper; }
	}
	public static double SecondsRemaining
	{
		// Tutorial cooldown minus the time since the last tutorial dismissal, clamped at zero: a
		// cooldown of 30 with 10 elapsed leaves 20, and with 40 elapsed leaves 0.
		get { return Math.Max(0.0, ABVariables.TUTORIAL_COOLDOWN.Value - (Time.time - UIBase.get_time_dismiss<TutorialBase>())); }
	}
	public static double SecondsRemainingCooldownRepeatable
	{
		// Zero before setup has created the cooldown.
		get { return (s_cooldown_repeatable != null) ? s_cooldown_repeatable.SecondsRemaining : 0.0; }
	}

	/// <summary>
	/// Listeners are attached before anything can be shown, then unlocks are applied from saved
	/// progress. Creating the cooldown after starting the coroutine works because the coroutine
	/// waits before it first reads the cooldown.
	/// </summary>
	public static void setup()
	{
		add_listeners();

		UIPrefabReferences.register_tutorials();
		unlock_systems();

		start_coroutine(heartbeat_coroutine(), ref s_coroutine_heartbeat);

		s_cooldown_repeatable = new CooldownVolatile();
	}

	public static TutorialBase get_active()
	{
		// A tombstoned current tutorial is reported as none here, though is_any_active still
		// counts it.
		if (TutorialManager.s_current_tutorial == null || TutorialManager.s_current_tutorial.IsTombstoned)
		{
			return null;
		}

		return TutorialManager.s_current_tutorial;
	}

	public static string get_chain_name(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return string.Empty;
		}

		return get_chain_name(tutorial.GetType());
	}

	public static string get_chain_name(Type type)
	{
		if (type == null)
		{
			return string.Empty;
		}

		string chain_name = string.Empty;

		// Takes the type's cached string up to its first underscore, so Abc_01 gives Abc; the
		// string must contain an underscore for Substring to succeed.
		if (!s_chain_names.TryGetValue(type, out chain_name))
		{
			string name = StringCache.get_string(type);
			chain_name = name.Substring(0, name.IndexOf("_"));
			s_chain_names[type] = chain_name;
		}

		return chain_name;
	}

	public static string get_chain_name<T>() where T: TutorialBase
	{
		return get_chain_name(typeof(T));
	}

	public static bool is_active(Type type)
	{
		// Exact type match only; is_active<T> also accepts subclasses of T.
		return (s_current_tutorial != null && s_current_tutorial.GetType() == type);
	}

	public static bool is_active<T>() where T: TutorialBase
	{
		// The as cast succeeds for T and for any subclass of T.
		return (s_current_tutorial as T) != null;
	}

	public static bool is_any_active()
	{
		return s_current_tutorial != null;
	}

	public static bool is_complete(TutorialBase tutorial)
	{
		return is_complete(tutorial.GetType());
	}

	public static bool is_complete(Type type)
	{
		return SaveSystem.get_bool(get_save_key(type));
	}

	public static bool is_complete<T, U>() where T: TutorialBase where U: TutorialBase
	{
		// While prerequisite U is incomplete, T counts as incomplete and its saved flag is also
		// written back to false, so a T completed out of order is undone.
		if (!is_complete<U>())
		{
			SaveSystem.set_bool(get_save_key<T>(), false);
			return false;
		}
		else
		{
			return is_complete<T>();
		}
	}

	public static bool is_complete<T>() where T: TutorialBase
	{
		return SaveSystem.get_bool(get_save_key<T>());
	}

	public static bool is_helper_active()
	{
		return s_current_hint != null;
	}

	public static bool is_on_cooldown()
	{
		// True while less than the tutorial cooldown has passed since the last tutorial dismissal.
		return Main.SecondsInGame - UIBase.get_time_dismiss_tutorial() < ABVariables.TUTORIAL_COOLDOWN.Value;
	}

	/// <summary>
	/// Returns true at the first blocking condition found: paused or waiting for a save, input in
	/// progress, popups, screens or the map changing, a lucky event running, another tutorial or
	/// popup up or pending, or still within POPUP_BUFFER of a popup showing or closing.
	/// </summary>
	public static bool is_ui_busy()
	{
		if (Main.IsPaused || Main.IsWaitingForSave)
		{
			return true;
		}

		if (UICamera.CountInputSources() > 0)
		{
			return true;
		}

		if (PopupManager.is_any_transitioning() || ScreenManager.is_any_transitioning())
		{
			return true;
		}

		if (UIManager.IsWaitingForMap)
		{
			return true;
		}

		if (LuckyEventManager.ActiveSecondsRemaining > 0.0)
		{
			return true;
		}

		if (WidgetCandy.Current != null && WorldObjectAnimal.Current != null)
		{
			return true;
		}

		if (is_any_active() || PopupManager.is_any_active() || PopupWelcomeBack.IsPending || ScreenPlayerLevelUp.IsPending)
		{
			return true;
		}

		// With POPUP_BUFFER 0.5, a popup dismissed at 10.0 keeps the UI busy until 10.5.
		if (Main.SecondsInGame - UIBase.get_time_show_popup() < POPUP_BUFFER || Main.SecondsInGame - UIBase.get_time_dismiss_popup() < POPUP_BUFFER)
		{
			return true;
		}

		if (HUD.Bottom.is_idle<WidgetGameMenu>() || HUD.Bottom.is_transitioning<WidgetGameMenu>())
		{
			return true;
		}

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();

		if (screen_map != null && screen_map.IsScrollableDirty)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Types added here are not saved as complete when dismissed, and reset does not call their
	/// register method again.
	/// </summary>
	public static void register_repeatable<T>() where T: TutorialBase
	{
		s_tutorials_repeatable.Add(typeof(T));
	}

	/// <summary>
	/// Does nothing for tutorials not yet complete. Otherwise it clears the saved flag and
	/// reapplies unlocks, which only ever switch systems on.
	/// </summary>
	public static void reset<T>() where T: TutorialBase
	{
		if (!is_complete<T>())
		{
			return;
		}

		SaveSystem.set_bool(get_save_key<T>(), false);
		unlock_systems();

		System.Type type_tutorial = typeof(T);

		if (s_tutorials_repeatable.Contains(type_tutorial))
		{
			return;
		}

		// Non-repeatable tutorials are re-registered through a public static parameterless method
		// named register, if the type has one. Types still in the repeatable set are skipped; for
		// TutorialMerge_00 a second register call would subscribe its heartbeat listener again.
		MethodInfo method_info = type_tutorial.GetMethod("register");

		if (method_info != null)
		{
			method_info.Invoke(null, null);
		}
	}

	public static void show<T>() where T: TutorialBase
	{
		// Only one tutorial can be current; a request while another is up is dropped, not queued.
		if (s_current_tutorial != null)
		{
			return;
		}

		if (is_complete<T>())
		{
			return;
		}

		// Assigned before the null check, so a failed instantiation leaves the current slot null
		// again.
		s_current_tutorial = UIPrefabReferences.instantiate<T>();

		if (s_current_tutorial == null)
		{
			return;
		}

		UIHelper.set_parent(s_current_tutorial, Data.m_tutorials_root);

		s_current_tutorial.show(UISource.TutorialManager);
	}

	/// <summary>
	/// Same one-at-a-time and completion checks as show, applied to hint widget W but keyed on
	/// tutorial T's completion; nothing here marks T complete when the hint closes.
	/// </summary>
	public static void show_helper<T, W>() where T: TutorialBase where W: WidgetHint
	{
		if (TutorialManager.s_current_hint != null)
		{
			return;
		}

		if (TutorialManager.is_complete<T>())
		{
			return;
		}

		TutorialManager.s_current_hint = ResourceManager.create<W>(UIPrefabReferences.get_resource_id<W>(), Data.m_helpers_root);

		if (TutorialManager.s_current_hint == null)
		{
			return;
		}

		TutorialManager.s_current_hint.show(false);
	}

	/// <summary>
	/// Marks T complete without showing it and removes it from the repeatable set so it stays
	/// finished. It then reapplies unlocks and raises the completion event with a null tutorial and
	/// CompletionType.Skip.
	/// </summary>
	public static void skip<T>() where T: TutorialBase
	{
		if (TutorialManager.is_complete<T>())
		{
			return;
		}

		Type type_tutorial = typeof(T);
		string save_key = get_save_key(type_tutorial);

		SaveSystem.set_bool(save_key, true);
		s_tutorials_repeatable.Remove(type_tutorial);
		unlock_systems();

		if (on_tutorial_complete_event != null)
		{
			on_tutorial_complete_event(null, type_tutorial, CompletionType.Skip);
		}
	}

	public static void skip_tutorial_chain<T>() where T: TutorialBase
	{
		// With SUFFIX_LENGTH 2, a type string Abc_03 becomes the prefix Abc_, so every tutorial
		// type whose string starts with Abc_ is marked complete.
		string type_name = StringCache.get_string<T>();
		toggle_all_tutorials(true, type_name.Substring(0, type_name.Length - SUFFIX_LENGTH));
	}

	public static void navigate_backwards()
	{
		if (s_current_tutorial != null)
		{
			s_current_tutorial.navigate_backwards();
		}
	}

	private static void add_listeners()
	{
		// Removing first keeps a repeated setup from subscribing every handler twice.
		remove_listeners();

		Animal.on_animal_level_changed_event += on_animal_level_changed_listener;
		BoardManager.on_candy_merged_event += on_candy_merged_listener;
		CloudSaveHandler.on_cloud_save_load_begin_event += on_cloud_save_load_begin_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		ProductCandy.on_product_candy_purchased_event += on_product_candy_purchased_listener;
		ProductCandyUpgrade.on_product_candy_upgrade_purchased_event += on_product_candy_upgrade_purchased_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		WidgetGameMenu.on_widget_game_menu_dismiss_event += on_widget_game_menu_dismiss_listener;
		WidgetHint.on_widget_hint_dismiss_event += on_widget_hint_dismiss_listener;
		WidgetHint.on_widget_hint_show_event += on_widget_hint_show_listener;
	}

	private static void remove_listeners()
	{
		Animal.on_animal_level_changed_event -= on_animal_level_changed_listener;
		BoardManager.on_candy_merged_event -= on_candy_merged_listener;
		CloudSaveHandler.on_cloud_save_load_begin_event -= on_cloud_save_load_begin_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		ProductCandy.on_product_candy_purchased_event -= on_product_candy_purchased_listener;
		ProductCandyUpgrade.on_product_candy_upgrade_purchased_event -= on_product_candy_upgrade_purchased_listener;
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_show_event -= on_tutorial_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		WidgetGameMenu.on_widget_game_menu_dismiss_event -= on_widget_game_menu_dismiss_listener;
		WidgetHint.on_widget_hint_dismiss_event -= on_widget_hint_dismiss_listener;
		WidgetHint.on_widget_hint_show_event -= on_widget_hint_show_listener;
	}

	/// <summary>
	/// Only board objects that is_tutorial reports as tutorial-sourced have their restrictions
	/// lifted; all others keep theirs.
	/// </summary>
	private static void clear_restrictions_for_tutorial()
	{
		for (int i = 0; i < BoardManager.NumSockets; ++i)
		{
			BoardSocket board_socket = BoardManager.get_socket(i);

			if (board_socket == null)
			{
				continue;
			}

			BoardObject board_object = board_socket.BoardObject;

			if (board_object == null || !is_tutorial(board_object))
			{
				continue;
			}
			
			board_object.clear_restrictions();
		}
	}

	private static void complete_tutorial(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return;
		}

		Type type_tutorial = tutorial.GetType();
		string save_key = get_save_key(type_tutorial);

		// Already complete means no second unlock pass and no completion event.
		if (SaveSystem.get_bool(save_key))
		{
			return;
		}

		CompletionType completion_type = CompletionType.Default;

		SaveSystem.set_bool(save_key, true);
		unlock_systems();

		// Dismiss sources not listed keep CompletionType.Default.
		switch (tutorial.DismissSource)
		{
			case UISource.Invalid: completion_type = CompletionType.Invalid; break;
			case UISource.InvalidState: completion_type = CompletionType.Error; break;
			case UISource.NullReference: completion_type = CompletionType.Error; break;
			case UISource.TutorialSkip: completion_type = CompletionType.Skip; break;
		}

		if (on_tutorial_complete_event != null)
		{
			on_tutorial_complete_event(tutorial, type_tutorial, completion_type);
		}
	}

	private static string get_save_key(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return null;
		}

		return get_save_key(tutorial.GetType());
	}

	private static string get_save_key(Type type)
	{
		string save_key = null;

		// Built once per type and cached, so frequent is_complete calls do not rebuild strings.
		if (!s_save_keys.TryGetValue(type, out save_key))
		{
			save_key = SAVE_KEY_TUTORIAL_PREFIX + StringCache.get_string(type);
			s_save_keys[type] = save_key;
		}

		return save_key;
	}

	private static string get_save_key<T>() where T: TutorialBase
	{
		return get_save_key(typeof(T));
	}

	/// <summary>
	/// Only candies, candy boxes, eggs and egg boxes can count as tutorial objects, judged by their
	/// source enum; any other board object returns false.
	/// </summary>
	private static bool is_tutorial(BoardObject board_object)
	{
		if (board_object == null)
		{
			return false;
		}

		Candy candy = board_object as Candy;

		if (candy != null)
		{
			return EnumHelper.is_tutorial(candy.CandySource);
		}

		CandyBox candy_box = board_object as CandyBox;
		
		if (candy_box != null)
		{
			return EnumHelper.is_tutorial(candy_box.CandySource);
		}

		Egg egg = board_object as Egg;

		if (egg != null)
		{
			return EnumHelper.is_tutorial(egg.EggSource);
		}

		EggBox egg_box = board_object as EggBox;

		if (egg_box != null)
		{
			return EnumHelper.is_tutorial(egg_box.EggSource);
		}

		return false;
	}

	private static void start_cooldown_repeatable()
	{
		// Clearing first makes each triggering event restart the full duration instead of leaving
		// the earlier countdown running.
		if (s_cooldown_repeatable.IsActive)
		{
			s_cooldown_repeatable.clear();
		}

		s_cooldown_repeatable.start(CooldownRepeatableDuration);
	}

	/// <summary>
	/// Sets the completion flag to is_complete for every concrete TutorialBase subclass in
	/// TutorialBase's assembly whose type string starts with prefix. An empty prefix matches all
	/// types, and exclusion wins over prefix. Affected types also leave the repeatable set.
	/// </summary>
	private static void toggle_all_tutorials(bool is_complete, string prefix = "", string exclusion = "")
	{
		List<Type> tutorial_types = Assembly.GetAssembly(typeof(TutorialBase)).GetTypes()
			.Where(t => !t.IsAbstract && typeof(TutorialBase).IsAssignableFrom(t))
			.ToList();

		for (int i = 0; i < tutorial_types.Count; ++i)
		{
			Type type_tutorial = tutorial_types[i];
			string type_name = StringCache.get_string(type_tutorial);
			
			if (!string.IsNullOrEmpty(exclusion) && type_name.StartsWith(exclusion))
			{
				continue;
			}
			
			if (string.IsNullOrEmpty(prefix) || type_name.StartsWith(prefix))
			{
				SaveSystem.set_bool(get_save_key(type_tutorial), is_complete);
				s_tutorials_repeatable.Remove(type_tutorial);
			}
		}

		// The current tutorial is dismissed whatever its type; its dismiss listener then saves it
		// as complete unless it is repeatable.
		if (s_current_tutorial != null)
		{
			s_current_tutorial.dismiss(UISource.TutorialManager);
		}

		HUD.Bottom.toggle_board(true);
		WidgetGrandOpening.dismiss_widget();

		unlock_systems();
		clear_restrictions_for_tutorial();
	}

	/// <summary>
	/// Derives unlocked systems from saved completion flags. It only switches things on, so callers
	/// run it after any flag change, and systems already unlocked stay unlocked after a reset.
	/// Premium currency unlocks after TutorialAnimalGacha_02 or TutorialEgg_03, and the Toaster
	/// after TutorialEgg_09 or TutorialPerks_05.
	/// </summary>
	private static void unlock_systems()
	{
		// Enable AnimalManager
		if (is_complete<TutorialAnimalGacha_02>())
		{
			AnimalManager.IsCollectionUnlocked = true;
			HUDTop.set_unlocked(CurrencyType.Premium, true);
		}

		// Enable premium currency
		if (is_complete<TutorialEgg_03>())
		{
			HUDTop.set_unlocked(CurrencyType.Premium, true);
		}

		// Enable auto-open
		if (is_complete<TutorialEgg_09>())
		{
			EggBox.IsAutoOpen = true;
			Toaster.IsUnlocked = true;
			WidgetEggDonate.IsUnlocked = true;
		}

		// Enable Gold and Map
		if (is_complete<TutorialIntro_01>())
		{
			HUDTop.set_unlocked(CurrencyType.Soft, true);
			WidgetMapHabitatInfo.IsUnlocked = true;
			CandyBox.IsAutoOpen = true;
		}

		// Enable XP and Quick Buy
		if (is_complete<TutorialIntro_02>())
		{
			HUDTop.set_unlocked(CurrencyType.XP, true);

			ProductCandyQuickBuy.unlock();
			HUD.Bottom.refresh();
		}

		// Enable Saving, Candy Shop, and Perks
		if (is_complete<TutorialIntro_08>())
		{
			Main.IsSavingEnabled = true;
			WidgetCandySell.IsUnlocked = true;
			HUDTop.set_unlocked(CurrencyType.Perk, true);
		}

		// Enable Toaster
		if (is_complete<TutorialPerks_05>())
		{
			Toaster.IsUnlocked = true;
		}

		if (HUD.Top.IsIdle)
		{
			HUD.Top.refresh();
		}
	}

	private static IEnumerator heartbeat_coroutine()
	{
		bool is_infinite = true;

		while (is_infinite)
		{
			// The wait comes first, so neither heartbeat event fires during setup.
			yield return TimeHelper.WAIT_FOR_SECOND;

			if (on_tutorial_heartbeat_event != null)
			{
				on_tutorial_heartbeat_event();
			}

			// The plain heartbeat has already fired; only the repeatable one is held back by the
			// cooldown, the busy checks and a non-idle map.
			if (s_cooldown_repeatable.IsActive || is_ui_busy() || !ScreenMap.IsMapIdle)
			{
				continue;
			}

			if (on_tutorial_repeatable_heartbeat_event != null)
			{
				on_tutorial_repeatable_heartbeat_event();
			}
		}

		s_coroutine_heartbeat = null;
	}

	/// <summary>
	/// This and the other gameplay and UI listeners below restart the repeatable cooldown, so
	/// repeatable tutorials appear only after that long without any such activity.
	/// </summary>
	private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
	{
		start_cooldown_repeatable();
	}

	private static void on_candy_merged_listener(CandyMergeData data)
	{
		start_cooldown_repeatable();
	}

	private static void on_cloud_save_load_begin_listener()
	{
		if (s_current_tutorial != null)
		{
			s_current_tutorial.dismiss(UISource.TutorialManagerCloudSaveLoad);
		}
	}

	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		start_cooldown_repeatable();
	}

	private static void on_popup_show_listener(PopupBase popup)
	{
		start_cooldown_repeatable();
	}

	private static void on_product_candy_purchased_listener(ProductCandy product, CandyBox candy_box, ValidationBehavior vb)
	{
		start_cooldown_repeatable();
	}

	private static void on_product_candy_upgrade_purchased_listener(ProductCandyUpgrade product, ValidationBehavior vb)
	{
		start_cooldown_repeatable();
	}

	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		start_cooldown_repeatable();
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		start_cooldown_repeatable();
	}

	private static void on_tutorial_show_listener(TutorialBase tutorial)
	{
		start_cooldown_repeatable();

		if (tutorial == null)
		{
			return;
		}

		// Records a start time only for the first step of a chain, a class name ending in 00 such
		// as TutorialMerge_00.
		if (!tutorial.ClassName.EndsWith("00"))
		{
			return;
		}

		Type type = tutorial.GetType();
		s_time_chain_start[type] = Main.SecondsInGame;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		start_cooldown_repeatable();

		if (tutorial == null)
		{
			return;
		}

		// Only the current tutorial is completed and cleared; any other dismissed instance is
		// ignored.
		if (TutorialManager.s_current_tutorial != tutorial)
		{
			return;
		}

		// Repeatable tutorials are cleared without being saved as complete, so they can show
		// again.
		if (!s_tutorials_repeatable.Contains(tutorial.Type))
		{
			complete_tutorial(tutorial);
		}

		TutorialManager.s_current_tutorial = null;
	}

	private static void on_widget_game_menu_dismiss_listener()
	{
		start_cooldown_repeatable();
	}

	private static void on_widget_hint_dismiss_listener(WidgetHint helper)
	{
		start_cooldown_repeatable();

		if (helper == null)
		{
			return;
		}

		// Only the tracked hint frees the slot; other hints closing leave show_helper blocked
		// while one is tracked.
		if (TutorialManager.s_current_hint != helper)
		{
			return;
		}

		TutorialManager.s_current_hint = null;
	}

	private static void on_widget_hint_show_listener(WidgetHint helper)
	{
		start_cooldown_repeatable();
	}
}
