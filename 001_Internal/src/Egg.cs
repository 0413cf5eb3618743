/*
 * Models one egg on the board. Its state lives in SaveSystem under keys built from a hex id, so
 * each saved property read or write goes straight to storage instead of to a field. A new egg is
 * built with a definition and a source; a saved egg is reloaded from its hex alone. The egg is
 * then placed in a habitat, given animal types, incubated, optionally accelerated, and hatched
 * into an Animal. The hatch time is the stored time less the accumulated accelerated seconds.
 * Static events report each of these steps to listeners shared by all eggs.
 */
using System;
using System.Collections.Generic;

public class Egg : BoardObject
{
	// CONST
	private const string SAVE_KEY_BASE = "Egg::";
	// FIELDS
	private EggDefinition m_definition;
	/// <summary>
	/// One key per animal type slot. cache_save_keys_animal_type rebuilds the array from
	/// NumAnimalType, so the array length matches the stored count.
	/// </summary>
	private string[] m_save_key_animal_type;
	private string m_save_key_egg_accelerate_method;
	private string m_save_key_egg_source;
	private string m_save_key_egg_type;
	private string m_save_key_habitat_type;
	private string m_save_key_num_animal_type;
	private string m_save_key_num_videos_watched;
	private string m_save_key_seconds_accelerated;
	private string m_save_key_time_hatch;

	// PUBLIC EVENTS
	public static event Action<Egg> on_egg_accelerated_event;
	public static event Action<Egg> on_egg_habitat_changed_event;
	public static event Action<Egg, Animal> on_egg_hatched_event;
	public static event Action<Egg> on_egg_incubation_event;

	// PUBLIC FIELDS
	public bool CanDonate { get; set; }

	public AccelerationType AccelerationType
	{
		get { return SaveSystem.get_enum(m_save_key_egg_accelerate_method, AccelerationType.None); }
		private set { SaveSystem.set_enum(m_save_key_egg_accelerate_method, value); }
	}

	public List<AnimalType> AnimalTypes
	{
		get { return m_animal_types; }
	}

	public EggDefinition Definition
	{
		get { return m_definition; }
	}

	public string DisplayName
	{
		get { return m_definition != null ? m_definition.DisplayName : "TODO"; }
	}

	public EggSource EggSource
	{
		get { return SaveSystem.get_enum(m_save_key_egg_source, EggSource.Invalid); }
		private set { SaveSystem.set_enum(m_save_key_egg_source, value); }
	}

	public EggType EggType
	{
		get { return m_definition != null ? m_definition.EggType : EggType.Invalid; }
	}

	public HabitatType HabitatType
	{
		get { return SaveSystem.get_enum(m_save_key_habitat_type, HabitatType.Invalid); }
		private set { SaveSystem.set_enum(m_save_key_habitat_type, value); }
	}

	public bool IsBasic
	{
		get { return m_definition != null ? m_definition.IsBasic : false; }
	}

	public bool IsHybrid
	{
		get { return m_definition != null ? m_definition.IsHybrid : false; }
	}

	public bool IsIncentAvailable
	{
		get
		{
			string message = string.Empty;
			return is_incent_available(out message);
		}
	}

	/// <summary>
	/// A ready egg counts as not incubating, so this is true only while the hatch time is set and
	/// still ahead of the current time. An unstarted egg keeps a stored hatch time of -1, which
	/// reads as zero or below.
	/// </summary>
	public bool IsIncubating
	{
		get
		{
			if (IsReadyToHatch)
				return false;
			return TimeHatch > 0;
		}
	}

	public bool IsInHabitat
	{
		get { return HabitatType != HabitatType.Invalid; }
	}

	public bool IsReadyToHatch
	{
		get
		{
			// Product eggs are ready at once, whatever the timers say. Other eggs are ready when
			// the remaining time has run out or when acceleration alone covers the whole duration.
			// That second case lets an unstarted egg become ready, e.g. a duration of 3600 with
			// 3600 accelerated seconds.
			if (EggSource == EggSource.Product)
				return true;
			return SecondsRemaining <= 0 || SecondsAccelerated >= SecondsIncubateDuration;
		}
	}

