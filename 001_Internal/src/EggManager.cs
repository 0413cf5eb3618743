using System;
using System.Collections.Generic;
using UnityEngine;

// Handles the life cycle of all eggs
public class EggManager : ManagerSingleton<EggManager>
{
	// PSA: Modifying these values will delete ALL of your save data.
	const string SAVE_KEY_COOLDOWN						= "EggManager::Cooldown";
	const string SAVE_KEY_IS_HYBRID_OBJECTIVE_COMPLETE	= "EggManager::IsHybridObjectiveComplete";
	const string SAVE_KEY_IS_HYBRID_UNLOCKED			= "EggManager::IsHybridUnlocked";
	const string SAVE_KEY_NUM_HEX_VALUES_EGG			= "EggManager::NumHexValuesEgg";
	const string SAVE_KEY_NUM_HEX_VALUES_EGG_BOX		= "EggManager::NumHexValuesEggBox";
	const string SAVE_KEY_NUM_PURCHASE_PRODUCT_CANDY	= "EggManager::NumPurchaseProductCandy";
	const string SAVE_KEY_NUM_VIDEOS_WATCHED			= "EggManager::NumVideosWatched";
	const string SAVE_KEY_OFFLINE_TIME					= "EggManager::OfflineTime{0}";
	const string SAVE_KEY_TIME_VIDEO_RESET				= "EggManager::TimeVideoReset";
	
	// Configuration properties loaded from the Dashboard are "downloaded" into the game
	// The values from the lastest version are stored with the local install
	// Unity's serialize fields let us take a peek at the values downloaded from the Dashboard
	// These values DON'T represent what is being used in the current game instance
	[SerializeField] double m_donation_cooldown;		// How long the incubation queue is increased for donations
	[SerializeField] int m_num_products_candy_required;	// How many Candy Boxes are required to be purchased before a random Egg becomes available
	[SerializeField] EggDefinition[] m_definitions;		// Different Egg types and their icons
	[SerializeField] ResourceID m_world_object_incubator;
	[SerializeField] ResourceID m_world_object_incubator_hybrid;
	
	// Timings
	static Coroutine s_coroutine_offline = null;
	static Coroutine s_coroutine_online;
	static Cooldown s_cooldown;
	
	// Static variables are & aren't reset between playthroughs
	// When adding a new static variable, ensure you are resetting it appropriately
	
	// Pool of Eggs
	static List<Egg> s_eggs;
	static List<EggBox> s_egg_boxes;
	static List<EggBox> s_egg_boxes_to_destroy;
	static List<int> s_egg_hybrid_requirements;
	static List<Egg> s_eggs_to_destroy;
	static List<string> s_hex_values_egg;
	static List<string> s_hex_values_egg_box;
	static List<AnimalType> s_initial_animal_type;
	static List<EggType> s_initial_egg_type;
	static List<double> s_offline_seconds;
	static List<double> s_offline_times;
	static int s_num_pending_eggs;
	static Coroutine s_wait_for_hatchable_egg;
	static Coroutine s_wait_to_destroy_egg_boxes;
	static Coroutine s_wait_to_destroy_eggs;
	
	// Events
	public static event Action<Egg> on_egg_donation_event;
	public static event Action<Egg> on_egg_ready_to_hatch_event;
	
	// Properties
	public static AnimalType DebugAnimalType { get; private set; }	// What type of Animal the debug Egg will hatch
	public static Rarity DebugRarity { get; private set; }			// The rarity of the debug Egg
	public static bool IsSpawnReady { get; private set; }			// Flags whether a random Egg can be generated, if a Cooldown has expired
	public static int NumEggs { get; private set; }					// How many Eggs exist
	public static KeyValuePair<float, float> OfflineRNG { get; private set; }
	public static KeyValuePair<float, float> OnlineRNG { get; private set; }
	public static double TimeOfflineEvaluation { get; private set; }
	public static double TimeOnlineEvaluation { get; private set; }
	
	// Persistent Properties - These values are saved in both the game's memory and disk
	public static bool IsHybridObjectiveComplete	// Flags whether the Hybrid Egg objective has been completed
	{
		get { return SaveSystem.get_bool(SAVE_KEY_IS_HYBRID_OBJECTIVE_COMPLETE, false); }
		private set { SaveSystem.set_bool(SAVE_KEY_IS_HYBRID_OBJECTIVE_COMPLETE, value); }
	}
	
	public static bool IsHybridUnlocked				// Flags whether the Hybrid Egg is unlocked
	{
		get { return SaveSystem.get_bool(SAVE_KEY_IS_HYBRID_UNLOCKED, false); }
		private set { SaveSystem.set_bool(SAVE_KEY_IS_HYBRID_UNLOCKED, value); }
	}
	
	public static bool IsIncentAvailable			// Flags whether an incentivized video is ready to be served
	{
		get
		{
			string message = string.Empty;
			return is_incent_available(out message);
		}
	}
	
	public static bool IsMaxed						// Flags whether the amount of existent Eggs has exceeded the limit allowed
	{
		// Eggs beyond the habitat count are measured against the cap. With 5 eggs, 3 habitats and
		// a cap of 2, this reports maxed, so both spawn coroutines stop producing.
		get { return NumEggs - HabitatManager.NumHabitats >= ABVariables.EGG_SPAWN_OVERFLOW_CAP.Value; }
	}
	
	public static bool IsOnCooldown					// Flags whether the Cooldown is active
	{
		// Before setup creates the cooldown, this reports active, which blocks online spawning
		// until the cooldown exists.
		get { return s_cooldown != null ? s_cooldown.IsActive : true; }
	}
	
	public static bool IsRandomEggUnlocked			// Flags whether the random Egg type can begin spawning
	{
		get { return NumPurchaseProductCandy >= ManagerSingleton<EggManager>.Data.m_num_products_candy_required; }
		private set
		{
			if (value)
			{ NumPurchaseProductCandy = ManagerSingleton<EggManager>.Data.m_num_products_candy_required; }
		}
	}
	
