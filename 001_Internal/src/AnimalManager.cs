using System;
using System.Collections.Generic;
using UnityEngine;

// Handles the life cycle of all animals: the animal definitions, which animal types are unlocked,
// the collection of owned animals, its capacity, and donations
public class AnimalManager : ManagerSingleton<AnimalManager>
{
	// PSA: Modifying these values will delete ALL of your save data.
	const string SAVE_KEY_COLLECTION_CAPACITY		= "AnimalManager::CollectionCapacity";
	const string SAVE_KEY_IS_COLLECTION_UNLOCKED	= "AnimalManager::IsCollectionUnlocked";
	const string SAVE_KEY_IS_UNLOCKED				= "AnimalManager::IsUnlocked{0}";
	const string SAVE_KEY_NUM_HEX_VALUES			= "AnimalManager::NumHexValues";
	
	[SerializeField] AnimalDefinitionLineage[] m_definitions;			// Every animal, per lineage
	[SerializeField] AnimalDefinitionCategory[] m_definitions_category;	// Animal categories and their sprites
	[SerializeField] AnimalDefinitionName[] m_definitions_name;			// Weighted pool of display names
	[SerializeField] int m_collection_capacity;						// How many animals the collection holds at first
	[SerializeField] int m_collection_capacity_max;					// How far the collection can be expanded
	[SerializeField] double[] m_donation_amounts;						// Perk currency paid for a donated animal, by rarity
	
	// Static variables are & aren't reset between playthroughs
	// When adding a new static variable, ensure you are resetting it appropriately
	
	// Pool of Animals
	static List<Animal> s_animals;							// Index i always pairs with the hex value to_hex(i); donated slots are null
	static List<Animal> s_animal_collection;				// The live animals, in slot order
	static List<string> s_hex_values;
	static AnimalDefinition[] s_definitions;
	static Dictionary<AnimalType, AnimalDefinition> s_definition_map;
	
	// Events
	public static event Action on_animal_collection_capacity_event;
	public static event Action<Animal, CurrencyDelta> on_animal_donation_event;
	public static event Action<AnimalType> on_animal_type_unlocked_event;
	
	// Properties
	public static int NumAnimals { get; private set; }				// How many animals exist
	public static int NumAnimalsOutOfHabitat { get; private set; }	// How many animals wait outside a habitat
	
	public static AnimalCategory AnimalCategoryFirst				// The category of the player's first animal
	{
		get
		{
			Animal animal = get_animal_oldest();
			return animal != null ? animal.AnimalCategory : AnimalCategory.Invalid;
		}
	}
	
	public static int CollectionCapacityMax
	{
		get { return ManagerSingleton<AnimalManager>.Data.m_collection_capacity_max; }
	}
	
	public static bool IsCapacityAtMax
	{
		get { return CollectionCapacity >= CollectionCapacityMax; }
	}
	
	public static bool IsCapacityOverflowing						// More animals are owned than the collection holds
	{
		get { return NumAnimals > CollectionCapacity; }
	}
	
	public static int NumAnimalTypesAcquired						// How many of the defined animal types have been acquired
	{
		get
		{
			int total = 0;
			for (int i = 0; i < s_definitions.Length; i++)
			{
				if (is_acquired(s_definitions[i], false)) { total++; }
			}
			return total;
		}
	}
	
	public static int NumDefinitions
	{
		get { return s_definitions.Length; }
	}
	
	// Persistent Properties - These values are saved in both the game's memory and disk
	public static int CollectionCapacity
	{
		get { return SaveSystem.get_int(SAVE_KEY_COLLECTION_CAPACITY, ManagerSingleton<AnimalManager>.Data.m_collection_capacity); }
		private set { SaveSystem.set_int(SAVE_KEY_COLLECTION_CAPACITY, value); }
	}
	
	public static bool IsCollectionUnlocked
	{
		get { return SaveSystem.get_bool(SAVE_KEY_IS_COLLECTION_UNLOCKED, false); }
		set { SaveSystem.set_bool(SAVE_KEY_IS_COLLECTION_UNLOCKED, value); }
	}
	