	public override int Level
	{
		// Adds the integer values of the two rarity bounds, e.g. bounds that cast to 1 and 3 give
		// level 4.
		get { return (int)RarityMin + (int)RarityMax; }
	}

	public LineageType LineageType
	{
		get
		{
			// Product eggs follow the currently active lineage; every other egg takes its lineage
			// from its habitat.
			if (EggSource == EggSource.Product)
				return LineageManager.ActiveLineageType;
			return EnumHelper.get_lineage_type(HabitatType);
		}
	}

	public int NumVideosWatched
	{
		get { return SaveSystem.get_int(m_save_key_num_videos_watched, 0); }
		private set { SaveSystem.set_int(m_save_key_num_videos_watched, value); }
	}

	public float RarityAverage
	{
		get { return EnumHelper.get_average(RarityMin, RarityMax); }
	}

	public Rarity RarityMax
	{
		get { return m_definition != null ? m_definition.RarityMax : Rarity.Invalid; }
	}

	public Rarity RarityMin
	{
		get { return m_definition != null ? m_definition.RarityMin : Rarity.Invalid; }
	}

	public double SecondsIncubateDuration
	{
		get
		{
			// Tutorial eggs ignore the definition and use the tutorial variables, with a separate
			// value for hybrids.
			if (EnumHelper.is_tutorial(EggSource))
			{
				return IsHybrid
					? ABVariables.TUTORIAL_EGG_INCUBATION_DURATION_HYBRID.Value
					: ABVariables.TUTORIAL_EGG_INCUBATION_DURATION.Value;
			}

			// Without a definition the egg gets a full year: 365 days, or 31,536,000 seconds.
			return m_definition != null ? m_definition.IncubateDuration : TimeSpan.FromDays(365).TotalSeconds;
		}
	}

	public double SecondsRemaining
	{
		get
		{
			// Before incubation starts, the hatch time reads zero or less, so the remaining time
			// is the full duration less acceleration, e.g. 3600 - 600 = 3000. Once started, the
			// result is clamped so it never drops below zero.
			if (TimeHatch <= 0)
				return SecondsIncubateDuration - SecondsAccelerated;
			return Math.Max(0, TimeHatch - Main.CurrentTime);
		}
	}

	public string SpriteName
	{
		get
		{
			// When the definition has no sprite name, the sprite falls back to the one EggManager
			// keeps for the egg type.
			var sprite = m_definition != null ? m_definition.SpriteName : string.Empty;
			if (string.IsNullOrEmpty(sprite))
				sprite = EggManager.get_sprite(EggType);
			return sprite;
		}
	}

	public string TextureNameBottom
	{
		get { return m_definition != null ? m_definition.TextureNameBottom : null; }
	}

	public string TextureNameTop
	{
		get { return m_definition != null ? m_definition.TextureNameTop : null; }
	}

	public string TextureNameWhole
	{
		get { return m_definition != null ? m_definition.TextureNameWhole : null; }
	}

	public double SecondsAccelerated
	{
		get { return SaveSystem.get_double(m_save_key_seconds_accelerated, 0); }
		private set { SaveSystem.set_double(m_save_key_seconds_accelerated, value); }
	}

	public double TimeHatch
	{
		// The stored value is the hatch time. Subtracting the accelerated seconds here moves
		// hatching earlier without rewriting the stored time, e.g. a stored 10000 with 600
		// accelerated reads 9400.
		get { return SaveSystem.get_double(m_save_key_time_hatch, 0) - SecondsAccelerated; }
		private set { SaveSystem.set_double(m_save_key_time_hatch, value); }
	}

	public ResourceID WorldObjectID
	{
		get { return m_definition != null ? m_definition.WorldObjectID : null; }
	}

