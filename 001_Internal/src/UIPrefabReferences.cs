/*
 * Maps UI component types to prefab resource ids that are set in the inspector, and creates prefab
 * instances when asked for a component type. When the singleton wakes, build_dictionary copies
 * every serialized ResourceID into the static s_prefab_mappings, keyed by component type.
 * instantiate, get_resource_id and register_tutorials all read that static map, so none of them
 * may run before an instance has woken. register_tutorials walks a fixed priority list and then
 * every mapped key. For each type derived from TutorialBase it invokes a public method named
 * "register" through reflection, and it remembers which types it has invoked so each runs once per
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The mapping and the lookup state are static, so callers use the static methods and never need
/// the instance. The instance only supplies its serialized fields and its Awake. If a second
/// instance wakes, its build_dictionary replaces the whole map with that instance's field values.
/// </summary>
public class UIPrefabReferences : ManagerSingleton<UIPrefabReferences> {
	/// <summary>
	/// register_tutorial passes this name to Type.GetMethod, which matches only public methods with
	/// exactly this case-sensitive name. The method is then invoked with no target and no
	/// arguments, so it must be static and parameterless to be called. GetMethod throws
	/// AmbiguousMatchException if a tutorial type declares overloads of this name.
	/// </summary>
	static string METHOD_NAME_REGISTER = "register";
	/// <summary>
	/// register_tutorial tests against this type with IsSubclassOf, which is false for the type
	/// itself. So TutorialBase is never registered, only its strict subclasses are, and mapped
	/// popups, screens and widgets fail the test and are skipped.
	/// </summary>
	static readonly Type TYPE_OF_TUTORIAL = typeof(TutorialBase);
	/// <summary>
	/// These five tutorial types have register invoked first, in this order. The rest follow the
	/// enumeration order of s_prefab_mappings, which Dictionary does not promise to match insertion
	/// order. Each entry here is also a mapping key, and its second visit is skipped because it is
	/// already marked. A type added here that does not derive from TutorialBase is ignored without
	/// error.
	/// </summary>
	static readonly List<Type> TUTORIAL_PRIORITY = new List<Type>() { typeof(TutorialIntro_00), typeof(TutorialFeed_00), typeof(TutorialMerge_00), typeof(TutorialQuickBuy_00), typeof(TutorialIncubate_00) };

#region fields.
	#region constant.
	#endregion

	#region exposed.
	/// <summary>
	/// Each serialized ResourceID is set in the inspector and starts as null, and build_dictionary
	/// pairs it with exactly one component type. A field left unassigned is still added to the map
	/// as null, so get_resource_id returns null for it just as for an unmapped type. m_debug_menu
	/// pairs with DebugMenu, the last entry added.
	/// </summary>
	[SerializeField]
	ResourceID m_debug_menu = null;
	/// <summary>
	/// The flyoff fields map to the Flyoff* types in the first block of build_dictionary. Adding a
	/// flyoff prefab needs both a field here and an Add line there, or instantiate returns null for
	/// its type.
	/// </summary>
	[SerializeField]
	ResourceID m_flyoff_animal_collection = null;
	[SerializeField]
	ResourceID m_flyoff_animal_info = null;
	[SerializeField]
	ResourceID m_flyoff_candy = null;
	[SerializeField]
	ResourceID m_flyoff_candy_box = null;
	[SerializeField]
	ResourceID m_flyoff_candy_box_queue = null;
	[SerializeField]
	ResourceID m_flyoff_candy_product = null;
	[SerializeField]
	ResourceID m_flyoff_candy_queue = null;
	[SerializeField]
	ResourceID m_flyoff_candy_quick_buy = null;
	[SerializeField]
	ResourceID m_flyoff_candy_video_successful = null;
	[SerializeField]
	ResourceID m_flyoff_currency_perk = null;
	[SerializeField]
	ResourceID m_flyoff_currency_premium = null;
	[SerializeField]
	ResourceID m_flyoff_currency_soft = null;
	[SerializeField]
	ResourceID m_flyoff_currency_soft_animal = null;
	[SerializeField]
	ResourceID m_flyoff_egg = null;
	[SerializeField]
	ResourceID m_flyoff_egg_box = null;
	[SerializeField]
	ResourceID m_flyoff_egg_box_hybrid = null;
	[SerializeField]
	ResourceID m_flyoff_egg_box_queue = null;
	[SerializeField]
	ResourceID m_flyoff_egg_hybrid = null;
	[SerializeField]
	ResourceID m_flyoff_egg_queue = null;
	[SerializeField]
	ResourceID m_flyoff_lucky_event = null;
	[SerializeField]
	ResourceID m_flyoff_text_up = null;
	[SerializeField]
	ResourceID m_flyoff_text_up_currency = null;
	[SerializeField]
	ResourceID m_flyoff_text_up_lucky_event = null;
	[SerializeField]
	ResourceID m_flyoff_token_gacha_bronze = null;
	[SerializeField]
	ResourceID m_flyoff_token_gacha_silver = null;
	[SerializeField]
	ResourceID m_flyoff_xp = null;
	/// <summary>
	/// The HUD and toaster prefabs map to HUDTop, HUDBottom and Toaster.
	/// </summary>
	[SerializeField]
	ResourceID m_hud_bottom = null;
	[SerializeField]
	ResourceID m_hud_top = null;
	[SerializeField]
	ResourceID m_toaster = null;
	/// <summary>
	/// Popup fields map one-to-one to Popup* types. Their declaration order only sets the order in
	/// the inspector and has no effect on lookup.
	/// </summary>
	[SerializeField]
	ResourceID m_popup_animal_collection_full = null;
	[SerializeField]
	ResourceID m_popup_animal_donate = null;
	[SerializeField]
	ResourceID m_popup_cloud_patch = null;
	[SerializeField]
	ResourceID m_popup_confirmation = null;
	[SerializeField]
	ResourceID m_popup_confirmation_premium = null;
	[SerializeField]
	ResourceID m_popup_egg_donate = null;
	[SerializeField]
	ResourceID m_popup_egg_missing = null;
	[SerializeField]
	ResourceID m_popup_generic_message = null;
	[SerializeField]
	ResourceID m_popup_habitat_full = null;
	[SerializeField]
	ResourceID m_popup_habitat_populate = null;
	[SerializeField]
	ResourceID m_popup_habitat_unlocked = null;
	[SerializeField]
	ResourceID m_popup_lucky_event = null;
	[SerializeField]
	ResourceID m_popup_no_internet = null;
	[SerializeField]
	ResourceID m_popup_not_enough_currency_perk = null;
	[SerializeField]
	ResourceID m_popup_not_enough_currency_premium = null;
	[SerializeField]
	ResourceID m_popup_not_enough_currency_soft = null;
	[SerializeField]
	ResourceID m_popup_perk_activated = null;
	[SerializeField]
	ResourceID m_popup_product_animal_collection = null;
	[SerializeField]
	ResourceID m_popup_product_candy_upgrade = null;
	[SerializeField]
	ResourceID m_popup_product_habitat_socket = null;
	[SerializeField]
	ResourceID m_popup_purchase_successful = null;
	[SerializeField]
	ResourceID m_popup_quit_game = null;
	[SerializeField]
	ResourceID m_popup_reward = null;
	[SerializeField]
	ResourceID m_popup_video_not_ready = null;
	[SerializeField]
	ResourceID m_popup_welcome_back = null;
	[SerializeField]
	ResourceID m_popup_animal_tournament = null;
	[SerializeField]
	ResourceID m_popup_asset_bundle = null;
	[SerializeField]
	ResourceID m_popup_cloud_save_confirmation = null;
	[SerializeField]
	ResourceID m_popup_cloud_save_restore = null;
	[SerializeField]
	ResourceID m_popup_cloud_save_restore_complete = null;
	[SerializeField]
	ResourceID m_popup_cloud_save_restore_confirmation = null;
	[SerializeField]
	ResourceID m_popup_currency_premium_refund = null;
	[SerializeField]
	ResourceID m_popup_currency_premium_sale = null;
	[SerializeField]
	ResourceID m_popup_currency_premium_subscription_collect = null;
	[SerializeField]
	ResourceID m_popup_currency_premium_subscription_offer = null;
	[SerializeField]
	ResourceID m_popup_daily_gift = null;
	[SerializeField]
	ResourceID m_popup_facebook_connected = null;
	[SerializeField]
	ResourceID m_popup_facebook_connecting = null;
	[SerializeField]
	ResourceID m_popup_facebook_disconnected = null;
	[SerializeField]
	ResourceID m_popup_facebook_info = null;
	[SerializeField]
	ResourceID m_popup_facebook_info_cloud_save = null;
	[SerializeField]
	ResourceID m_popup_facebook_invite = null;
	[SerializeField]
	ResourceID m_popup_facebook_limit_reached = null;
	[SerializeField]
	ResourceID m_popup_fast_travel = null;
	[SerializeField]
	ResourceID m_popup_festival_crates = null;
	[SerializeField]
	ResourceID m_popup_festival_state = null;
	[SerializeField]
	ResourceID m_popup_festival_video = null;
	[SerializeField]
	ResourceID m_popup_game_social = null;
	[SerializeField]
	ResourceID m_popup_google_play_sign_out = null;
	[SerializeField]
	ResourceID m_popup_new_content = null;
	[SerializeField]
	ResourceID m_popup_not_enough_crate_key = null;
	[SerializeField]
	ResourceID m_popup_notification_reward_currency_premium = null;
	[SerializeField]
	ResourceID m_popup_notifications_declined = null;
	[SerializeField]
	ResourceID m_popup_notifications_enabled = null;
	[SerializeField]
	ResourceID m_popup_notifications_reminder = null;
	[SerializeField]
	ResourceID m_popup_offer_wall_rewards = null;
	[SerializeField]
	ResourceID m_popup_player_level_up = null;
	[SerializeField]
	ResourceID m_popup_product_coupon = null;
	[SerializeField]
	ResourceID m_popup_profit_boost = null;
	[SerializeField]
	ResourceID m_popup_profit_boost_product = null;
	[SerializeField]
	ResourceID m_popup_profit_boost_upgrades = null;
	[SerializeField]
	ResourceID m_popup_rate_us = null;
	[SerializeField]
	ResourceID m_popup_remove_ads = null;
	[SerializeField]
	ResourceID m_popup_reward_vault = null;
	[SerializeField]
	ResourceID m_popup_starter_pack = null;
	[SerializeField]
	ResourceID m_popup_tournament_state = null;
	[SerializeField]
	ResourceID m_popup_tournament_user_name = null;
	[SerializeField]
	ResourceID m_popup_version_update = null;
	[SerializeField]
	ResourceID m_popup_video_event_state = null;
	[SerializeField]
	ResourceID m_popup_video_incent = null;
	[SerializeField]
	ResourceID m_popup_video_vip = null;
	/// <summary>
	/// Screen fields map one-to-one to Screen* types, with the same field-plus-Add pattern as the
	/// other groups.
	/// </summary>
	[SerializeField]
	ResourceID m_screen_animal_collection = null;
	[SerializeField]
	ResourceID m_screen_animal_gacha = null;
	[SerializeField]
	ResourceID m_screen_animal_info = null;
	[SerializeField]
	ResourceID m_screen_animal_level_up = null;
	[SerializeField]
	ResourceID m_screen_cloud_patch = null;
	[SerializeField]
	ResourceID m_screen_egg_hatch = null;
	[SerializeField]
	ResourceID m_screen_egg_hatch_hybrid = null;
	[SerializeField]
	ResourceID m_screen_egg_hybrid = null;
	[SerializeField]
	ResourceID m_screen_egg_info = null;
	[SerializeField]
	ResourceID m_screen_map = null;
	[SerializeField]
	ResourceID m_screen_perks = null;
	[SerializeField]
	ResourceID m_screen_player_level_up = null;
	[SerializeField]
	ResourceID m_screen_product_candy = null;
	[SerializeField]
	ResourceID m_screen_send_feedback = null;
	[SerializeField]
	ResourceID m_screen_settings = null;
	[SerializeField]
	ResourceID m_screen_shop = null;
	[SerializeField]
	ResourceID m_screen_achievements = null;
	[SerializeField]
	ResourceID m_screen_facebook_inbox = null;
	[SerializeField]
	ResourceID m_screen_facebook_request = null;
	[SerializeField]
	ResourceID m_screen_festival_launcher = null;
	[SerializeField]
	ResourceID m_screen_festival_objectives = null;
	[SerializeField]
	ResourceID m_screen_fortune_wheel = null;
	[SerializeField]
	ResourceID m_screen_quests = null;
	[SerializeField]
	ResourceID m_screen_reward_crates = null;
	[SerializeField]
	ResourceID m_screen_stats = null;
	[SerializeField]
	ResourceID m_screen_tournament_launcher = null;
	[SerializeField]
	ResourceID m_screen_tournament_leaderboard = null;
	[SerializeField]
	ResourceID m_screen_tournament_rewards = null;
	[SerializeField]
	ResourceID m_screen_vip = null;
	/// <summary>
	/// Tutorial fields map to Tutorial* types. Their mapping keys are how register_tutorials finds
	/// every tutorial outside TUTORIAL_PRIORITY. A tutorial with no field and no Add line never has
	/// its register method invoked.
	/// </summary>
	[SerializeField]
	ResourceID m_tutorial_intro_00 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_01 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_02 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_03 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_04 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_05 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_06 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_07 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_08 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_09 = null;
	[SerializeField]
	ResourceID m_tutorial_intro_10 = null;
	[SerializeField]
	ResourceID m_tutorial_animal_gacha_00 = null;
	[SerializeField]
	ResourceID m_tutorial_animal_gacha_01 = null;
	[SerializeField]
	ResourceID m_tutorial_animal_gacha_02 = null;
	[SerializeField]
	ResourceID m_tutorial_feed_00 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_00 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_01 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_02 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_03 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_04 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_05 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_06 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_07 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_08 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_09 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_00 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_01 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_02 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_03 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_04 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_05 = null;
	[SerializeField]
	ResourceID m_tutorial_incubate_00 = null;
	[SerializeField]
	ResourceID m_tutorial_lucky_event_00 = null;
	[SerializeField]
	ResourceID m_tutorial_merge_00 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_00 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_01 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_02 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_03 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_04 = null;
	[SerializeField]
	ResourceID m_tutorial_perks_05 = null;
	[SerializeField]
	ResourceID m_tutorial_product_candy_00 = null;
	[SerializeField]
	ResourceID m_tutorial_product_candy_01 = null;
	[SerializeField]
	ResourceID m_tutorial_quick_buy_00 = null;
	[SerializeField]
	ResourceID m_tutorial_achievement_00 = null;
	[SerializeField]
	ResourceID m_tutorial_achievement_01 = null;
	[SerializeField]
	ResourceID m_tutorial_egg_hybrid_06 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_00 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_01 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_02 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_03 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_04 = null;
	[SerializeField]
	ResourceID m_tutorial_festival_05 = null;
	[SerializeField]
	ResourceID m_tutorial_fortune_wheel_00 = null;
	[SerializeField]
	ResourceID m_tutorial_fortune_wheel_01 = null;
	[SerializeField]
	ResourceID m_tutorial_fortune_wheel_02 = null;
	[SerializeField]
	ResourceID m_tutorial_iron_source_00 = null;
	[SerializeField]
	ResourceID m_tutorial_iron_source_01 = null;
	[SerializeField]
	ResourceID m_tutorial_profit_boost_00 = null;
	[SerializeField]
	ResourceID m_tutorial_profit_boost_01 = null;
	[SerializeField]
	ResourceID m_tutorial_profit_boost_02 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_00 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_01 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_02 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_03 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_04 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_05 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_06 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_07 = null;
	[SerializeField]
	ResourceID m_tutorial_reward_crates_08 = null;
	[SerializeField]
	ResourceID m_tutorial_tapjoy_00 = null;
	[SerializeField]
	ResourceID m_tutorial_tapjoy_01 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_00 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_01 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_02 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_03 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_04 = null;
	[SerializeField]
	ResourceID m_tutorial_tournament_05 = null;
	/// <summary>
	/// Widget fields map to Widget* types, including the map, shop and quest widgets.
	/// </summary>
	[SerializeField]
	ResourceID m_widget_candy = null;
	[SerializeField]
	ResourceID m_widget_candy_box = null;
	[SerializeField]
	ResourceID m_widget_egg = null;
	[SerializeField]
	ResourceID m_widget_egg_box = null;
	[SerializeField]
	ResourceID m_widget_grand_opening = null;
	[SerializeField]
	ResourceID m_widget_hint_feed = null;
	[SerializeField]
	ResourceID m_widget_hint_incubate = null;
	[SerializeField]
	ResourceID m_widget_hint_merge = null;
	[SerializeField]
	ResourceID m_widget_hint_quick_buy = null;
	[SerializeField]
	ResourceID m_widget_map_animal_bubble = null;
	[SerializeField]
	ResourceID m_widget_map_animal_feed = null;
	[SerializeField]
	ResourceID m_widget_map_animal_level = null;
	[SerializeField]
	ResourceID m_widget_map_animal_name = null;
	[SerializeField]
	ResourceID m_widget_map_animal_radial = null;
	[SerializeField]
	ResourceID m_widget_map_egg = null;
	[SerializeField]
	ResourceID m_widget_map_egg_assign = null;
	[SerializeField]
	ResourceID m_widget_map_habitat_info = null;
	[SerializeField]
	ResourceID m_widget_map_habitat_baby = null;
	[SerializeField]
	ResourceID m_widget_map_habitat_locked = null;
	[SerializeField]
	ResourceID m_widget_map_habitat_name = null;
	[SerializeField]
	ResourceID m_widget_map_overlay = null;
	[SerializeField]
	ResourceID m_widget_scrollable_shop = null;
	[SerializeField]
	ResourceID m_widget_scrollable_shop_footer = null;
	[SerializeField]
	ResourceID m_widget_scrollable_shop_iap = null;
	[SerializeField]
	ResourceID m_widget_scrollable_shop_animal = null;
	[SerializeField]
	ResourceID m_widget_scrollable_shop_pack = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_event = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_festival = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_locked = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_rare_bronze = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_rare_gold = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_rare_platinum = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_rare_silver = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_refresh = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_standard = null;
	[SerializeField]
	ResourceID m_widget_scrollable_quest_story = null;
	#endregion

	#region static.
	/// <summary>
	/// Records which tutorial types have had register invoked, and only true is ever stored, so a
	/// present key means done. It is null until register_tutorials runs, and each call recreates
	/// it, so a second call invokes every register method again. Its initial capacity is half the
	/// mapping count: 200 mappings reserve 100 slots, and it grows if more are needed.
	/// </summary>
	static Dictionary<Type, bool> s_is_tutorial_registered = null;
	/// <summary>
	/// Maps a component type to its prefab id; build_dictionary builds it and every static lookup
	/// reads it. Keys are exact types, so looking up a subclass of a mapped type finds nothing. It
	/// is null before the first Awake, and TryGetValue on it then throws NullReferenceException.
	/// </summary>
	static Dictionary<Type, ResourceID> s_prefab_mappings = null;
	#endregion
#endregion

#region methods.
	/// <summary>
	/// Creates a prefab instance for component type T and returns that component. It returns null
	/// when T has no mapping, the prefab does not load, or the clone lacks T. With singleton true,
	/// the loaded prefab goes to GameHelper.instantiate_singleton and that result is returned
	/// unchanged; with false, every call makes a fresh clone.
	/// </summary>
	public static T instantiate<T>(bool singleton = true) where T : ValidationBehavior {
		T ret = null;
		ResourceID resource_id = null;
		// The key is exactly typeof(T), so asking through a base type of a mapped component
		// returns null even when a derived type is mapped.
		if (!s_prefab_mappings.TryGetValue(typeof(T), out resource_id)) {
			return null;
		}

		// What load_prefab does with a null or unresolvable id is up to ResourceManager; this
		// method only reacts to a null result.
		GameObject go = ResourceManager.load_prefab(resource_id);
		if (go == null) {
			return null;
		}

		// singleton defaults to true, so the one-argument call form takes this branch.
		if (singleton) {
			ret = GameHelper.instantiate_singleton<T>(go);
		} else {
			GameObject instance = GameObject.Instantiate(go);
			if (instance == null) {
				return null;
			}
			// GetComponent checks only the clone's root GameObject, so T must be attached at the
			// prefab root and not on a child.
			ret = instance.GetComponent<T>();
			if (ret == null) {
				return null;
			}
		}
		return ret;
	}

	/// <summary>
	/// Always takes the non-singleton path, so each call makes a new clone, which is then put under
	/// anchor. Assigning transform.parent keeps the world position, which leaves compensating local
	/// offsets. reset_locals runs after the reparenting, so it acts on values that are already
	/// relative to anchor. On failure the method returns null and changes no transform.
	/// </summary>
	public static T instantiate<T>(Transform anchor) where T : ValidationBehavior {
		T instance = instantiate<T>(false);
		if (instance != null) {
			instance.transform.parent = anchor;
			instance.transform.reset_locals();
		}
		return instance;
	}

	/// <summary>
	/// Returns the id mapped to exactly typeof(T), or null. A mapped type whose inspector field was
	/// left empty also returns null, so callers cannot tell the two cases apart. T has no
	/// constraint, so a call with any type compiles.
	/// </summary>
	public static ResourceID get_resource_id<T>() {
		ResourceID ret = null;
		if (!s_prefab_mappings.TryGetValue(typeof(T), out ret)) {
			return null;
		}
		return ret;
	}

	/// <summary>
	/// Starts a fresh tracking dictionary, then invokes register on the priority tutorials and then
	/// on every mapped tutorial type. It needs s_prefab_mappings, so it must run after an Awake.
	/// Example: TutorialIntro_00 is invoked and marked in the first loop; when the second loop
	/// reaches its key, register_tutorial returns early, so it runs once per call.
	/// </summary>
	public static void register_tutorials() {
		s_is_tutorial_registered = new Dictionary<Type, bool>(s_prefab_mappings.Count / 2);
		// Priority pass: the list order is the invocation order.
		for (int i = 0; i < TUTORIAL_PRIORITY.Count; ++i) {
			Type key = TUTORIAL_PRIORITY[i];
			register_tutorial(key);
		}
		// Full pass over every key, including popups, screens and widgets, which register_tutorial
		// rejects by type. If a register method throws, Invoke wraps the exception in
		// TargetInvocationException. That exception leaves this loop, and later tutorials stay
		// unregistered.
		foreach (KeyValuePair<Type, ResourceID> kvp in s_prefab_mappings) {
			Type key = kvp.Key;
			register_tutorial(key);
		}
	}

	/// <summary>
	/// Rebuilds the type-to-prefab map from this instance's serialized fields; it is an instance
	/// method because the ids live in those fields. It publishes to the static map only after every
	/// Add, so a lookup sees either the old map or the complete new one. Dictionary.Add throws
	/// ArgumentException on a repeated key, so each component type may appear only once.
	/// </summary>
	void build_dictionary() {
		Dictionary<Type, ResourceID> dict = new Dictionary<Type, ResourceID>();
		dict.Add(typeof(FlyoffAnimalCollection), m_flyoff_animal_collection);
		dict.Add(typeof(FlyoffAnimalInfo), m_flyoff_animal_info);
		dict.Add(typeof(FlyoffCandy), m_flyoff_candy);
		dict.Add(typeof(FlyoffCandyBox), m_flyoff_candy_box);
		dict.Add(typeof(FlyoffCandyBoxQueue), m_flyoff_candy_box_queue);
		dict.Add(typeof(FlyoffCandyProduct), m_flyoff_candy_product);
		dict.Add(typeof(FlyoffCandyQueue), m_flyoff_candy_queue);
		dict.Add(typeof(FlyoffCandyQuickBuy), m_flyoff_candy_quick_buy);
		dict.Add(typeof(FlyoffCandyVideoSuccessful), m_flyoff_candy_video_successful);
		dict.Add(typeof(FlyoffCurrencyPerk), m_flyoff_currency_perk);
		dict.Add(typeof(FlyoffCurrencyPremium), m_flyoff_currency_premium);
		dict.Add(typeof(FlyoffCurrencySoft), m_flyoff_currency_soft);
		dict.Add(typeof(FlyoffCurrencySoftAnimal), m_flyoff_currency_soft_animal);
		dict.Add(typeof(FlyoffEgg), m_flyoff_egg);
		dict.Add(typeof(FlyoffEggBox), m_flyoff_egg_box);
		dict.Add(typeof(FlyoffEggBoxHybrid), m_flyoff_egg_box_hybrid);
		dict.Add(typeof(FlyoffEggBoxQueue), m_flyoff_egg_box_queue);
		dict.Add(typeof(FlyoffEggHybrid), m_flyoff_egg_hybrid);
		dict.Add(typeof(FlyoffEggQueue), m_flyoff_egg_queue);
		dict.Add(typeof(FlyoffLuckyEvent), m_flyoff_lucky_event);
		dict.Add(typeof(FlyoffTextUp), m_flyoff_text_up);
		dict.Add(typeof(FlyoffTextUpCurrency), m_flyoff_text_up_currency);
		dict.Add(typeof(FlyoffTextUpLuckyEvent), m_flyoff_text_up_lucky_event);
		dict.Add(typeof(FlyoffTokenGachaBronze), m_flyoff_token_gacha_bronze);
		dict.Add(typeof(FlyoffTokenGachaSilver), m_flyoff_token_gacha_silver);
		dict.Add(typeof(FlyoffXP), m_flyoff_xp);
		dict.Add(typeof(HUDBottom), m_hud_bottom);
		dict.Add(typeof(HUDTop), m_hud_top);
		dict.Add(typeof(Toaster), m_toaster);
		dict.Add(typeof(PopupAnimalCollectionFull), m_popup_animal_collection_full);
		dict.Add(typeof(PopupAnimalDonate), m_popup_animal_donate);
		dict.Add(typeof(PopupCloudPatch), m_popup_cloud_patch);
		dict.Add(typeof(PopupConfirmation), m_popup_confirmation);
		dict.Add(typeof(PopupConfirmationPremium), m_popup_confirmation_premium);
		dict.Add(typeof(PopupEggDonate), m_popup_egg_donate);
		dict.Add(typeof(PopupEggMissing), m_popup_egg_missing);
		dict.Add(typeof(PopupGenericMessage), m_popup_generic_message);
		dict.Add(typeof(PopupHabitatFull), m_popup_habitat_full);
		dict.Add(typeof(PopupHabitatPopulate), m_popup_habitat_populate);
		dict.Add(typeof(PopupHabitatUnlocked), m_popup_habitat_unlocked);
		dict.Add(typeof(PopupLuckyEvent), m_popup_lucky_event);
		dict.Add(typeof(PopupNoInternet), m_popup_no_internet);
		dict.Add(typeof(PopupNotEnoughCurrencyPerk), m_popup_not_enough_currency_perk);
		dict.Add(typeof(PopupNotEnoughCurrencyPremium), m_popup_not_enough_currency_premium);
		dict.Add(typeof(PopupNotEnoughCurrencySoft), m_popup_not_enough_currency_soft);
		dict.Add(typeof(PopupPerkActivated), m_popup_perk_activated);
		dict.Add(typeof(PopupProductAnimalCollection), m_popup_product_animal_collection);
		dict.Add(typeof(PopupProductCandyUpgrade), m_popup_product_candy_upgrade);
		dict.Add(typeof(PopupProductHabitatSocket), m_popup_product_habitat_socket);
		dict.Add(typeof(PopupPurchaseSuccessful), m_popup_purchase_successful);
		dict.Add(typeof(PopupQuitGame), m_popup_quit_game);
		dict.Add(typeof(PopupReward), m_popup_reward);
		dict.Add(typeof(PopupVideoNotReady), m_popup_video_not_ready);
		dict.Add(typeof(PopupWelcomeBack), m_popup_welcome_back);
		dict.Add(typeof(PopupAnimalTournament), m_popup_animal_tournament);
		dict.Add(typeof(PopupAssetBundle), m_popup_asset_bundle);
		dict.Add(typeof(PopupCloudSaveConfirmation), m_popup_cloud_save_confirmation);
		dict.Add(typeof(PopupCloudSaveRestore), m_popup_cloud_save_restore);
		dict.Add(typeof(PopupCloudSaveRestoreComplete), m_popup_cloud_save_restore_complete);
		dict.Add(typeof(PopupCloudSaveRestoreConfirmation), m_popup_cloud_save_restore_confirmation);
		dict.Add(typeof(PopupCurrencyPremiumRefund), m_popup_currency_premium_refund);
		dict.Add(typeof(PopupCurrencyPremiumSale), m_popup_currency_premium_sale);
		dict.Add(typeof(PopupCurrencyPremiumSubscriptionCollect), m_popup_currency_premium_subscription_collect);
		dict.Add(typeof(PopupCurrencyPremiumSubscriptionOffer), m_popup_currency_premium_subscription_offer);
		dict.Add(typeof(PopupDailyGift), m_popup_daily_gift);
		dict.Add(typeof(PopupFacebookConnected), m_popup_facebook_connected);
		dict.Add(typeof(PopupFacebookConnecting), m_popup_facebook_connecting);
		dict.Add(typeof(PopupFacebookDisconnected), m_popup_facebook_disconnected);
		dict.Add(typeof(PopupFacebookInfo), m_popup_facebook_info);
		dict.Add(typeof(PopupFacebookInfoCloudSave), m_popup_facebook_info_cloud_save);
		dict.Add(typeof(PopupFacebookInvite), m_popup_facebook_invite);
		dict.Add(typeof(PopupFacebookLimitReached), m_popup_facebook_limit_reached);
		dict.Add(typeof(PopupFastTravel), m_popup_fast_travel);
		dict.Add(typeof(PopupFestivalCrates), m_popup_festival_crates);
		dict.Add(typeof(PopupFestivalState), m_popup_festival_state);
		dict.Add(typeof(PopupFestivalVideo), m_popup_festival_video);
		dict.Add(typeof(PopupGameSocial), m_popup_game_social);
		dict.Add(typeof(PopupGooglePlaySignOut), m_popup_google_play_sign_out);
		dict.Add(typeof(PopupNewContent), m_popup_new_content);
		dict.Add(typeof(PopupNotEnoughCrateKey), m_popup_not_enough_crate_key);
		dict.Add(typeof(PopupNotificationRewardCurrencyPremium), m_popup_notification_reward_currency_premium);
		dict.Add(typeof(PopupNotificationsDeclined), m_popup_notifications_declined);
		dict.Add(typeof(PopupNotificationsEnabled), m_popup_notifications_enabled);
		dict.Add(typeof(PopupNotificationsReminder), m_popup_notifications_reminder);
		dict.Add(typeof(PopupOfferWallRewards), m_popup_offer_wall_rewards);
		dict.Add(typeof(PopupPlayerLevelUp), m_popup_player_level_up);
		dict.Add(typeof(PopupProductCoupon), m_popup_product_coupon);
		dict.Add(typeof(PopupProfitBoost), m_popup_profit_boost);
		dict.Add(typeof(PopupProfitBoostProduct), m_popup_profit_boost_product);
		dict.Add(typeof(PopupProfitBoostUpgrades), m_popup_profit_boost_upgrades);
		dict.Add(typeof(PopupRateUs), m_popup_rate_us);
		dict.Add(typeof(PopupRemoveAds), m_popup_remove_ads);
		dict.Add(typeof(PopupRewardVault), m_popup_reward_vault);
		dict.Add(typeof(PopupStarterPack), m_popup_starter_pack);
		dict.Add(typeof(PopupTournamentState), m_popup_tournament_state);
		dict.Add(typeof(PopupTournamentUserName), m_popup_tournament_user_name);
		dict.Add(typeof(PopupVersionUpdate), m_popup_version_update);
		dict.Add(typeof(PopupVideoEventState), m_popup_video_event_state);
		dict.Add(typeof(PopupVideoIncent), m_popup_video_incent);
		dict.Add(typeof(PopupVideoVIP), m_popup_video_vip);
		dict.Add(typeof(ScreenAnimalCollection), m_screen_animal_collection);
		dict.Add(typeof(ScreenAnimalGacha), m_screen_animal_gacha);
		dict.Add(typeof(ScreenAnimalInfo), m_screen_animal_info);
		dict.Add(typeof(ScreenAnimalLevelUp), m_screen_animal_level_up);
		dict.Add(typeof(ScreenCloudPatch), m_screen_cloud_patch);
		dict.Add(typeof(ScreenEggHatch), m_screen_egg_hatch);
		dict.Add(typeof(ScreenEggHatchHybrid), m_screen_egg_hatch_hybrid);
		dict.Add(typeof(ScreenEggHybrid), m_screen_egg_hybrid);
		dict.Add(typeof(ScreenEggInfo), m_screen_egg_info);
		dict.Add(typeof(ScreenMap), m_screen_map);
		dict.Add(typeof(ScreenPerks), m_screen_perks);
		dict.Add(typeof(ScreenPlayerLevelUp), m_screen_player_level_up);
		dict.Add(typeof(ScreenProductCandy), m_screen_product_candy);
		dict.Add(typeof(ScreenSendFeedback), m_screen_send_feedback);
		dict.Add(typeof(ScreenSettings), m_screen_settings);
		dict.Add(typeof(ScreenShop), m_screen_shop);
		dict.Add(typeof(ScreenAchievements), m_screen_achievements);
		dict.Add(typeof(ScreenFacebookInbox), m_screen_facebook_inbox);
		dict.Add(typeof(ScreenFacebookRequest), m_screen_facebook_request);
		dict.Add(typeof(ScreenFestivalLauncher), m_screen_festival_launcher);
		dict.Add(typeof(ScreenFestivalObjectives), m_screen_festival_objectives);
		dict.Add(typeof(ScreenFortuneWheel), m_screen_fortune_wheel);
		dict.Add(typeof(ScreenQuests), m_screen_quests);
		dict.Add(typeof(ScreenRewardCrates), m_screen_reward_crates);
		dict.Add(typeof(ScreenStats), m_screen_stats);
		dict.Add(typeof(ScreenTournamentLauncher), m_screen_tournament_launcher);
		dict.Add(typeof(ScreenTournamentLeaderboard), m_screen_tournament_leaderboard);
		dict.Add(typeof(ScreenTournamentRewards), m_screen_tournament_rewards);
		dict.Add(typeof(ScreenVIP), m_screen_vip);
		// From here the keys are tutorial types, and register_tutorials depends on these entries
		// to reach them. Their order here does not follow the field order above and does not need
		// to.
		dict.Add(typeof(TutorialAnimalGacha_00), m_tutorial_animal_gacha_00);
		dict.Add(typeof(TutorialAnimalGacha_01), m_tutorial_animal_gacha_01);
		dict.Add(typeof(TutorialAnimalGacha_02), m_tutorial_animal_gacha_02);
		dict.Add(typeof(TutorialEgg_00), m_tutorial_egg_00);
		dict.Add(typeof(TutorialEgg_01), m_tutorial_egg_01);
		dict.Add(typeof(TutorialEgg_02), m_tutorial_egg_02);
		dict.Add(typeof(TutorialEgg_03), m_tutorial_egg_03);
		dict.Add(typeof(TutorialEgg_04), m_tutorial_egg_04);
		dict.Add(typeof(TutorialEgg_05), m_tutorial_egg_05);
		dict.Add(typeof(TutorialEgg_06), m_tutorial_egg_06);
		dict.Add(typeof(TutorialEgg_07), m_tutorial_egg_07);
		dict.Add(typeof(TutorialEgg_08), m_tutorial_egg_08);
		dict.Add(typeof(TutorialEgg_09), m_tutorial_egg_09);
		dict.Add(typeof(TutorialEggHybrid_00), m_tutorial_egg_hybrid_00);
		dict.Add(typeof(TutorialEggHybrid_01), m_tutorial_egg_hybrid_01);
		dict.Add(typeof(TutorialEggHybrid_02), m_tutorial_egg_hybrid_02);
		dict.Add(typeof(TutorialEggHybrid_03), m_tutorial_egg_hybrid_03);
		dict.Add(typeof(TutorialEggHybrid_04), m_tutorial_egg_hybrid_04);
		dict.Add(typeof(TutorialEggHybrid_05), m_tutorial_egg_hybrid_05);
		dict.Add(typeof(TutorialFeed_00), m_tutorial_feed_00);
		dict.Add(typeof(TutorialIncubate_00), m_tutorial_incubate_00);
		dict.Add(typeof(TutorialIntro_00), m_tutorial_intro_00);
		dict.Add(typeof(TutorialIntro_01), m_tutorial_intro_01);
		dict.Add(typeof(TutorialIntro_02), m_tutorial_intro_02);
		dict.Add(typeof(TutorialIntro_03), m_tutorial_intro_03);
		dict.Add(typeof(TutorialIntro_04), m_tutorial_intro_04);
		dict.Add(typeof(TutorialIntro_05), m_tutorial_intro_05);
		dict.Add(typeof(TutorialIntro_06), m_tutorial_intro_06);
		dict.Add(typeof(TutorialIntro_07), m_tutorial_intro_07);
		dict.Add(typeof(TutorialIntro_08), m_tutorial_intro_08);
		dict.Add(typeof(TutorialIntro_09), m_tutorial_intro_09);
		dict.Add(typeof(TutorialIntro_10), m_tutorial_intro_10);
		dict.Add(typeof(TutorialLuckyEvent_00), m_tutorial_lucky_event_00);
		dict.Add(typeof(TutorialMerge_00), m_tutorial_merge_00);
		dict.Add(typeof(TutorialPerks_00), m_tutorial_perks_00);
		dict.Add(typeof(TutorialPerks_01), m_tutorial_perks_01);
		dict.Add(typeof(TutorialPerks_02), m_tutorial_perks_02);
		dict.Add(typeof(TutorialPerks_03), m_tutorial_perks_03);
		dict.Add(typeof(TutorialPerks_04), m_tutorial_perks_04);
		dict.Add(typeof(TutorialPerks_05), m_tutorial_perks_05);
		dict.Add(typeof(TutorialProductCandy_00), m_tutorial_product_candy_00);
		dict.Add(typeof(TutorialProductCandy_01), m_tutorial_product_candy_01);
		dict.Add(typeof(TutorialQuickBuy_00), m_tutorial_quick_buy_00);
		dict.Add(typeof(TutorialAchievement_00), m_tutorial_achievement_00);
		dict.Add(typeof(TutorialAchievement_01), m_tutorial_achievement_01);
		dict.Add(typeof(TutorialEggHybrid_06), m_tutorial_egg_hybrid_06);
		dict.Add(typeof(TutorialFestival_00), m_tutorial_festival_00);
		dict.Add(typeof(TutorialFestival_01), m_tutorial_festival_01);
		dict.Add(typeof(TutorialFestival_02), m_tutorial_festival_02);
		dict.Add(typeof(TutorialFestival_03), m_tutorial_festival_03);
		dict.Add(typeof(TutorialFestival_04), m_tutorial_festival_04);
		dict.Add(typeof(TutorialFestival_05), m_tutorial_festival_05);
		dict.Add(typeof(TutorialFortuneWheel_00), m_tutorial_fortune_wheel_00);
		dict.Add(typeof(TutorialFortuneWheel_01), m_tutorial_fortune_wheel_01);
		dict.Add(typeof(TutorialFortuneWheel_02), m_tutorial_fortune_wheel_02);
		dict.Add(typeof(TutorialIronSource_00), m_tutorial_iron_source_00);
		dict.Add(typeof(TutorialIronSource_01), m_tutorial_iron_source_01);
		dict.Add(typeof(TutorialProfitBoost_00), m_tutorial_profit_boost_00);
		dict.Add(typeof(TutorialProfitBoost_01), m_tutorial_profit_boost_01);
		dict.Add(typeof(TutorialProfitBoost_02), m_tutorial_profit_boost_02);
		dict.Add(typeof(TutorialRewardCrates_00), m_tutorial_reward_crates_00);
		dict.Add(typeof(TutorialRewardCrates_01), m_tutorial_reward_crates_01);
		dict.Add(typeof(TutorialRewardCrates_02), m_tutorial_reward_crates_02);
		dict.Add(typeof(TutorialRewardCrates_03), m_tutorial_reward_crates_03);
		dict.Add(typeof(TutorialRewardCrates_04), m_tutorial_reward_crates_04);
		dict.Add(typeof(TutorialRewardCrates_05), m_tutorial_reward_crates_05);
		dict.Add(typeof(TutorialRewardCrates_06), m_tutorial_reward_crates_06);
		dict.Add(typeof(TutorialRewardCrates_07), m_tutorial_reward_crates_07);
		dict.Add(typeof(TutorialRewardCrates_08), m_tutorial_reward_crates_08);
		dict.Add(typeof(TutorialTapjoy_00), m_tutorial_tapjoy_00);
		dict.Add(typeof(TutorialTapjoy_01), m_tutorial_tapjoy_01);
		dict.Add(typeof(TutorialTournament_00), m_tutorial_tournament_00);
		dict.Add(typeof(TutorialTournament_01), m_tutorial_tournament_01);
		dict.Add(typeof(TutorialTournament_02), m_tutorial_tournament_02);
		dict.Add(typeof(TutorialTournament_03), m_tutorial_tournament_03);
		dict.Add(typeof(TutorialTournament_04), m_tutorial_tournament_04);
		dict.Add(typeof(TutorialTournament_05), m_tutorial_tournament_05);
		dict.Add(typeof(WidgetCandy), m_widget_candy);
		dict.Add(typeof(WidgetCandyBox), m_widget_candy_box);
		dict.Add(typeof(WidgetEgg), m_widget_egg);
		dict.Add(typeof(WidgetEggBox), m_widget_egg_box);
		dict.Add(typeof(WidgetGrandOpening), m_widget_grand_opening);
		dict.Add(typeof(WidgetHintFeed), m_widget_hint_feed);
		dict.Add(typeof(WidgetHintIncubate), m_widget_hint_incubate);
		dict.Add(typeof(WidgetHintMerge), m_widget_hint_merge);
		dict.Add(typeof(WidgetHintQuickBuy), m_widget_hint_quick_buy);
		dict.Add(typeof(WidgetMapAnimalBubble), m_widget_map_animal_bubble);
		dict.Add(typeof(WidgetMapAnimalFeed), m_widget_map_animal_feed);
		dict.Add(typeof(WidgetMapAnimalLevel), m_widget_map_animal_level);
		dict.Add(typeof(WidgetMapAnimalName), m_widget_map_animal_name);
		dict.Add(typeof(WidgetMapEgg), m_widget_map_egg);
		dict.Add(typeof(WidgetMapEggAssign), m_widget_map_egg_assign);
		dict.Add(typeof(WidgetMapHabitatBaby), m_widget_map_habitat_baby);
		dict.Add(typeof(WidgetMapHabitatInfo), m_widget_map_habitat_info);
		dict.Add(typeof(WidgetMapHabitatLocked), m_widget_map_habitat_locked);
		dict.Add(typeof(WidgetMapHabitatName), m_widget_map_habitat_name);
		dict.Add(typeof(WidgetMapAnimalRadial), m_widget_map_animal_radial);
		dict.Add(typeof(WidgetMapOverlay), m_widget_map_overlay);
		dict.Add(typeof(WidgetScrollableShop), m_widget_scrollable_shop);
		dict.Add(typeof(WidgetScrollableShopFooter), m_widget_scrollable_shop_footer);
		dict.Add(typeof(WidgetScrollableShopIAP), m_widget_scrollable_shop_iap);
		dict.Add(typeof(WidgetScrollableShopAnimal), m_widget_scrollable_shop_animal);
		dict.Add(typeof(WidgetScrollableShopPack), m_widget_scrollable_shop_pack);
		dict.Add(typeof(WidgetScrollableQuestEvent), m_widget_scrollable_quest_event);
		dict.Add(typeof(WidgetScrollableQuestFestival), m_widget_scrollable_quest_festival);
		dict.Add(typeof(WidgetScrollableQuestLocked), m_widget_scrollable_quest_locked);
		dict.Add(typeof(WidgetScrollableQuestRareBronze), m_widget_scrollable_quest_rare_bronze);
		dict.Add(typeof(WidgetScrollableQuestRareGold), m_widget_scrollable_quest_rare_gold);
		dict.Add(typeof(WidgetScrollableQuestRarePlatinum), m_widget_scrollable_quest_rare_platinum);
		dict.Add(typeof(WidgetScrollableQuestRareSilver), m_widget_scrollable_quest_rare_silver);
		dict.Add(typeof(WidgetScrollableQuestRefresh), m_widget_scrollable_quest_refresh);
		dict.Add(typeof(WidgetScrollableQuestStandard), m_widget_scrollable_quest_standard);
		dict.Add(typeof(WidgetScrollableQuestStory), m_widget_scrollable_quest_story);
		// DebugMenu is mapped like any other type, and its position at the end changes nothing for
		// lookups.
		dict.Add(typeof(DebugMenu), m_debug_menu);
		// One reference assignment swaps in the new map, and any earlier map is dropped.
		s_prefab_mappings = dict;
	}

	/// <summary>
	/// Invokes a tutorial type's static register method once, if the type is a strict subclass of
	/// TutorialBase, is not yet marked, and has a public method of that name. The mark is written
	/// only after Invoke returns. So a type with no such method is never marked and is checked
	/// again each time it comes up, and a register call that throws leaves its type unmarked.
	/// </summary>
	static void register_tutorial(Type type) {
		if (type == null || !type.IsSubclassOf(TYPE_OF_TUTORIAL)) {
			return;
		}
		bool is_registered = false;
		// Assumes s_is_tutorial_registered already exists; register_tutorials creates it before
		// any call here.
		if (s_is_tutorial_registered.TryGetValue(type, out is_registered) && is_registered) {
			return;
		}
		MethodInfo method = type.GetMethod(METHOD_NAME_REGISTER);
		if (method == null) {
			return;
		}
		// A null target calls the method as static, and null arguments mean no parameters; calling
		// an instance method this way throws TargetException.
		method.Invoke(null, null);
		s_is_tutorial_registered[type] = true;
	}

	#region extend from ManagerSingleton class.
	/// <summary>
	/// base.Awake runs first, then the map is built. Code that calls the static methods from its
	/// own Awake relies on script execution order to run after this one.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		build_dictionary();
	}
	#endregion extend from ManagerSingleton class.
#endregion methods.
}