	// We cache how many animals were ever given a slot, so that we can cycle through them during load time
	static int NumHexValues
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_HEX_VALUES, 0); }
	}
	
	
	// Builds the definitions and reads every saved animal
	public static void setup()
	{
		add_listeners();
		setup_definitions();
		
		int num_animals = NumHexValues;
		s_animals = new List<Animal>(num_animals);
		s_hex_values = new List<string>(num_animals);
		
		for (int i = 0; i < num_animals; i++)
		{	// Read existing animals
			string hex = StringHelper.to_hex(i);
			s_hex_values.Add(hex);
			
			Animal animal = new Animal(hex);
			if (animal.AnimalType == AnimalType.Invalid)						// Donated or missing Definition
			{ animal.destroy(); animal = null; }
			
			// Null slots stay in the list so each index keeps matching its hex save key, and freed
			// slots can be reused by create_animal.
			s_animals.Add(animal);
		}
		
		count_animals();
	}
	
	// Replay
	public static void refresh()
	{
		// Every animal recomputes its profit and maturation with the current multipliers.
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			s_animal_collection[i].set_dirty();
		}
		count_animals();
	}
	
	// Creates a new Animal
	public static Animal create_animal(AnimalDefinition definition, AnimalSource source)
	{
		return create_animal(definition, false, source);
	}
	
	// Creates a new Animal, fancy or not
	public static Animal create_animal(AnimalDefinition definition, bool is_fancy, AnimalSource source)
	{
		if (definition == null) { return null; }
		
		int index = 0;
		string hex = ZooHelper.get_available_hex(s_animals, s_hex_values, SAVE_KEY_NUM_HEX_VALUES, out index);
		if (!s_animals.is_index_valid(index) ||
			string.IsNullOrEmpty(hex) ||
			s_animals[index] != null)
		{ return null; }
		
		// The first animals ever acquired take their profit from the Dashboard list.
		List<double> initial_profit_aux = StringHelper.parse_doubles(ABVariables.ANIMAL_INITIAL_PROFIT_AUX);
		double profit_aux = initial_profit_aux.value_or_default(Statistics.get_num_animals_acquired());
		
		// The new animal is counted before it is built, since it raises its acquired event while
		// being built.
		NumAnimals++;
		Animal animal = new Animal(definition, hex, is_fancy, profit_aux, source);
		s_animals[index] = animal;
		count_animals();
		return animal;
	}
	
	// Creates a new Animal of the lineage's definition for the type
	public static Animal create_animal(LineageType lineage_type, AnimalType animal_type, bool is_fancy, AnimalSource source)
	{
		return create_animal(get_definition(lineage_type, animal_type), is_fancy, source);
	}
	
	// Creates a number of Animals per type
	public static void create_animals(Dictionary<AnimalType, int> animal_types, AnimalSource source)
	{
		if (animal_types == null) { return; }
		foreach (KeyValuePair<AnimalType, int> pair in animal_types)
		{
			AnimalDefinition definition = get_definition(pair.Key);
			for (int i = 0; i < pair.Value; i++)
			{
				create_animal(definition, source);
			}
		}
	}
	
	// Removes an Animal from its habitat and the collection in exchange for perk currency
	public static bool donate_animal(Animal animal)
	{
		if (!is_in_collection(animal)) { return false; }
		HabitatManager.remove_animal(animal);
		
		CurrencyDelta currency_delta = get_donation(animal);
		CurrencyManager.add_amount(currency_delta);
		
		int index = s_animals.IndexOf(animal);
		s_animals[index] = null;
		animal.destroy();
		count_animals();
		
		if (on_animal_donation_event != null)
		{ on_animal_donation_event(animal, currency_delta); }
		return true;
	}
	
	// Donates every Animal in the list
	public static bool donate_animals(List<Animal> animals)
	{
		if (animals.is_null_empty()) { return false; }
		bool is_donated = true;
		for (int i = 0; i < animals.Count; i++)
		{
			is_donated &= donate_animal(animals[i]);
		}
		return is_donated;
	}
	
	// Returns the owned Animal of the type with the highest level
	public static Animal get_animal(AnimalType animal_type)
	{
		Animal result = null;
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			Animal animal = s_animal_collection[i];
			if (animal.AnimalType == animal_type && (result == null || animal.Level > result.Level))
			{ result = animal; }
		}
		
		return result;
	}
	
	// Returns every owned Animal
	public static List<Animal> get_animal_collection()
	{
		return s_animal_collection;
	}
	
	// Returns the Animal acquired first
	public static Animal get_animal_oldest()
	{
		Animal result = null;
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			Animal animal = s_animal_collection[i];
			if (result == null || animal.BirthTime < result.BirthTime)
			{ result = animal; }
		}
		
		return result;
	}
	
	// Returns the newest Animal outside a habitat while the collection is over capacity
	public static Animal get_animal_overflow()
	{
		if (!IsCapacityOverflowing) { return null; }
		
		Animal result = null;
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			Animal animal = s_animal_collection[i];
			if (animal.IsInHabitat) { continue; }
			if (result == null || animal.BirthTime >= result.BirthTime)
			{ result = animal; }
		}
		
		return result;
	}
	
	// Returns the defined Animal types of a category
	public static AnimalType[] get_animal_types(AnimalCategory animal_category)
	{
		AnimalDefinition[] definitions = get_definitions(animal_category);
		AnimalType[] animal_types = new AnimalType[definitions.Length];
		for (int i = 0; i < definitions.Length; i++)
		{
			animal_types[i] = definitions[i].AnimalType;
		}
		
		return animal_types;
	}
	
	// Returns the base (non hybrid) Animal types, or only those acquired
	public static AnimalType[] get_animal_types_base(bool is_acquired_only)
	{
		List<AnimalType> animal_types = new List<AnimalType>(s_definitions.Length);
		for (int i = 0; i < s_definitions.Length; i++)
		{
			AnimalDefinition definition = s_definitions[i];
			if (!definition.IsBaseType) { continue; }
			if (is_acquired_only && !is_acquired(definition.AnimalType)) { continue; }
			animal_types.Add(definition.AnimalType);
		}
		
		return animal_types.ToArray();
	}
	
	// Returns the base asset of an Animal type
	public static AnimalDefinition get_definition(AnimalType animal_type)
	{
		AnimalDefinition definition = null;
		if (s_definition_map != null)
		{ s_definition_map.TryGetValue(animal_type, out definition); }
		return definition;
	}
	
	// Returns the base asset of an Animal type within a lineage
	public static AnimalDefinition get_definition(LineageType lineage_type, AnimalType animal_type)
	{
		AnimalDefinitionLineage[] definitions = ManagerSingleton<AnimalManager>.Data.m_definitions;
		for (int i = 0; i < definitions.Length; i++)
		{
			if (definitions[i].LineageType == lineage_type)
			{ return definitions[i].get_definition(animal_type); }
		}
		
		return get_definition(animal_type);
	}
	
	// Returns the hybrid whose parents are the two types, in either order
	public static AnimalDefinition get_definition_hybrid(AnimalType animal_type_a, AnimalType animal_type_b)
	{
		for (int i = 0; i < s_definitions.Length; i++)
		{
			AnimalDefinition definition = s_definitions[i];
			if (definition.IsHybrid && definition.get_base_type_compatible(animal_type_a) == animal_type_b && animal_type_b != AnimalType.Invalid)
			{ return definition; }
		}
		
		return null;
	}
	
	// Returns the hybrid whose parents are the first and last types of the list
	public static AnimalDefinition get_definition_hybrid(IList<AnimalType> animal_types)
	{
		if (animal_types.is_null_empty()) { return null; }
		return get_definition_hybrid(animal_types[0], animal_types[animal_types.Count - 1]);
	}
	
	// Returns a random base asset among those that match
	public static AnimalDefinition get_definition_random(Predicate<AnimalDefinition> match)
	{
		AnimalDefinition[] definitions = get_definitions(match);
		if (definitions.Length == 0) { return null; }
		return definitions[UnityEngine.Random.Range(0, definitions.Length)];
	}
	
	// Returns every base asset
	public static AnimalDefinition[] get_definitions()
	{
		return s_definitions;
	}
	
	// Returns every base asset that matches
	public static AnimalDefinition[] get_definitions(Predicate<AnimalDefinition> match)
	{
		return Array.FindAll(s_definitions, match);
	}
	
	// Returns the base assets of a category
	public static AnimalDefinition[] get_definitions(AnimalCategory animal_category)
	{
		return get_definitions(x => x.AnimalCategory == animal_category);
	}
	
	// Returns the base assets of a lineage, or only those unlocked
	public static AnimalDefinition[] get_definitions(LineageType lineage_type, bool is_unlocked_only)
	{
		return get_definitions(x => x.LineageType == lineage_type && (!is_unlocked_only || is_unlocked(x)));
	}
	
	// Returns the base assets of the types
	public static AnimalDefinition[] get_definitions(IList<AnimalType> animal_types)
	{
		if (animal_types.is_null_empty()) { return AnimalDefinition.EMPTY_ARRAY; }
		
		List<AnimalDefinition> definitions = new List<AnimalDefinition>(animal_types.Count);
		for (int i = 0; i < animal_types.Count; i++)
		{
			AnimalDefinition definition = get_definition(animal_types[i]);
			if (definition != null) { definitions.Add(definition); }
		}
		
		return definitions.ToArray();
	}
	
	// Returns every base (non hybrid) asset
	public static AnimalDefinition[] get_definitions_base()
	{
		return get_definitions(x => x.IsBaseType);
	}
	
	// Returns the base assets of the parents of a hybrid type
	public static AnimalDefinition[] get_definitions_base(AnimalType animal_type)
	{
		AnimalDefinition definition = get_definition(animal_type);
		if (definition == null || !definition.IsHybrid) { return AnimalDefinition.EMPTY_ARRAY; }
		return get_definitions(definition.BaseTypes);
	}
	
	// Returns the hybrids that have the type as a parent
	public static AnimalDefinition[] get_definitions_hybrid(AnimalType animal_type)
	{
		return get_definitions(x => x.IsHybrid && x.get_base_type_compatible(animal_type) != AnimalType.Invalid);
	}
	
	// Returns the hybrids whose parents are both among the types
	public static AnimalDefinition[] get_definitions_hybrid(IList<AnimalType> animal_types)
	{
		if (animal_types.is_null_empty()) { return AnimalDefinition.EMPTY_ARRAY; }
		return get_definitions(x => x.IsHybrid && animal_types.contains_enum(x.BaseTypes.first_enum(AnimalType.Invalid)) && animal_types.contains_enum(x.BaseTypes.last_enum(AnimalType.Invalid)));
	}
	
	// Returns the perk currency an Animal is worth when donated
	public static CurrencyDelta get_donation(Animal animal)
	{
		double amount = 0.0;
		if (animal != null)
		{
			int rarity = (int)animal.Rarity;
			amount = ManagerSingleton<AnimalManager>.Data.m_donation_amounts.value_or_default(rarity);
		}
		
		return new CurrencyDelta(CurrencyType.Perk, amount, CurrencySource.AnimalDonation);
	}
	
	// Returns the perk currency a list of Animals is worth when donated
	public static CurrencyDelta get_donation(List<Animal> animals)
	{
		double amount = 0.0;
		if (animals != null)
		{
			for (int i = 0; i < animals.Count; i++)
			{
				amount += get_donation(animals[i]).Amount;
			}
		}
		
		return new CurrencyDelta(CurrencyType.Perk, amount, CurrencySource.AnimalDonation);
	}
	
	// Returns how many Animals have not been viewed yet
	public static int get_num_new_animals()
	{
		int total = 0;
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			if (s_animal_collection[i].IsNew) { total++; }
		}
		
		return total;
	}
	
	// Returns a display name for a new Animal
	public static string get_random_display_name()
	{
		// The first animals ever acquired are named from the Dashboard list.
		List<string> initial_names = new List<string>(ABVariables.ANIMAL_INITIAL_NAMES.Value.Split('|'));
		string name = initial_names.value_or_default(Statistics.get_num_animals_acquired());
		if (!string.IsNullOrEmpty(name)) { return name; }
		
		// Each name entry is keyed by its localization ID.
		AnimalDefinitionName definition = ManagerSingleton<AnimalManager>.Data.m_definitions_name.get_random_weighted_entry();
		if (definition != null) { return Localization.Get(definition.UniqueID); }
		
		return initial_names.first();
	}
	
	// Returns the rarity of an Animal type
	public static Rarity get_rarity(AnimalType animal_type)
	{
		AnimalDefinition definition = get_definition(animal_type);
		return definition != null ? definition.Rarity : Rarity.Invalid;
	}
	
	// Returns the sprite of an Animal category
	public static string get_sprite(AnimalCategory animal_category)
	{
		AnimalDefinitionCategory[] definitions = ManagerSingleton<AnimalManager>.Data.m_definitions_category;
		for (int i = 0; i < definitions.Length; i++)
		{
			if (definitions[i].AnimalCategory == animal_category)
			{ return definitions[i].SpriteName; }
		}
		
		return string.Empty;
	}
	
	// Expands the collection, up to its maximum
	public static void increment_collection_capacity(int amount)
	{
		CollectionCapacity = Math.Min(CollectionCapacity + amount, CollectionCapacityMax);
		
		if (on_animal_collection_capacity_event != null)
		{ on_animal_collection_capacity_event(); }
	}
	
	public static bool is_able_to_donate(Animal animal)
	{
		string error_message = string.Empty;
		return is_able_to_donate(animal, out error_message);
	}
	
	// Only owned Animals outside a habitat that are not favorites can be donated from the collection and the info screen
	public static bool is_able_to_donate(Animal animal, out string error_message)
	{
		error_message = string.Empty;
		if (animal == null || !is_in_collection(animal))
		{
			error_message = Localization.Get("ERROR_ANIMAL_NULL");
			return false;
		}
		
		if (animal.IsInHabitat)
		{
			error_message = Localization.Get("ERROR_ANIMAL_IN_HABITAT");
			return false;
		}
		
		if (animal.IsFavorite)
		{
			error_message = Localization.Get("ERROR_ANIMAL_FAVORITE");
			return false;
		}
		
		return true;
	}
	
	public static bool is_acquired(Animal animal)
	{
		return animal != null && is_acquired(animal.AnimalType, animal.IsFancy);
	}
	
	public static bool is_acquired(AnimalDefinition definition, bool is_fancy)
	{
		return definition != null && is_acquired(definition.AnimalType, is_fancy);
	}
	
	// Flags whether an Animal of the type, fancy or not, has ever been acquired
	public static bool is_acquired(AnimalType animal_type, bool is_fancy = false)
	{
		return Statistics.get_num_acquired(animal_type, is_fancy) > 0;
	}
	
	public static bool is_fancy_defined(AnimalType animal_type)
	{
		AnimalDefinition definition = get_definition(animal_type);
		return definition != null && definition.IsFancyDefined;
	}
	
	public static bool is_in_collection(Animal animal)
	{
		return animal != null && s_animal_collection.Contains(animal);
	}
	
	// Flags whether the Animal can be sent to the collection
	public static bool is_stashing_unlocked(Animal animal)
	{
		return IsCollectionUnlocked && is_in_collection(animal);
	}
	
	public static bool is_unlocked(AnimalDefinition definition)
	{
		if (definition == null) { return false; }
		return definition.IsUnlockedAutomatically || SaveSystem.get_bool(get_save_key_is_unlocked(definition.AnimalType), false);
	}
	
	public static bool is_unlocked(AnimalType animal_type)
	{
		return is_unlocked(get_definition(animal_type));
	}
	
	// Unlocks an Animal type, so it can hatch and be drawn
	public static void unlock(AnimalType animal_type, AnimalUnlockType animal_unlock_type)
	{
		AnimalDefinition definition = get_definition(animal_type);
		if (definition == null || animal_unlock_type == AnimalUnlockType.Invalid || is_unlocked(definition)) { return; }
		
		SaveSystem.set_bool(get_save_key_is_unlocked(animal_type), true);
		
		if (on_animal_type_unlocked_event != null)
		{ on_animal_type_unlocked_event(animal_type); }
	}
	
	
	static void add_listeners()
	{
		// Removing first keeps repeated setup calls from subscribing twice.
		remove_listeners();
		Animal.on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
	}
	
	static void remove_listeners()
	{
		Animal.on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
	}
	
	// Rebuilds and recounts the collection
	static void count_animals()
	{
		// A new list each time, so callers going through the previous one are not disturbed.
		s_animal_collection = new List<Animal>(s_animals.Count);
		for (int i = 0; i < s_animals.Count; i++)
		{
			Animal animal = s_animals[i];
			if (animal != null) { s_animal_collection.Add(animal); }
		}
		
		NumAnimals = s_animal_collection.Count;
		count_animals_out_of_habitat();
	}
	
	static void count_animals_out_of_habitat()
	{
		if (s_animal_collection == null) { return; }
		NumAnimalsOutOfHabitat = 0;
		for (int i = 0; i < s_animal_collection.Count; i++)
		{
			if (!s_animal_collection[i].IsInHabitat) { NumAnimalsOutOfHabitat++; }
		}
	}
	
	static string get_save_key_is_unlocked(AnimalType animal_type)
	{
		return string.Format(SAVE_KEY_IS_UNLOCKED, EnumCache.ANIMAL_TYPE[animal_type]);
	}
	
	// Applies the Dashboard attributes and indexes every definition by type
	static void setup_definitions()
	{
		Dictionary<AnimalType, string> profit_base = parse_attribute(ABVariables.ANIMAL_ATTRIBUTE_PROFIT_BASE.Value);
		Dictionary<AnimalType, string> profit_aux_min = parse_attribute(ABVariables.ANIMAL_ATTRIBUTE_PROFIT_AUX_MIN.Value);
		Dictionary<AnimalType, string> profit_aux_max = parse_attribute(ABVariables.ANIMAL_ATTRIBUTE_PROFIT_AUX_MAX.Value);
		Dictionary<AnimalType, string> profit_coefficient = parse_attribute(ABVariables.ANIMAL_ATTRIBUTE_PROFIT_COEFFICIENT.Value);
		Dictionary<AnimalType, string> rarity = parse_attribute(ABVariables.ANIMAL_ATTRIBUTE_RARITY.Value);
		
		s_definition_map = new Dictionary<AnimalType, AnimalDefinition>(new EnumEqualityComparer<AnimalType>());
		List<AnimalDefinition> definitions = new List<AnimalDefinition>(100);
		
		AnimalDefinitionLineage[] definitions_lineage = ManagerSingleton<AnimalManager>.Data.m_definitions;
		for (int i = 0; i < definitions_lineage.Length; i++)
		{
			AnimalDefinition[] lineage_definitions = definitions_lineage[i].Definitions;
			for (int j = 0; j < lineage_definitions.Length; j++)
			{
				AnimalDefinition definition = lineage_definitions[j];
				AnimalType animal_type = definition.AnimalType;
				string rarity_string = null;
				rarity.TryGetValue(animal_type, out rarity_string);
				// Missing attributes read as 0 (or Invalid), which keeps the serialized values.
				definition.setup(
					get_attribute(profit_base, animal_type),
					get_attribute(profit_aux_min, animal_type),
					get_attribute(profit_aux_max, animal_type),
					get_attribute(profit_coefficient, animal_type),
					EnumHelper.get_rarity(rarity_string));
				
				definitions.Add(definition);
				s_definition_map[animal_type] = definition;
			}
		}
		
		s_definitions = definitions.ToArray();
	}
	
	static double get_attribute(Dictionary<AnimalType, string> values, AnimalType animal_type)
	{
		string text = null;
		double value = 0.0;
		if (values.TryGetValue(animal_type, out text))
		{ double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value); }
		return value;
	}
	
	// Reads "AnimalType,value|AnimalType,value" from the Dashboard
	static Dictionary<AnimalType, string> parse_attribute(string text)
	{
		Dictionary<AnimalType, string> values = new Dictionary<AnimalType, string>(new EnumEqualityComparer<AnimalType>());
		if (string.IsNullOrEmpty(text)) { return values; }
		
		string[] entries = text.Split('|');
		for (int i = 0; i < entries.Length; i++)
		{
			string[] parts = entries[i].Split(',');
			if (parts.Length != 2) { continue; }
			
			AnimalType animal_type = EnumHelper.get_animal_type(parts[0].Trim());
			if (animal_type != AnimalType.Invalid) { values[animal_type] = parts[1].Trim(); }
		}
		
		return values;
	}
	
	static void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
	{
		count_animals_out_of_habitat();
	}
}