	protected override string SaveKeyBase
	{
		get { return SAVE_KEY_BASE; }
	}

	private int NumAnimalType
	{
		get { return SaveSystem.get_int(m_save_key_num_animal_type, 0); }
		set
		{
			// An unchanged count returns early and keeps the current key array. A new count is
			// saved, and the key array is rebuilt so that slots 0 to count-1 have keys before
			// callers write to them.
			if (value == NumAnimalType)
				return;
			SaveSystem.set_int(m_save_key_num_animal_type, value);
			cache_save_keys_animal_type();
		}
	}

	// CONSTRUCTORS
	public Egg(string hex)
		: this(null, hex, EggSource.Invalid)
	{
		// Reload path. The chained constructor ran with no definition, so it saved nothing. Here
		// the egg type is read back, derived by patch when the save lacks it, and used to look up
		// the definition.
		var egg_type = SaveSystem.get_enum(m_save_key_egg_type, EggType.Invalid);

		if (egg_type == EggType.Invalid)
			egg_type = patch();

		m_definition = EggManager.get_definition(egg_type);

		// An egg already in a habitat gets SocketIndex -1, the same value assign_habitat sets.
		if (IsInHabitat)
			SocketIndex = -1;
	}

	/// <summary>
	/// Initialized at declaration, so the list exists before the constructor calls
	/// cache_animal_types.
	/// </summary>
	private List<AnimalType> m_animal_types = new List<AnimalType>();

	public Egg(EggDefinition definition, string hex, EggSource source)
	{
		// The keys must be cached first, because every saved property below reads through them.
		cache_save_keys(hex);
		cache_animal_types();

		m_definition = definition;

		// A stored habitat value that the enum does not define is reset to Invalid.
		if (!EnumHelper.is_defined(HabitatType, true) || HabitatType == HabitatType.Invalid)
			HabitatType = HabitatType.Invalid;

		// Saves type, source and hatch time only for a new egg; a reloaded egg is left untouched.
		assign_attributes(source);
	}

	// PUBLIC METHODS
	public void accelerate_hatch(AccelerationType acceleration_type)
	{
		var seconds = 0.0d;
		// Product acceleration adds exactly the remaining seconds, which brings SecondsRemaining
		// to zero. Video adds a fixed configured amount. Any other type adds nothing, but is still
		// recorded.
		if (acceleration_type == AccelerationType.Product)
			seconds = SecondsRemaining;
		else if (acceleration_type == AccelerationType.Video)
			seconds = ABVariables.EGG_VIDEO_ACCELERATION_SECONDS.Value;
		accelerate_hatch(acceleration_type, seconds);
	}

	public bool assign_animal_types(AnimalType animal_type_a,
									AnimalType animal_type_b)
	{
		if (!IsHybrid)
			return false;

		// A hybrid from a product can be reassigned at any time; other hybrids only before
		// incubation starts.
		if (EggSource != EggSource.Product)
		{
			if (IsIncubating || IsReadyToHatch)
				return false;
		}

		if (!EnumHelper.is_base_type(animal_type_a) || !EnumHelper.is_base_type(animal_type_b))
			return false;

		// Setting the count first rebuilds the key array to two slots, so indices 0 and 1 exist
		// for the writes below.
		NumAnimalType = 2;

		SaveSystem.set_enum(m_save_key_animal_type[0], animal_type_a);
		SaveSystem.set_enum(m_save_key_animal_type[1], animal_type_b);

		cache_animal_types();

		return true;
	}

	public bool assign_habitat(HabitatType habitat_type)
	{
		// Placement happens once. It is refused for an Invalid target, for an egg already in a
		// habitat, and for a habitat with no unlocked sockets.
		if (habitat_type == HabitatType.Invalid)
			return false;

		if (HabitatType != HabitatType.Invalid)
			return false;

		if (HabitatManager.get_num_sockets_unlocked(habitat_type) <= 0)
			return false;

		HabitatType = habitat_type;
		SocketIndex = -1;

		// Non-hybrids take their types from the habitat here. Hybrids return early and keep
		// whatever the two-argument assign_animal_types stored.
		assign_animal_types();
		cache_animal_types();

		if (on_egg_habitat_changed_event != null)
			on_egg_habitat_changed_event(this);

		return true;
	}