	public static bool IsUnlocked					// Flags whether Eggs system is unlocked
	{
		get { return PlayerManager.Level >= PlayerLevelRequirement; }
	}
	
	public static int NumVideosWatched				// How many videos the user has watched today
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS_WATCHED, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS_WATCHED, value); }
	}
	
	public static int PlayerLevelRequirement		// The level required to encounter offline and online Eggs
	{
		get { return ABVariables.EGG_PLAYER_LEVEL_REQUIREMENT.Value; }
	}
	
	public static double SecondsRemainingCooldown	// The amount of seconds remaining before the egg cooldown timer will end
	{
		get { return s_cooldown != null ? s_cooldown.SecondsRemaining : 0; }
	}
	
	public static ResourceID WorldObjectIncubator			// World prefab of incubator
	{
		get { return ManagerSingleton<EggManager>.Data.m_world_object_incubator; }
	}
	
	public static ResourceID WorldObjectIncubatorHybrid		// World prefab of incubator
	{
		get { return ManagerSingleton<EggManager>.Data.m_world_object_incubator_hybrid; }
	}

	// Timestamp of when to reset video limit
	public static double TimeVideoReset
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET, 0); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); }
	}
	
	// We cache how many eggs exist in the world because we can
	// so that we can quickly cycle through them during load time
	static int NumHexValuesEgg
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_HEX_VALUES_EGG, 0); }
		set { SaveSystem.set_int(SAVE_KEY_NUM_HEX_VALUES_EGG, value); }
	}
	
	// Again, we're caching the number of egg boxes besides eggs
	static int NumHexValuesEggBox
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_HEX_VALUES_EGG_BOX, 0); }
		set { SaveSystem.set_int(SAVE_KEY_NUM_HEX_VALUES_EGG_BOX, value); }
	}
	
	// Number of Candy Boxes purchased
	public static int NumPurchaseProductCandy
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_PURCHASE_PRODUCT_CANDY, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_NUM_PURCHASE_PRODUCT_CANDY, value); }
	}
	
	
	// Creates all egg instances
	public static void setup()
	{
		add_listeners();
		
		DebugAnimalType = AnimalType.Invalid;
		DebugRarity = Rarity.Invalid;
		
		int num_eggs = NumHexValuesEgg;
		s_eggs = new List<Egg>(num_eggs);
		s_hex_values_egg = new List<string>(num_eggs);
		s_num_pending_eggs = 0;
		
		int num_egg_boxes = NumHexValuesEggBox;
		s_egg_boxes = new List<EggBox>(num_egg_boxes);
		s_hex_values_egg_box = new List<string>(num_egg_boxes);
		
		for (int i = 0; i < num_eggs; i++)
		{	// Read existing eggs
			string hex = StringHelper.to_hex(i);
			s_hex_values_egg.Add(hex);
			
			Egg egg = new Egg(hex);
			if(egg.EggType == EggType.Invalid)									// Missing Definition
			{ egg.destroy(); egg = null; }
			
			if (egg != null && egg.HabitatType == HabitatType.Invalid && egg.SocketIndex == -1)
			{	// Orphaned eggs missing a habitat are removed
				// An orphaned egg found at load is counted as pending, so it is spawned again
				// through the online coroutine with a one second interval.
				s_num_pending_eggs++;
				egg.destroy();
				egg = null;
			}
			
			// Null slots stay in the list so each index keeps matching its hex save key. Index i
			// always pairs with to_hex(i), and freed slots can be reused by create_egg.
			s_eggs.Add(egg);	// Tracked regardless of validity
		}
		
		for (int i = 0; i < num_egg_boxes; i++)
		{	// Same deal with Egg's being persisted into the world as above
			string hex = StringHelper.to_hex(i);
			s_hex_values_egg_box.Add(hex);
			
			EggBox egg_box = new EggBox(hex);
			
			if(egg_box.SocketIndex == -1)
			{// Drop boxes removed from the world
				egg_box.destroy(); egg_box = null;
			}
			
			s_egg_boxes.Add(egg_box);
		}
		
		s_egg_hybrid_requirements = StringHelper.parse_ints(ABVariables.EGG_HYBRID_SPAWN_REQUIREMENTS);
		s_initial_animal_type = StringHelper.parse_enums<AnimalType>(ABVariables.EGG_INITIAL_ANIMAL_TYPE);
		s_initial_egg_type = StringHelper.parse_enums<EggType>(ABVariables.EGG_INITIAL_EGG_TYPE);
		s_offline_seconds = StringHelper.parse_doubles(ABVariables.EGG_OFFLINE_SCHEDULE);
		s_offline_times = new List<double>(s_offline_seconds.Count);
		
		for (int i = 0; i < s_offline_seconds.Count; i++)
		{
			// The index is padded to two digits, so index 3 reads the key
			// "EggManager::OfflineTime03". This must match the format used when the time is
			// written in offline_coroutine.
			double time = SaveSystem.get_double(string.Format(SAVE_KEY_OFFLINE_TIME, i.ToString("00")), 0);
			// Only a scheduled time that falls after install and has already passed counts as a
			// pending egg. A time still in the future is ignored and is not restored into
			// s_offline_times.
			if (time > Main.InstallTime && time < Main.CurrentTime)
			{
				s_num_pending_eggs++;
			}
		}
		
		s_cooldown = new Cooldown(SAVE_KEY_COOLDOWN);
		
		// A player with more than one random egg box is treated as having unlocked random eggs,
		// whatever the saved candy count.
		if (Statistics.NumRandomEggBox > 1)
		{
			IsRandomEggUnlocked = true;
		}
		
		count_eggs();
	}
	
	// Spawns a new Egg
	public static Egg create_egg(EggDefinition definition, EggSource source)
	{
		if (definition == null) { return null; }
		
		int index = 0;
		string hex = ZooHelper.get_available_hex(s_eggs, s_hex_values_egg, SAVE_KEY_NUM_HEX_VALUES_EGG, out index);
		if (!s_eggs.is_index_valid(index) ||
			string.IsNullOrEmpty(hex) ||
			s_eggs[index] != null)
		{ return null; }
		
		Egg egg = new Egg(definition, hex, source);
		s_eggs[index] = egg;
		count_eggs();
		return egg;
	}
	
	// Spawns a new Egg by type
	public static Egg create_egg(EggType egg_type, EggSource source)
	{
		EggDefinition definition = get_definition(egg_type);
		if (definition == null) { return null; }
		return create_egg(definition, source);
	}
	
	// Spawns a new Egg from an EggBox
	public static Egg create_egg(EggBox egg_box)
	{
		if (egg_box == null) { return null; }
		Egg egg =
			egg_box.Definition == null ?
			create_egg_random(egg_box.EggSource) :
			create_egg(egg_box.Definition, egg_box.EggSource);
		return egg;
	}
	
	// Spawns a new Egg Box
	public static EggBox create_egg_box(EggSource source)
	{
		return create_egg_box(get_definition_random(), source);
	}
	
	// Spawns a new Egg Box
	public static EggBox create_egg_box(EggDefinition definition, EggSource source)
	{
		if (definition == null) { return null; }
		
		int index = 0;
		string hex = ZooHelper.get_available_hex(s_egg_boxes, s_hex_values_egg_box, SAVE_KEY_NUM_HEX_VALUES_EGG_BOX, out index);
		if (!s_egg_boxes.is_index_valid(index) ||
			string.IsNullOrEmpty(hex) ||
			s_egg_boxes[index] != null)
		{ return null; }
		
		EggBox egg_box = new EggBox(definition, hex, source);
		s_egg_boxes[index] = egg_box;
		IsSpawnReady = false;
		
		// A running cooldown is left alone, so a second box spawned during it does not extend or
		// restart the timer.
		if (!s_cooldown.IsActive)
		{	// Starting the cooldown for ALL drops
			s_cooldown.start(get_online_cooldown());
		}
		
		if(definition.IsHybrid &&
			source == EggSource.Objective)
		{	// Re-evaluate hybrid objective
			// A hybrid box from the objective resets the flag, so the next hybrid needs another
			// full round of hatches from evaluate_hybrid_requirements.
			IsHybridObjectiveComplete = false;
		}
		
		return egg_box;
	}
	
	// Spawns a new randomized Egg
	public static Egg create_egg_random(EggSource source)
	{
		return create_egg(get_definition_random(), source);
	}
	
	// Destroys an Egg on the logical level
	public static void destroy(Egg egg)
	{
		if (egg == null) { return; }
		if (s_eggs_to_destroy == null) { s_eggs_to_destroy = new List<Egg>(1); }
		// A second destroy request for the same egg is ignored. Destruction is deferred to one
		// batched call through wait_to_call.
		if (s_eggs_to_destroy.Contains(egg)) { return; }
		
		s_eggs_to_destroy.Add(egg);
		ManagerSingleton<EggManager>.wait_to_call(on_wait_to_destroy_eggs, ref s_wait_to_destroy_eggs);
	}
	
	// Destroys an EggBox on the logical level
	public static void destroy(EggBox egg_box)
	{
		if (egg_box == null) { return; }
		if (s_egg_boxes_to_destroy == null) { s_egg_boxes_to_destroy = new List<EggBox>(1); }
		if (s_egg_boxes_to_destroy.Contains(egg_box)) { return; }
		
		s_egg_boxes_to_destroy.Add(egg_box);
		ManagerSingleton<EggManager>.wait_to_call(on_wait_to_destroy_egg_boxes, ref s_wait_to_destroy_egg_boxes);
	}
	
	// Flags Egg for destruction
	public static bool donate_egg(Egg egg)
	{
		if (egg == null || egg.IsInHabitat) { return false; }
		// Donating while the cooldown runs adds m_donation_cooldown to it. Once the hybrid
		// objective is complete, donations leave the cooldown unchanged.
		if (s_cooldown.IsActive && !IsHybridObjectiveComplete)
		{	// Account for the time donation
			s_cooldown.add(ManagerSingleton<EggManager>.Data.m_donation_cooldown);
		}
		
		destroy(egg);
		
		if (on_egg_donation_event != null)
		{ on_egg_donation_event(egg); }
		return true;
	}
	
	// Destroys Eggs and reduces the cooldown
	public static bool donate_eggs(List<Egg> eggs)
	{
		if (eggs.is_null_or_empty()) { return false; }
		for (int i = 0; i < eggs.Count; i++)
		{
			// Stops at the first egg that cannot be donated. Eggs earlier in the list have already
			// been queued for destruction, so a false result can still mean a partial donation.
			if (!donate_egg(eggs[i])) { return false; }
		}

		return true;
	}
	
	// When you hatch an Egg this is the function you're looking for to calculate the Animal
	public static AnimalType get_animal_type_to_hatch(Egg egg)
	{
		if (egg == null) { return AnimalType.Invalid; }
		
		List<AnimalTypeWeight> candidates = null;
		
		if (egg.IsHybrid)
		{
			candidates = get_candidates_hybrid(egg);
		}
		
		// A hybrid egg with no eligible candidates falls back to the regular pool for its habitat.
		if (candidates.is_null_empty())
		{ candidates = get_candidates(egg, egg.HabitatType); }
		
		AnimalTypeWeight animal_weight = candidates.get_random_weighted_entry();
		return animal_weight != null ? animal_weight.AnimalType : AnimalType.Invalid;	// Weighting
	}
	
	// Returns a list of possible Animals an Egg can hatch
	public static AnimalType[] get_candidate_animal_types(Egg egg)
	{
		if (egg == null) { return AnimalEnums.EMPTY_ANIMAL_TYPE; }
		return get_candidate_animal_types(egg, egg.HabitatType);
	}
	
	// Returns a list of possible Animals an Egg can hatch
	public static AnimalType[] get_candidate_animal_types(Egg egg, HabitatType habitat_type)
	{
		if (egg == null) { return AnimalEnums.EMPTY_ANIMAL_TYPE; }
		
		List<AnimalTypeWeight> candidates = get_candidates(egg, habitat_type);
		List<AnimalType> animal_types = new List<AnimalType>(candidates.Count);
		for (int i = 0; i < candidates.Count; i++)
		{
			AnimalTypeWeight candidate = candidates[i];
			candidate.cache_weight();
			// Weights are cached first, and animals with zero weight are left out of the listed
			// candidates.
			if (candidate.Weight > 0)
			{
				animal_types.Add(candidate.AnimalType);
			}
		}
		
		return animal_types.ToArray();
	}
	
	// Returns an Egg
	public static Egg get_egg(string hex)
	{
		if (string.IsNullOrEmpty(hex)) { return null; }
		
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if(egg != null && egg.Hex == hex)
			{ return egg; }
		}
		
		return null;
	}
	
	// Returns an Egg from the specified Habitat Socket
	public static Egg get_egg_at_socket(int socket_index)
	{
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if(egg != null &&
				egg.SocketIndex == socket_index)
			{ return egg; }
		}
		
		return null;
	}
	
	// Returns an EggBox from the specified Habitat Socket
	public static EggBox get_egg_box_at_socket(int socket_index)
	{
		for (int i = 0; i < s_egg_boxes.Count; i++)
		{
			EggBox egg_box = s_egg_boxes[i];
			if(egg_box != null &&
				egg_box.SocketIndex == socket_index)
			{ return egg_box; }
		}
		
		return null;
	}
	
	public static float get_egg_hybrid_progress(out int current, out int requirement, int offset = 0)
	{	// Ex. Hatching 6 eggs, the first 5 will HAVE to be of the same type
		// The offset lets a caller preview progress after further hatches without changing the
		// statistic.
		current = Statistics.get_num_eggs_hatched() + offset;
		requirement = 0;
		// Each requirement is consumed in turn. With requirements [5, 6] and 8 hatches, 5 is
		// consumed, leaving 3, and 3 < 6 stops the loop, giving 3 / 6 = 0.5.
		for (int i = 0; i < s_egg_hybrid_requirements.Count; i++)
		{
			requirement = s_egg_hybrid_requirements[i];
			if (current < requirement) { break; }
			current -= requirement;
		}
		// Rotating through
		
		if (requirement <= 0) { return 0; }
		// After the list is exhausted, the last requirement repeats. With [5, 6] and 20 hatches, 9
		// remain against 6, and 9 % 6 = 3 gives 0.5 again.
		current %= requirement;
		return current / (float)requirement;
	}
	
	// Returns a collection of all Eggs
	public static List<Egg> get_eggs()
	{
		return s_eggs;
	}
	
	// Returns the base asset used by a particular Egg
	public static EggDefinition get_definition(Egg egg)
	{
		if (egg == null) { return null; }
		return get_definition(egg.EggType);
	}
	
	// Returns the base asset used by a particular Egg
	public static EggDefinition get_definition(EggSource source)
	{
		if(source == EggSource.Objective && IsHybridObjectiveComplete && IsHybridUnlocked)
		{
			return get_definition_hybrid();
		}
		
		if(source == EggSource.Random)
		{
			return get_definition_random();
		}

		return null;
	}

	// Returns the base asset used by a particular Egg Box
	public static EggDefinition get_definition(EggType egg_type)
	{
		if (egg_type == EggType.Invalid) { return null; }
		
		EggDefinition[] definitions = ManagerSingleton<EggManager>.Data.m_definitions;
		for (int i = 0; i < definitions.Length; i++)
		{
			EggDefinition definition = definitions[i];
			if(definition.EggType == egg_type)
			{ return definition; }
		}
		
		return null;
	}
	
	// Returns the base asset for producing a hybrid
	public static EggDefinition get_definition_hybrid()
	{
		EggDefinition[] definitions = ManagerSingleton<EggManager>.Data.m_definitions;
		for (int i = 0; i < definitions.Length; i++)
		{
			EggDefinition definition = definitions[i];
			if(definition.IsHybrid)
			{ return definition; }
		}
		
		return null;
	}
	
	// Returns a random base asset
	public static EggDefinition get_definition_random()
	{
		// Pick a random egg set beyond the fixed eggs
		Rarity rarity_min = Rarity.Invalid;
		Rarity rarity_max = Rarity.Invalid;
		// The first random boxes follow a fixed egg type list, indexed by how many random boxes
		// the player already has. Past the end of the list, the rarity is rolled instead.
		EggType type = s_initial_egg_type.value_or_default(Statistics.NumRandomEggBox, EggType.Invalid);
		
		if (type != EggType.Invalid)
		{	// Fixed the egg drops specifically for early game by number
			rarity_min = type.get_rarity_min();
			rarity_max = type.get_rarity_max();
		}
		
		if (rarity_min == Rarity.Invalid || rarity_max == Rarity.Invalid)
		{	// Pick a starting rarity, modified by offset values
			get_random_rarity(out rarity_min, out rarity_max);
		}
		
		EggDefinition[] definitions = ManagerSingleton<EggManager>.Data.m_definitions;
		List<EggDefinition> eggs = new List<EggDefinition>(definitions.Length);
		EggDefinition definition = null;
		
		// Create a subset of valid Eggs
		for (int i = 0; i < definitions.Length; i++)
		{
			definition = definitions[i];
			// A definition qualifies only if its whole rarity span lies inside the chosen range.
			if(definition.RarityMin >= rarity_min && definition.RarityMax <= rarity_max)
			{
				eggs.Add(definition);
			}
		}
		
		definition = eggs.get_random_weighted_entry();	// Weighted random selection
		if (definition == null)
		{
			// If no definition fits the range, any weighted definition is used, then the first
			// one, so a non-empty definition array always yields a result.
			definition = definitions.get_random_weighted_entry() ?? definitions.first();
		}
		
		return definition;
	}
	
	// Returns the Egg with the highest progress value towards hatching
	public static Egg get_egg_next_to_hatch()
	{
		Egg egg_near = null;
		
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if(egg == null) { continue; }
			
			// Any egg that is ready wins immediately. Otherwise the incubating egg with the fewest
			// seconds remaining is chosen.
			if(egg.IsReadyToHatch) { return egg; }	// Return single ready Egg
			if(!egg.IsIncubating) { continue; }		// This is just a formality
			
			if(egg_near == null)
			{	// First time
				egg_near = egg;
			}
			else
			{
				if(egg.SecondsRemaining < egg_near.SecondsRemaining)
				{	// Mark as nearest
					egg_near = egg;
				}
			}
		}
		
		return egg_near;
	}
	
	// Returns the incubating Egg
	public static Egg get_egg_incubating()
	{
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if(egg != null &&
				egg.IsIncubating)
			{ return egg; }
		}
		
		return null;
	}
	
	public static double get_next_offline_time()
	{
		// Reads the first scheduled offline time.
		return s_offline_times.first();
	}
	
	// Returns how many Eggs of type exist
	public static int get_num_eggs(HabitatType habitat_type)
	{
		int total = 0;
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if(egg != null && egg.HabitatType == habitat_type)
			{ total++; }
		}
		
		return total;
	}
	
	public static string get_sprite(EggType egg_type)
	{
		return string.Empty;
	}
	
	public static ResourceID get_world_obect_id(Egg egg)
	{
		return egg != null ? get_world_obect_id(egg.EggType) : null;
	}
	
	public static ResourceID get_world_obect_id(EggType egg_type)
	{
		EggDefinition def = get_definition(egg_type);
		return def != null ? def.WorldObjectID : null;
	}
	
	public static bool is_any_egg_incubating()
	{
		Egg Egg = get_egg_incubating();
		return Egg != null;
	}
	
	public static bool is_incent_available(out string message)
	{
		message = string.Empty;
		refresh_time_video_reset();
		
		if (NumVideosWatched >= ABVariables.EGG_VIDEO_ACCELERATION_LIMIT_GLOBAL.Value)
		{
			message = Localization.Get("ERROR_EGG_VIDEO_LIMIT_GLOBAL");
			return false;
		}
		
		return IncentivizeManager.is_available(IncentType.Video, out message);
	}
	
	public override void on_stop_all_coroutines()
	{
		// The handles are cleared so start_coroutine and wait_to_call create fresh coroutines
		// afterwards.
		base.on_stop_all_coroutines();
		s_coroutine_offline = null;
		s_coroutine_online = null;
		s_wait_to_destroy_egg_boxes = null;
		s_wait_to_destroy_eggs = null;
	}
	
	// Replay
	public static void refresh()
	{
		refresh_time_video_reset();
		start_coroutine(offline_coroutine(), ref s_coroutine_offline);
		start_coroutine(online_coroutine(), ref s_coroutine_online);
		wait_for_egg_ready_to_hatch();
	}
	
	
	static void add_listeners()
	{
		// Removing first keeps repeated setup calls from subscribing twice.
		remove_listeners();
		Egg.on_egg_accelerated_event += on_egg_accelerated_listener;
		Egg.on_egg_hatched_event += on_egg_hatched_listener;
		LineageManager.on_lineage_changed_event += on_lineage_changed_listener;
		ProductCandy.on_product_candy_purchased_event += on_product_candy_purchased_listener;
		QueueManager.on_queue_egg_changed_event += on_queue_egg_changed_listener;
	}
	
	static void remove_listeners()
	{
		Egg.on_egg_accelerated_event -= on_egg_accelerated_listener;
		Egg.on_egg_hatched_event -= on_egg_hatched_listener;
		LineageManager.on_lineage_changed_event -= on_lineage_changed_listener;
		ProductCandy.on_product_candy_purchased_event -= on_product_candy_purchased_listener;
		QueueManager.on_queue_egg_changed_event -= on_queue_egg_changed_listener;
	}
	
	// Appends a set of valid candidates who can hatch
	static void add_candidates(Egg egg, AnimalDefinition[] animal_definitions, Dictionary<AnimalType, AnimalTypeWeight> animal_type_weights)
	{
		// With no egg, the full range from _01 to _05 is used.
		Rarity rarity_min = egg != null ? egg.RarityMin : Rarity._01;
		Rarity rarity_max = egg != null ? egg.RarityMax : Rarity._05;
		
		for (int j = 0; j < animal_definitions.Length; j++)
		{	// Determining candidates by rarity
			AnimalDefinition animal_definition = animal_definitions[j];
			// Hybrid animals and locked animals never enter the regular candidate pool. Hybrids
			// come only from get_candidates_hybrid.
			if (animal_definition.IsHybrid ||
				!AnimalManager.is_unlocked(animal_definition)) { continue; }
			
			Rarity animal_rarity = animal_definition.Rarity;
			if (animal_rarity < rarity_min || animal_rarity > rarity_max) { continue; }
			
			AnimalType animal_type = animal_definition.AnimalType;
			// Assigning by key means an animal found again, for example through the lineage
			// fallback, replaces its earlier weight instead of duplicating it.
			animal_type_weights[animal_type] = new AnimalTypeWeight(animal_type, animal_definition.EggWeight);
		}
	}
	
	// Recounts number of existent eggs
	static void count_eggs()
	{
		NumEggs = 0;
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			// Slots holding an egg without a definition are not counted.
			if (egg != null && egg.Definition != null)
			{
				NumEggs++;
			}
		}
	}
	
	// Removes an Egg Box from the pool
	static void destroy_egg_boxes()
	{
		if (s_egg_boxes_to_destroy.is_null_empty()) { return; }
		
		for (int i = 0; i < s_egg_boxes_to_destroy.Count; i++)
		{
			EggBox egg_box = s_egg_boxes_to_destroy[i];
			egg_box.destroy();
		}
		
		// Boxes whose destroy cleared their definition are detected that way, and their slots are
		// freed for reuse.
		for (int i = 0; i < s_egg_boxes.Count; i++)
		{
			EggBox egg_box = s_egg_boxes[i];
			if (egg_box != null && egg_box.Definition == null)
			{
				s_egg_boxes[i] = null;
			}
		}
		
		s_egg_boxes_to_destroy.Clear();
	}
	
	// Removes an Egg from the pool
	static void destroy_eggs()
	{
		if (s_eggs_to_destroy.is_null_empty()) { return; }
		
		for (int i = 0; i < s_eggs_to_destroy.Count; i++)
		{
			Egg egg = s_eggs_to_destroy[i];
			// The egg is removed from its habitat before it is destroyed.
			HabitatManager.remove_egg(egg);
			egg.destroy();
		}
		
		for (int i = 0; i < s_eggs.Count; i++)
		{
			Egg egg = s_eggs[i];
			if (egg != null && egg.Definition == null)
			{
				s_eggs[i] = null;
			}
		}
		
		s_eggs_to_destroy.Clear();
		// The egg is recounted and the hatch wait is rebuilt, since the removed egg may have been
		// the one being timed.
		count_eggs();
		wait_for_egg_ready_to_hatch();
	}
	
	static void evaluate_hybrid_requirements()
	{
		if (!IsHybridUnlocked)
		{	// Check if hybrid is unlocked yet
			AnimalType[] base_animal_types = AnimalManager.get_animal_types_base(true);
			AnimalDefinition[] hybrid_definitions = AnimalManager.get_definitions_hybrid(base_animal_types);
			IsHybridUnlocked = hybrid_definitions.Length > 0;
		}
		
		if(IsHybridObjectiveComplete) { return; }
		
		// A player must hatch a specific number of eggs before a Hybrid Egg can spawn
		if (Statistics.get_num_eggs_hatched() < s_egg_hybrid_requirements.first()) { return; }
		
		int current = 0;
		int requirement = 0;
		float progress = get_egg_hybrid_progress(out current, out requirement);
		// Progress is zero only when the hatch count lands exactly on a requirement boundary. That
		// is the moment the objective completes.
		if (progress > 0) { return; }
		
		// Sufficient number of eggs has been hatched
		IsHybridObjectiveComplete = true;
		IsSpawnReady = true;
	}
	
	// Weighted list of possible animal candidates
	static List<AnimalTypeWeight> get_candidates(Egg egg, HabitatType habitat_type)
	{
		if (egg != null && egg.IsReadyToHatch && egg.IsBasic)
		{	// Basic egg has a fixed character assigned
			// The first basic hatches return one fixed animal, chosen by how many basic eggs have
			// hatched. Once the list runs out, normal weighting applies.
			AnimalType animal_type = s_initial_animal_type.value_or_default(Statistics.get_num_eggs_hatched_basic(), AnimalType.Invalid);
			if (animal_type != AnimalType.Invalid)
			{
				List<AnimalTypeWeight> candidates = new List<AnimalTypeWeight>();
				candidates.Add(new AnimalTypeWeight(animal_type, 1));
				return candidates;
			}
		}
		
		// Pick one of the existing Animal Category types
		List<AnimalCategoryWeight> animal_categories = new List<AnimalCategoryWeight>(EnumList.ANIMAL_CATEGORY.Length);
		// The Invalid category carries the global weight and competes with each inhabitant
		// category.
		animal_categories.Add(new AnimalCategoryWeight(AnimalCategory.Invalid, ABVariables.EGG_WEIGHT_ANIMAL_CATEGORY_GLOBAL.Value));
		
		// Pick an Animal Category type found within the Habitat/Egg & pick an Animal within that category
		List<AnimalType> inhabitant_animal_types = egg != null && egg.IsReadyToHatch ? egg.AnimalTypes : HabitatManager.get_animal_types_base(habitat_type);
			// ^ Do not include free loader inhabitants
		AnimalCategory[] inhabitant_animal_categories = EnumHelper.get_animal_categories(inhabitant_animal_types);
		int weight_animal_category = ABVariables.EGG_WEIGHT_ANIMAL_CATEGORY_INHABITANT.Value;
		for (int i = 0; i < inhabitant_animal_categories.Length; i++)
		{
			animal_categories.Add(new AnimalCategoryWeight(inhabitant_animal_categories[i], weight_animal_category));
		}
		
		AnimalCategoryWeight animal_category_weight = animal_categories.get_random_weighted_entry();
		AnimalCategory cateogory_type = animal_category_weight != null ? animal_category_weight.AnimalCategory : AnimalCategory.Invalid;	// Weighting
		
		Dictionary<AnimalType, AnimalTypeWeight> animal_type_weights = new Dictionary<AnimalType, AnimalTypeWeight>(EnumList.ANIMAL_TYPE.Length);
		
		// Pull candidates from the picked category
		AnimalDefinition[] animal_definitions = AnimalManager.get_definitions(cateogory_type);
		add_candidates(egg, animal_definitions, animal_type_weights);
		
		// If the picked category yields no unlocked animal in range, candidates come from the
		// active lineage instead.
		if (animal_type_weights.is_null_or_empty())
		{	// Fall back to the lineage type instead
			animal_definitions = AnimalManager.get_definitions(LineageManager.ActiveLineageType, true);
			add_candidates(egg, animal_definitions, animal_type_weights);
		}
		
		// Increase weights for Animal Types within the Habitat
		int weight_animal_type = ABVariables.EGG_WEIGHT_ANIMAL_TYPE_INHABITANT.Value;
		for (int i = 0; i < inhabitant_animal_types.Count; i++)
		{
			AnimalType animal_type = inhabitant_animal_types[i];
			if (animal_type_weights.ContainsKey(animal_type))
			{
				// The bonus applies only to animals already among the candidates. It never adds
				// new ones.
				animal_type_weights[animal_type].WeightBonus += weight_animal_type;
			}
		}

		return new List<AnimalTypeWeight>(animal_type_weights.Values);
	}
	
	static List<AnimalTypeWeight> get_candidates_hybrid(Egg egg)
	{
		if (egg == null || !egg.IsHybrid) { return null; }
		
		List<AnimalTypeWeight> candidates = new List<AnimalTypeWeight>(3);
		
		// Check state of unlocking the hybrid animal
		AnimalDefinition hybrid_definition = AnimalManager.get_definition_hybrid(egg.AnimalTypes);
		if (AnimalManager.is_unlocked(hybrid_definition))
		{
			candidates.Add(new AnimalTypeWeight(hybrid_definition.AnimalType, hybrid_definition.EggWeight));
		}
		
		// Before any hybrid has hatched, a non-product egg offers only the hybrid animal when its
		// weight is positive. Otherwise the two parent types are added with their fancy weights.
		if(egg.EggSource != EggSource.Product &&
			hybrid_definition != null && hybrid_definition.EggWeight > 0 &&
			Statistics.get_num_eggs_hatched(EggType.Hybrid) == 0)
		{	// If hybrid animal is unlocked, the Pri or Sec animal types
			return candidates;
		}
		
		hybrid_definition = AnimalManager.get_definition(egg.AnimalTypes.first_enum(AnimalType.Invalid));
		if (AnimalManager.is_unlocked(hybrid_definition))
		{
			candidates.Add(new AnimalTypeWeight(hybrid_definition.AnimalType, hybrid_definition.EggWeightFancy));
		}
		
		hybrid_definition = AnimalManager.get_definition(egg.AnimalTypes.last_enum(AnimalType.Invalid));
		if (AnimalManager.is_unlocked(hybrid_definition))
		{
			candidates.Add(new AnimalTypeWeight(hybrid_definition.AnimalType, hybrid_definition.EggWeightFancy));
		}
		
		return candidates;
	}
	
	// Defaults to the values, lower is faster, loaded from Dashboard
	static double get_offline_interval()
	{
		// Negative perk totals are clamped to zero, so perks can only shorten the interval.
		double perk_bonus = System.Math.Max(0, PerkManager.get_total_value(PerkType.EggSpawnCooldown));
		return ABVariables.EGG_SPAWN_OFFLINE_INTERVAL.Value - perk_bonus;
	}
	
	// Defaults to the values, higher is slower, loaded from Dashboard
	static double get_online_cooldown()
	{	// Pending Eggs overrides every cooldown
		// Pending eggs make the cooldown and the online interval one second, so they are released
		// quickly, one per pass.
		if (s_num_pending_eggs > 0) { return 1; }
		double perk_bonus = System.Math.Max(0, PerkManager.get_total_value(PerkType.EggSpawnCooldown));
		return ABVariables.EGG_SPAWN_ONLINE_COOLDOWN.Value - perk_bonus;
	}
	
	// Defaults to the values, lower is slower, loaded from Dashboard
	static double get_online_interval()
	{	// Pending Eggs overrides every cooldown
		if (s_num_pending_eggs > 0) { return 1; }
		return ABVariables.EGG_SPAWN_ONLINE_INTERVAL.Value;
	}
	
	// Recalculate random Egg spawn rate
	static bool get_random_chance_offline()
	{
		float penalty = ABVariables.EGG_OFFLINE_COEFFICIENT_EMPTY.Value;
		float num_eggs = get_num_eggs(HabitatType.Invalid);
		float num_habitats = HabitatManager.get_num_habitats_egg_empty(LineageManager.ActiveLineageType);
		
		float spawn = ABVariables.EGG_OFFLINE_SPAWN_BASE.Value;
		float spawn_min = ABVariables.EGG_OFFLINE_SPAWN_MIN.Value;
		// Each empty egg habitat without a matching egg raises the chance by the penalty, and the
		// minimum is the floor. With a base of 0.2, a penalty of 0.1, 3 empty habitats and 1 egg,
		// the chance is 0.4.
		float chance = Mathf.Max(spawn_min, spawn + (num_habitats - num_eggs) * penalty);
		
		float rng = UnityEngine.Random.value;
		// The roll and the threshold are kept for inspection. A spawn happens when rng < chance.
		OfflineRNG = new KeyValuePair<float, float>(rng, chance);
		return rng < chance;
	}
	
	// Recalculate random Egg spawn rate
	static bool get_random_chance_online()
	{
		float penalty = ABVariables.EGG_ONLINE_COEFFICIENT_EMPTY.Value;
		float decay = ABVariables.EGG_ONLINE_DECAY.Value;
		float num_eggs = get_num_eggs(HabitatType.Invalid);
		float num_habitats = HabitatManager.get_num_habitats_egg_empty(LineageManager.ActiveLineageType);
		
		float spawn = ABVariables.EGG_ONLINE_SPAWN_BASE.Value;
		float spawn_min = ABVariables.EGG_ONLINE_SPAWN_MIN.Value;
		// The divisor compounds with session length. When decay is above 1, the chance shrinks
		// toward spawn_min the longer the session runs.
		float seconds = Mathf.Pow(decay, (float)Main.SecondsCurrentSession);	// Compound interest
		// A zero divisor would make the division undefined, so no egg spawns on that pass.
		if (seconds == 0) { return false; }
		float chance = Mathf.Max(spawn_min, (spawn + (num_habitats - num_eggs) * penalty) / seconds);
		
		float rng = UnityEngine.Random.value;
		OnlineRNG = new KeyValuePair<float, float>(rng, chance);
		return rng < chance;
	}
	
	// Picks the rarity range, widened by perks
	static void get_random_rarity(out Rarity rarity_min, out Rarity rarity_max)
	{
		int min = EnumHelper.get_int(Rarity._01);
		int max = EnumHelper.get_int(Rarity._05);
		
		// The perk widens the range only when its value exceeds 1. Random.Range with ints excludes
		// the upper bound, so with a bonus of 1.5 each bound rises by 0 or 1.
		double perk_bonus = PerkManager.get_total_value(PerkType.EggRarity);
		if(perk_bonus > 1)
		{	// Even if the value is a decimal
			min = UnityEngine.Random.Range(min, (int)System.Math.Ceiling(min + perk_bonus));
			max = UnityEngine.Random.Range(max, (int)System.Math.Ceiling(max + perk_bonus));
		}
		
		rarity_min = EnumHelper.get_rarity(min);
		rarity_max = EnumHelper.get_rarity(max);
	}
	
	// Queued Egg can be hatched based on remaining incubation time
	static void on_wait_for_egg_ready_to_hatch_complete()
	{
		s_wait_for_hatchable_egg = null;
		wait_for_egg_ready_to_hatch();
	}
	
	static void on_wait_to_destroy_egg_boxes()
	{
		s_wait_to_destroy_egg_boxes = null;
		destroy_egg_boxes();
	}
	
	static void on_wait_to_destroy_eggs()
	{
		s_wait_to_destroy_eggs = null;
		destroy_eggs();
	}
	
	// Timestamp of when to reset video limit
	static void refresh_time_video_reset()
	{
		if (Main.CurrentTime < TimeVideoReset) { return; }
		
		TimeVideoReset = Main.Midnight;
		NumVideosWatched = 0;
	}
	
	// Wait until the next Egg is ready to hatch
	static void wait_for_egg_ready_to_hatch()
	{
		// Any earlier wait is stopped first, so only one timer targets the next egg.
		stop_coroutine(ref s_wait_for_hatchable_egg);
		
		Egg egg = get_egg_next_to_hatch();
		if (egg == null) { return; }
		
		// A positive remaining time schedules a recheck. At zero or below, the ready event fires
		// now.
		if (egg.SecondsRemaining > 0)
		{
			wait_to_call(on_wait_for_egg_ready_to_hatch_complete, ref s_wait_for_hatchable_egg, egg.SecondsRemaining);
		}
		else
		{
			if (on_egg_ready_to_hatch_event != null)
			{ on_egg_ready_to_hatch_event(egg); }
		}
	}
	
	
	// Wait until an offline time, spawns an Egg based on RNG sequence
	static System.Collections.IEnumerator offline_coroutine()
	{
		bool is_infinite = true;
		while (is_infinite)
		{
			double interval = get_offline_interval();
			TimeOfflineEvaluation = Main.CurrentTime + interval;
			yield return TimeHelper.get_yield(interval);
			
			// Failed checks use continue rather than break, so the coroutine keeps polling at each
			// interval.
			if (!IsRandomEggUnlocked || !IsUnlocked) { continue; }
			if (IsMaxed) { continue; }
			if (!get_random_chance_offline())
			{
				continue;
			}
			
			// The number of times already scheduled selects the next delay from the offline
			// schedule.
			int index = s_offline_times.Count;
			double delay = s_offline_seconds.value_or_default(index);
			// A missing or non-positive delay means the schedule is exhausted. The loop ends and
			// the coroutine handle is cleared, so refresh can start it again.
			if (delay <= 0) { break; }
			
			double time = Main.CurrentTime + delay;
			SaveSystem.set_double(string.Format(SAVE_KEY_OFFLINE_TIME, index.ToString("00")), time);
			s_offline_times.Add(time);
		}
		
		s_coroutine_offline = null;
	}
	
	
	// Wait until an online time, spawns an Egg based on RNG sequence
	static System.Collections.IEnumerator online_coroutine()
	{
		bool is_infinite = true;
		while (is_infinite)
		{
			double interval = get_online_interval();
			TimeOnlineEvaluation = Main.CurrentTime + interval;
			yield return TimeHelper.get_yield(interval);
			
			if (!IsRandomEggUnlocked || !IsUnlocked) { continue; }
			
			if (IsMaxed)
			{
				// When eggs are at the cap, pending eggs are dropped, not deferred.
				s_num_pending_eggs = 0;	// Discard pending Eggs
				continue;
			}
			// Only one spawn can be ready at a time. The cooldown or a full queue also blocks the
			// roll.
			if (IsSpawnReady || IsOnCooldown || QueueManager.IsMaxed) { continue; }
			// No new spawn is offered while a hybrid egg is on the board.
			if (BoardManager.get_egg(EggType.Hybrid) != null)
			{	// Wait until hybrid is hatched
				continue;
			}
			
			// Pending eggs take priority over the random roll and use no chance.
			if (s_num_pending_eggs > 0)
			{// Pending Eggs, spawned due to activity during other states
				s_num_pending_eggs--;
				IsSpawnReady = true;
			}
			else if (get_random_chance_online())
			{
				IsSpawnReady = true;
			}
		}
		
		s_coroutine_online = null;
	}
	
	
	static void on_egg_accelerated_listener(Egg egg)
	{
		wait_for_egg_ready_to_hatch();
	}
	
	static void on_egg_hatched_listener(Egg egg, Animal animal)
	{
		destroy(egg);
		evaluate_hybrid_requirements();
	}
	
	static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
	{
		refresh();
	}
	
	static void on_product_candy_purchased_listener(ProductCandy product, CandyBox candy_box, ValidationBehavior source)
	{
		// Purchases are counted only before random eggs unlock, once the egg system is unlocked,
		// and after at least one egg has hatched.
		if (IsRandomEggUnlocked || !IsUnlocked) { return; }
		if (Statistics.get_num_eggs_hatched() == 0) { return; }
		
		NumPurchaseProductCandy++;
		// Checked after the increment, so the purchase that reaches the requirement immediately
		// makes a spawn ready.
		if (IsRandomEggUnlocked)
		{
			IsSpawnReady = true;
		}
	}
	
	static void on_queue_egg_changed_listener(QueuedEgg queued_egg, bool is_queued)
	{
		if (is_queued)
		{
			// Queuing an egg consumes the ready spawn.
			IsSpawnReady = false;
		}
	}
}