	public override void clear_restrictions()
	{
		base.clear_restrictions();
		CanDonate = true;
	}

	public override void destroy()
	{
		base.destroy();
		m_definition = null;
		m_animal_types.Clear();
	}

	public bool is_incent_available(out string message)
	{
		message = string.Empty;
		// The checks run in order and the first failure sets the message: the local video cap,
		// then assigned animal types, then EggManager's own check, which supplies its own message.
		if (NumVideosWatched >= ABVariables.EGG_VIDEO_ACCELERATION_LIMIT_LOCAL.Value)
		{
			message = Localization.Get("ERROR_EGG_VIDEO_LIMIT");
			return false;
		}
		if (AnimalTypes.Count == 0)
		{
			message = Localization.Get("ERROR_NO_ANIMALS_ASSIGNED");
			return false;
		}
		return EggManager.is_incent_available(out message);
	}

	public Animal hatch()
	{
		if (!IsReadyToHatch)
			return null;

		// EggManager picks the animal type. Invalid means nothing can hatch, and null is returned,
		// just as for an egg that is not ready.
		var animal_type = EggManager.get_animal_type_to_hatch(this);

		if (animal_type == AnimalType.Invalid)
			return null;

		// A hybrid uses the n64 lineage only when AnimalManager.is_fancy_defined is true for the
		// chosen type.
		var use_n64_lineage = IsHybrid && AnimalManager.is_fancy_defined(animal_type);

		var animal = AnimalManager.create_animal(LineageType, animal_type, use_n64_lineage, AnimalSource.EggHatch);

		if (on_egg_hatched_event != null)
			on_egg_hatched_event(this, animal);

		return animal;
	}

	public void revert_animal_types()
	{
		if (IsIncubating || IsReadyToHatch || !IsHybrid)
			return;

		// Writing Invalid to both slots keeps the count at 2. cache_animal_types skips Invalid
		// entries, so the list ends up empty.
		NumAnimalType = 2;

		SaveSystem.set_enum(m_save_key_animal_type[0], AnimalType.Invalid);
		SaveSystem.set_enum(m_save_key_animal_type[1], AnimalType.Invalid);

		cache_animal_types();
	}

	public bool start_incubation()
	{
		// Refuses eggs outside a habitat and eggs whose hatch time is already set.
		if (!IsInHabitat || IsIncubating || TimeHatch > 0)
			return false;

		// A non-hybrid with no types pulls them from its habitat. A hybrid must have had both
		// types assigned beforehand, or the next check fails.
		if (!IsHybrid && AnimalTypes.is_null_empty())
			assign_animal_types();

		if (AnimalTypes.is_null_empty())
			return false;

		var seconds_incubate = SecondsIncubateDuration;

		// Only a positive perk value shortens incubation, e.g. 3600 less 600 gives a hatch time of
		// now + 3000. Seconds accelerated before the start are still subtracted by the TimeHatch
		// getter.
		var seconds_earget_reduction = PerkManager.get_total_value(PerkType.EggIncubationDuration, this);
		if (seconds_earget_reduction > 0)
			seconds_incubate -= seconds_earget_reduction;

		TimeHatch = Main.CurrentTime + seconds_incubate;

		if (on_egg_incubation_event != null)
			on_egg_incubation_event(this);

		return true;
	}

	// PRIVATE METHODS
	private void accelerate_hatch(AccelerationType acceleration_type,
								  double seconds)
	{
		// An egg outside a habitat cannot be accelerated. Video acceleration also needs the
		// incentive checks to pass.
		if (HabitatType == HabitatType.Invalid)
			return;

		if (acceleration_type == AccelerationType.Video && !IsIncentAvailable)
			return;

		// The latest acceleration type replaces any earlier one, while the seconds add up.
		AccelerationType = acceleration_type;
		SecondsAccelerated += seconds;

		if (AccelerationType == AccelerationType.Video)
			NumVideosWatched++;

		if (on_egg_accelerated_event != null)
			on_egg_accelerated_event(this);
	}

	private void assign_animal_types()
	{
		if (IsHybrid)
			return;

		var animal_types = HabitatManager.get_animal_types_base(HabitatType);

		// Setting the count rebuilds the key array before the loop writes one slot per base type.
		NumAnimalType = animal_types.Count;

		for (var i = 0; i < animal_types.Count; ++i)
			SaveSystem.set_enum(m_save_key_animal_type[i], animal_types[i]);

		cache_animal_types();
	}

	private void assign_attributes(EggSource source)
	{
		if (m_definition == null)
			return;
		// Saves only for a new egg. A missing definition, an Invalid source, or a source already
		// in the save leaves the save untouched. The hatch time of -1 marks incubation as not
		// started.
		if (source == EggSource.Invalid || EggSource != EggSource.Invalid)
			return;

		SaveSystem.set_enum(m_save_key_egg_type, m_definition.EggType);

		EggSource = source;
		TimeHatch = -1;
	}

	private void cache_animal_types()
	{
		m_animal_types.Clear();
		// Invalid slots are skipped, so the list can be shorter than the number of keys.
		if (m_save_key_animal_type.is_null_or_empty())
			return;
		for (var i = 0; i < m_save_key_animal_type.Length; ++i)
		{
			var animal_type = SaveSystem.get_enum(m_save_key_animal_type[i], AnimalType.Invalid);
			if (animal_type != AnimalType.Invalid)
				m_animal_types.Add(animal_type);
		}
	}

	protected override void cache_save_keys(string hex)
	{
		base.cache_save_keys(hex);

		// Each property key is the prefix, the hex id and a suffix, e.g. Egg:: + hex + TimeHatch.
		var key_base = SaveKeyBase + hex;

		m_save_key_egg_accelerate_method = key_base + "AccelerationType";
		m_save_key_egg_source = key_base + "EggSource";
		m_save_key_egg_type = key_base + "EggType";
		m_save_key_habitat_type = key_base + "HabitatType";
		m_save_key_num_animal_type = key_base + "NumAnimalTypes";
		m_save_key_num_videos_watched = key_base + "NumVideos";
		m_save_key_seconds_accelerated = key_base + "SecondsAccelerated";
		m_save_key_time_hatch = key_base + "TimeHatch";

		// Must run after the count key above is set, since it reads NumAnimalType to size the slot
		// keys.
		cache_save_keys_animal_type();
	}

	private void cache_save_keys_animal_type()
	{
		var count = NumAnimalType;

		m_save_key_animal_type = new string[count];

		for (var i = 0; i < count; ++i)
			m_save_key_animal_type[i] = string.Format("{0}{1}{2}_{3}",
													  SaveKeyBase, Hex, "AnimalType", i.ToString("00"));
	}

	private EggType patch()
	{
		// For saves that hold rarity bounds but no egg type, the type is derived from those
		// bounds. It is then written back, so later loads read it directly.
		var save_key_rarity_min = SaveKeyBase + Hex + "RarityMin";
		var save_key_rarity_max = SaveKeyBase + Hex + "RarityMax";

		var rarity_min = SaveSystem.get_enum(save_key_rarity_min, Rarity.Invalid);
		var rarity_max = SaveSystem.get_enum(save_key_rarity_max, Rarity.Invalid);

		var egg_type = EnumHelper.get_egg_type(rarity_min, rarity_max);

		SaveSystem.set_enum(m_save_key_egg_type, egg_type);

		return egg_type;
	}
}
