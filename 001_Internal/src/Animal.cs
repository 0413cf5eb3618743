/*
 * Keeps one animal's persistent state in SaveSystem under keys built from a per-instance hex id,
 * and works out how much it pays per maturation cycle and how long a cycle lasts. Cached results
 * (Profit, Maturation and the per-second rates) are rebuilt lazily. Listeners on global manager
 * events only mark them dirty, and tick, a habitat change or a level change recomputes them. tick
 * converts time past the next maturation into a payout and moves the saved cycle start forward.
 * Static events report acquisition, renames, level, habitat, profit and maturation changes. The
 * constructor subscribes listeners and builds the save keys before any saved property is read.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class Animal : SaveObjectBase {
	public static event Action<Animal> on_animal_acquired_event;
	public static event Action<Animal> on_animal_favorite_event;
	public static event Action<Animal, HabitatType, HabitatType> on_animal_habitat_changed_event;
	public static event Action<AnimalLevelDelta> on_animal_level_changed_event;
	public static event Action<Animal> on_animal_maturation_event;
	public static event Action<Animal> on_animal_maturation_changed_event;
	public static event Action<Animal, String, String> on_animal_name_changed_event;
	public static event Action<Animal> on_animal_profit_changed_event;
	public static event Action<Animal> on_animal_viewed_event;
	public static readonly Animal[] EMPTY_ARRAY = new Animal[0];
	public const int MAX_LEVEL = 100;

	/// <summary>
	/// IsConstant treats an animal as constant when both its cycle length and its remaining wait
	/// are at most this many seconds.
	/// </summary>
	private const double CONSTANT_THRESHOLD = 0.3;
	/// <summary>
	/// Caps the seconds past the next maturation that one tick pays for; 7257600 seconds is 84
	/// days.
	/// </summary>
	private const double MAX_EXTRA_SECONDS = 7257600.0;
	/// <summary>
	/// update_maturation never lets Maturation drop below this, so dividing by it stays finite.
	/// </summary>
	private const double MIN_MATURATION = 1e-308;
	/// <summary>
	/// Prefix for every save key of this instance; cache_save_keys appends the hex id and a field
	/// name.
	/// </summary>
	private const String SAVE_KEY_BASE = "Animal::";

	public CurrencyType CurrencyType { get; private set; }
	public String DisplayNameLower { get; private set; }
	public Boolean IsAffectedByLuckyEvent { get; private set; }
	public Boolean IsInHabitat { get; private set; }
	public Boolean IsPreviousDirty { get; private set; }
	/// <summary>
	/// Cached cycle length in seconds, not saved. set_maturation_dirty resets it to 1 until
	/// update_maturation recomputes it.
	/// </summary>
	public Double Maturation { get; private set; }
	/// <summary>
	/// Payout per maturation, floored and capped at 1e308 by calculate_profit.
	/// </summary>
	public Double Profit { get; private set; }
	/// <summary>
	/// Profit before the offline perk, lucky event and profit boost are applied.
	/// </summary>
	public Double ProfitNoTimedBonus { get; private set; }
	public Double ProfitPerSecond { get; private set; }
	public Double ProfitPerSecondNoTimedBonus { get; private set; }

	private AnimalDefinition m_definition;
	private String m_save_key_animal_source;
	private String m_save_key_animal_type;
	private String m_save_key_birth_time;
	private String m_save_key_birthday;
	private String m_save_key_display_name;
	private String m_save_key_habitat_type;
	private String m_save_key_height;
	private String m_save_key_is_fancy;
	private String m_save_key_is_favorite;
	private String m_save_key_is_new;
	private String m_save_key_level;
	private String m_save_key_mass;
	private String m_save_key_maturation;
	private String m_save_key_num_name_changes;
	private String m_save_key_previous_tick_profit;
	private String m_save_key_previous_tick_level;
	private String m_save_key_profit_aux;

	/// <summary>
	/// Definition-backed properties fall back to Invalid, empty or zero when no definition was
	/// found, for example when a saved type is Invalid.
	/// </summary>
	public AnimalCategory AnimalCategory {
		get { return m_definition != null ? m_definition.AnimalCategory : AnimalCategory.Invalid; }
	}

	public AnimalSource AnimalSource {
		get { return SaveSystem.get_enum(m_save_key_animal_source, AnimalSource.Invalid); }
		private set { SaveSystem.set_enum(m_save_key_animal_source, value); }
	}

	public AnimalType AnimalType {
		get { return m_definition != null ? m_definition.AnimalType : AnimalType.Invalid; }
	}

	public AnimalUnlockType AnimalUnlockType {
		get { return m_definition != null ? m_definition.AnimalUnlockType : AnimalUnlockType.Invalid; }
	}

	public Double BabyProfitCoefficient {
		get {
			// The baby coefficient applies only to egg-hatched animals younger than
			// BabyProfitDuration. With a duration of 600, an animal alive 100 seconds gets the
			// definition's coefficient, and one alive 600 seconds gets 1.0.
			if (m_definition == null || SecondsAlive >= m_definition.BabyProfitDuration || AnimalSource != AnimalSource.EggHatch) {
				return 1.0;
			}
			return m_definition.BabyProfitCoefficient;
		}
	}

	public AnimalType[] BaseTypes {
		get { return m_definition != null ? m_definition.BaseTypes : AnimalEnums.EMPTY_ANIMAL_TYPE; }
	}

	public DateTime Birthday {
		get { return SaveSystem.get_date(m_save_key_birthday, TimeHelper.DEFAULT_DATE); }
		private set { SaveSystem.set_date(m_save_key_birthday, value); }
	}

	public Double BirthTime {
		get { return SaveSystem.get_double(m_save_key_birth_time, 0); }
		private set { SaveSystem.set_double(m_save_key_birth_time, value); }
	}

	public String DisplayName {
		// With no saved name, the type's default display name is returned.
		get { return SaveSystem.get_string(m_save_key_display_name, StringCache.DISPLAY_NAMES_ANIMAL_TYPE[AnimalType]); }
		private set {
			SaveSystem.set_string(m_save_key_display_name, value);
			// Recomputed on every write so DisplayNameLower never lags behind a rename.
			DisplayNameLower = DisplayName.ToLower();
		}
	}

	public String DefinitionDisplayName {
		get { return m_definition != null ? m_definition.DisplayName : String.Empty; }
	}

	public FestivalType FestivalType {
		get { return m_definition != null ? m_definition.FestivalType : FestivalType.Invalid; }
	}

	public HabitatType HabitatType {
		get { return SaveSystem.get_enum(m_save_key_habitat_type, HabitatType.Invalid); }
		private set {
			SaveSystem.set_enum(m_save_key_habitat_type, value);
			// IsInHabitat is cached here and in the constructor, and nowhere else.
			IsInHabitat = HabitatType != HabitatType.Invalid;
		}
	}

	public Double Height {
		get { return SaveSystem.get_double(m_save_key_height, 0); }
		private set { SaveSystem.set_double(m_save_key_height, value); }
	}

	public Boolean IsBaseType {
		get { return m_definition != null ? m_definition.IsBaseType : false; }
	}

	public Boolean IsConstant {
		// Example: Maturation 0.2 and a next maturation 0.1 seconds away gives true. A cycle of
		// 0.5 gives false.
		get { return Maturation >= MIN_MATURATION && Maturation <= CONSTANT_THRESHOLD && SecondsUntilMature <= CONSTANT_THRESHOLD; }
	}

	public Boolean IsDirty {
		get { return m_is_maturation_dirty || m_is_profit_dirty; }
	}

	public Boolean IsFancy {
		get { return SaveSystem.get_bool(m_save_key_is_fancy, false); }
		private set { SaveSystem.set_bool(m_save_key_is_fancy, value); }
	}

	public Boolean IsFavorite {
		get { return SaveSystem.get_bool(m_save_key_is_favorite, false); }
		private set { SaveSystem.set_bool(m_save_key_is_favorite, value); }
	}

	public Boolean IsGacha {
		get { return m_definition != null ? m_definition.IsGacha : false; }
	}

	public Boolean IsHybrid {
		get { return m_definition != null ? m_definition.IsHybrid : false; }
	}

	public Boolean IsMaxed {
		// True only when profit has reached its cap and the cycle has shrunk to the floor.
		get { return Profit >= 1e308 && Maturation <= MIN_MATURATION; }
	}

	public Boolean IsMaxLevel {
		get { return Level >= MAX_LEVEL; }
	}

	public Boolean IsNew {
		get { return SaveSystem.get_bool(m_save_key_is_new, false); }
		private set { SaveSystem.set_bool(m_save_key_is_new, value); }
	}

	public Boolean IsTournament {
		get { return AnimalSource == AnimalSource.Tournament; }
	}

	public virtual Boolean IsTutorial {
		get { return AnimalSource == AnimalSource.Tutorial; }
	}

	public Int32 Level {
		// An animal with no saved level is level 1.
		get { return SaveSystem.get_int(m_save_key_level, 1); }
		private set { SaveSystem.set_int(m_save_key_level, value); }
	}

	public LineageType LineageType {
		get { return m_definition != null ? m_definition.LineageType : LineageType.Invalid; }
	}

	public Double Mass {
		get { return SaveSystem.get_double(m_save_key_mass, 0); }
		private set { SaveSystem.set_double(m_save_key_mass, value); }
	}

	public Int32 NumNameChanges {
		get { return SaveSystem.get_int(m_save_key_num_name_changes, 0); }
		private set { SaveSystem.set_int(m_save_key_num_name_changes, value); }
	}

	public PaletteType PaletteType {
		// Fancy animals show their maturation bar in gold.
		get { return IsFancy ? PaletteType.Gold : PaletteType.Default; }
	}

	public String PortraitName {
		get {
			if (m_definition == null) {
				return String.Empty;
			}
			return IsFancy ? m_definition.PortraitNameFancy : m_definition.PortraitName;
		}
	}

	public Double PreviousTickProfitPerSecond {
		get { return SaveSystem.get_double(m_save_key_previous_tick_profit, 0); }
		set { SaveSystem.set_double(m_save_key_previous_tick_profit, value); }
	}

	public Double PreviousTickLevel {
		get { return SaveSystem.get_double(m_save_key_previous_tick_level, 0); }
		set { SaveSystem.set_double(m_save_key_previous_tick_level, value); }
	}

	public Double ProfitAux {
		get { return SaveSystem.get_double(m_save_key_profit_aux, 0); }
		private set { SaveSystem.set_double(m_save_key_profit_aux, value); }
	}

	public Double ProfitBase {
		get {
			if (m_definition == null) {
				return 0.0;
			}
			return IsFancy ? m_definition.ProfitBaseFancy : m_definition.ProfitBase;
		}
	}

	public Rarity Rarity {
		get {
			if (m_definition == null) {
				return Rarity.Invalid;
			}
			return IsFancy ? m_definition.RarityFancy : m_definition.Rarity;
		}
	}

	public String SaveKeyLevel {
		get { return m_save_key_level; }
	}

	public Double SecondsAlive {
		// Zero when no birth time was saved, so the baby checks below treat the animal as unborn.
		get { return BirthTime > 0.0 ? Main.CurrentTime - BirthTime : 0.0; }
	}

	public Double SecondsRemainingBabyProfit {
		get {
			// This is not clamped. With a duration of 600 and 700 seconds alive, it returns -100.
			if (m_definition == null || SecondsAlive == 0.0 || AnimalSource != AnimalSource.EggHatch) {
				return 0.0;
			}
			return m_definition.BabyProfitDuration - SecondsAlive;
		}
	}

	public Double SecondsUntilMature {
		get { return get_seconds_until_mature(Main.CurrentTime); }
	}

	public Double TimeBabyProfitEnds {
		get {
			if (m_definition == null || BirthTime == 0.0 || AnimalSource != AnimalSource.EggHatch) {
				return 0.0;
			}
			return BirthTime + m_definition.BabyProfitDuration;
		}
	}

	public ResourceID WorldObjectID {
		get {
			if (m_definition == null) {
				return null;
			}
			return IsFancy ? m_definition.WorldObjectFancy : m_definition.WorldObjectID;
		}
	}

	protected override String SaveKeyBase {
		get { return SAVE_KEY_BASE; }
	}

	/// <summary>
	/// Both flags start true so the first tick or update computes profit and maturation.
	/// </summary>
	private Boolean m_is_profit_dirty = true;
	private Boolean m_is_maturation_dirty = true;

	/// <summary>
	/// Saved timestamp to which TimeMatureNext adds one Maturation. The constructor and
	/// remove_habitat set it to -1.0 for an animal outside any habitat.
	/// </summary>
	private Double TimeOfMaturation {
		get { return SaveSystem.get_double(m_save_key_maturation, 0); }
		set { SaveSystem.set_double(m_save_key_maturation, value); }
	}

	private Double TimeMatureNext {
		// A non-positive timestamp puts the next maturation one year (31536000 seconds) ahead, so
		// tick pays nothing.
		get { return TimeOfMaturation > 0d ? TimeOfMaturation + Maturation : Main.CurrentTime + 31536000.0; }
	}

	/// <summary>
	/// Load path: the chained constructor gets a null definition, so assign_attributes returns
	/// without rolling new attributes. The definition is then looked up from the saved type, whose
	/// key the chained constructor has already built.
	/// </summary>
	public Animal(String hex) : this(null, hex, false, AnimalSource.Invalid) {
		AnimalType animal_type = SaveSystem.get_enum(m_save_key_animal_type, AnimalType.Invalid);
		if (animal_type != AnimalType.Invalid) {
			m_definition = AnimalManager.get_definition(animal_type);
		}
	}

	/// <summary>
	/// cache_save_keys must run before HabitatType is read below. A saved habitat that is undefined
	/// or Invalid is reset to Invalid, with the cycle start set to -1.
	/// </summary>
	public Animal(AnimalDefinition definition, String hex, Boolean is_fancy, AnimalSource source) {
		add_listeners();
		cache_save_keys(hex);
		m_definition = definition;
		if (!EnumHelper.is_defined(HabitatType, true) || HabitatType == HabitatType.Invalid) {
			HabitatType = HabitatType.Invalid;
			TimeOfMaturation = -1.0;
		}
		// These caches are filled directly because loading restores saved values without going
		// through the setters.
		DisplayNameLower = DisplayName.ToLower();
		IsInHabitat = (HabitatType != HabitatType.Invalid);
		// Rolls attributes only for an animal with no saved birthday, meaning a new one.
		assign_attributes(is_fancy, source);
	}

	public Animal(AnimalDefinition definition, String hex, Boolean is_fancy, Double profix_aux, AnimalSource source) :
		this(definition, hex, is_fancy, source) {
		// A positive value replaces the ProfitAux that assign_attributes just rolled at random.
		if (profix_aux > 0d) {
			ProfitAux = profix_aux;
		}
	}

	/// <summary>
	/// Fails for Invalid or for a habitat with no unlocked sockets. Profit and maturation are
	/// recomputed before the cycle start is set because that start needs the new Maturation. The
	/// event also marks other animals in the old and new habitats dirty through their listeners.
	/// </summary>
	public Boolean assign_habitat(HabitatType habitat_type) {
		if (habitat_type == HabitatType.Invalid) {
			return false;
		}
		if (HabitatManager.get_num_sockets_unlocked(habitat_type) <= 0) {
			return false;
		}
		IsNew = false;
		HabitatType habitatTypePrevious = HabitatType;
		HabitatType = habitat_type;
		update_profit_and_maturation();
		// Example: Maturation 30 at time 1000 stores 1030, so TimeMatureNext is 1060.
		TimeOfMaturation = Main.CurrentTime + Maturation;
		if (on_animal_habitat_changed_event != null) {
			on_animal_habitat_changed_event(this, habitatTypePrevious, habitat_type);
		}
		return true;
	}

	/// <summary>
	/// Only placed animals can be fed. The candy decides the target level, and an equal level is
	/// accepted. The candy is consumed through BoardManager before the level changes, and the
	/// target is checked again afterwards.
	/// </summary>
	public Boolean feed(Candy candy) {
		if (candy == null || !IsInHabitat) {
			return false;
		}
		Int32 levelNew = candy.get_animal_level(this);
		if (levelNew <= 0 || levelNew < Level) {
			return false;
		}
		if (!BoardManager.consume(candy)) {
			return false;
		}
		Int32 level_new = candy.get_animal_level(this);
		if (level_new <= 0 || level_new < Level) {
			return false;
		}
		set_level(level_new, candy);
		return true;
	}

	/// <summary>
	/// Returns ProfitAux as a fraction of the definition's maximum for the fancy or normal variant.
	/// Aux 3 with a max of 4 gives 0.75, and a max of zero or less gives 0.
	/// </summary>
	public Single get_appraisal() {
		if (m_definition == null) {
			return 0f;
		}
		if (IsFancy) {
			return m_definition.ProfitAuxMaxFancy > 0d ? (Single)(ProfitAux / m_definition.ProfitAuxMaxFancy) : 0f;
		}
		return m_definition.ProfitAuxMax > 0d ? (Single)(ProfitAux / m_definition.ProfitAuxMax) : 0f;
	}

	/// <summary>
	/// Equals the level-1 value of calculate_profit's base formula, before any multipliers.
	/// </summary>
	public Double get_profit_base() {
		if (IsFancy) {
			return m_definition.ProfitBaseFancy * m_definition.ProfitCoefficientFancy * ProfitAux;
		}
		return m_definition.ProfitBase * m_definition.ProfitCoefficient * ProfitAux;
	}

	/// <summary>
	/// Previews the per-second rate at any level, using current time and no offline perk. Profit
	/// 600 over Maturation 30 gives 20.
	/// </summary>
	public Double get_profit_per_second(int level) {
		if (m_is_maturation_dirty || Maturation <= 0.0) {
			update_maturation(Main.CurrentTime);
		}
		Double profit = calculate_profit(level);
		return Math.Min(profit / Maturation, 1e308);
	}

	/// <summary>
	/// An animal outside a habitat waits a year. Time is clamped so the result is never negative.
	/// </summary>
	public Double get_seconds_until_mature(Double time) {
		if (!IsInHabitat) {
			return 31536000.0;
		}
		// For a flagged time cheater, the earlier of device time and game time is used, so a clock
		// moved forward cannot shorten the wait.
		if (Main.IsTimeCheater) {
			return Math.Max(0.0, TimeMatureNext - Math.Min(Main.CurrentTimeDevice, Main.CurrentTime));
		}
		return Math.Max(0.0, TimeMatureNext - time);
	}

	/// <summary>
	/// Does nothing when the animal is not placed. The cycle start is set to -1 before the update,
	/// and calculate_profit then clears the profit fields because IsInHabitat is now false.
	/// </summary>
	public void remove_habitat() {
		if (HabitatType == HabitatType.Invalid) {
			return;
		}
		HabitatType habitatTypePrevious = HabitatType;
		HabitatType = HabitatType.Invalid;
		TimeOfMaturation = -1.0;
		update_profit_and_maturation();
		if (on_animal_habitat_changed_event != null) {
			on_animal_habitat_changed_event(this, habitatTypePrevious, HabitatType);
		}
	}

	/// <summary>
	/// Snapshots the rate and level for later comparison. update_profit_per_second sets
	/// IsPreviousDirty again when the rate changes.
	/// </summary>
	public void save_previous_tick() {
		PreviousTickProfitPerSecond = ProfitPerSecondNoTimedBonus;
		PreviousTickLevel = Level;
		IsPreviousDirty = false;
	}

	/// <summary>
	/// Zeroes profit and resets Maturation to 1 at once; real values return on the next tick or
	/// update.
	/// </summary>
	public void set_dirty() {
		set_profit_dirty();
		set_maturation_dirty();
	}

	public void set_display_name(String name_new) {
		// Trimming throws on null. A name equal to the current one after trimming is not counted
		// as a change and raises no event.
		name_new = name_new.Trim();
		String namePrevious = DisplayName;
		if (namePrevious == name_new) {
			return;
		}
		DisplayName = name_new;
		++NumNameChanges;
		if (on_animal_name_changed_event != null) {
			on_animal_name_changed_event(this, namePrevious, name_new);
		}
	}
	
	/// <summary>
	/// The event fires even when the value did not change.
	/// </summary>
	public void set_favorite(bool is_favorite) {
		IsFavorite = is_favorite;
		if (on_animal_favorite_event != null) {
			on_animal_favorite_event(this);
		}
	}

	// Used to level up CloudPatches as they evolve. Do not use this function directly.
	public void set_level(int level, AnimalSource source) {
		// Only the CloudPatch, Invalid and UnitTest sources may set a level; any other source is
		// ignored. The candy passed on is null.
		if (source != AnimalSource.CloudPatch && source != AnimalSource.Invalid && source != AnimalSource.UnitTest) {
			return;
		}
		set_level(level, null);
	}

	/// <summary>
	/// The viewed event fires only on the first view of a new animal.
	/// </summary>
	public void set_viewed() {
		if (!IsNew) {
			return;
		}
		IsNew = false;
		if (on_animal_viewed_event != null) {
			on_animal_viewed_event(this);
		}
	}

	/// <summary>
	/// Returns the payout due at time. Maturation is recomputed when dirty or when the remaining
	/// wait is longer than one cycle. Example: Maturation 30 and TimeOfMaturation 1000 give a next
	/// maturation at 1030. A tick at 1095 has 65 extra seconds, so floor(65/30)=2 and it pays
	/// Profit*3. The remainder is 5, so TimeOfMaturation becomes 1090 and the next maturation is
	/// 1120.
	/// </summary>
	public virtual Double tick(Double time, Boolean is_first_tick) {
		if (!IsInHabitat) {
			return 0.0;
		}
		if (m_is_maturation_dirty || get_seconds_until_mature(time) > Maturation) {
			update_maturation(time);
		}
		if (m_is_profit_dirty) {
			update_profit(time, is_first_tick);
		}
		// A negative value means the next maturation has not come yet.
		Double extraSeconds = Math.Min(time - TimeMatureNext, MAX_EXTRA_SECONDS);
		if (extraSeconds < 0) {
			return 0;
		}
		Double profit = Math.Floor(extraSeconds / Maturation);
		Double profitExtra = Profit * (1 + profit);
		Double maturationInterval = extraSeconds % Maturation;
		TimeOfMaturation = time - maturationInterval;
		if (on_animal_maturation_event != null) {
			on_animal_maturation_event(this);
		}
		return profitExtra;
	}

	/// <summary>
	/// Every subscription here has a matching removal in remove_listeners. Keep the two lists in
	/// step.
	/// </summary>
	protected override void add_listeners() {
		base.add_listeners();
		// Each animal listens to every animal's habitat moves, so it can mark itself dirty when
		// its own habitat changes.
		on_animal_habitat_changed_event += on_animal_habitat_changed_listener;
		Currency.on_currency_profit_multiplier_changed_event += on_currency_profit_multiplier_changed_listener;
		LineageManager.on_lineage_changed_event += on_lineage_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
		PerkManager.on_perk_activated_event += on_perk_activated_listener;
		PerkManager.on_perks_reset_event += on_perks_reset_listener;
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_expired_event += on_profit_boost_expired_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
	}

	protected override void remove_listeners() {
		base.remove_listeners();
		on_animal_habitat_changed_event -= on_animal_habitat_changed_listener;
		Currency.on_currency_profit_multiplier_changed_event -= on_currency_profit_multiplier_changed_listener;
		LineageManager.on_lineage_changed_event -= on_lineage_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event -= on_lucky_event_complete_listener;
		PerkManager.on_perk_activated_event -= on_perk_activated_listener;
		PerkManager.on_perks_reset_event -= on_perks_reset_listener;
		ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
		ProfitBoostManager.on_profit_boost_expired_event -= on_profit_boost_expired_listener;
		ProfitBoostManager.on_profit_boost_upgraded_event -= on_profit_boost_upgraded_listener;
	}

	/// <summary>
	/// Keys have the form prefix, then hex, then field; hex "1f" gives "Animal::1fLevel". These
	/// strings are the saved format, so renaming one orphans existing data.
	/// </summary>
	protected override void cache_save_keys(String hex) {
		base.cache_save_keys(hex);
		String save_key_base = SaveKeyBase + hex;
		m_save_key_animal_type = save_key_base + "AnimalType";
		m_save_key_birth_time = save_key_base + "TimeBirth";
		m_save_key_birthday = save_key_base + "Birthday";
		m_save_key_display_name = save_key_base + "DisplayName";
		m_save_key_num_name_changes = save_key_base + "NumNameChanges";
		m_save_key_habitat_type = save_key_base + "HabitatType";
		m_save_key_height = save_key_base + "Height";
		m_save_key_is_favorite = save_key_base + "IsFavorite";
		m_save_key_is_fancy = save_key_base + "IsFancy";
		m_save_key_is_new = save_key_base + "IsNew";
		m_save_key_profit_aux = save_key_base + "ProfitAux";
		m_save_key_level = save_key_base + "Level";
		m_save_key_mass = save_key_base + "Mass";
		// This key holds TimeOfMaturation. update_maturation checks whether it exists.
		m_save_key_maturation = save_key_base + "Mature";
		m_save_key_previous_tick_profit = save_key_base + "PreviousTickProfit";
		m_save_key_previous_tick_level = save_key_base + "PreviousTickLevel";
		m_save_key_animal_source = save_key_base + "AnimalSource";
	}

	/// <summary>
	/// Runs once per new animal; a saved birthday marks an initialized record. The type is saved
	/// first so the load constructor can find the definition. ProfitAux is rolled for the given
	/// fancy flag before IsFancy itself is stored.
	/// </summary>
	private void assign_attributes(Boolean is_fancy, AnimalSource source) {
		if (m_definition == null || Birthday != TimeHelper.DEFAULT_DATE) {
			return;
		}
		SaveSystem.set_enum(m_save_key_animal_type, m_definition.AnimalType);
		Birthday = Main.Date;
		BirthTime = Main.CurrentTime;
		DisplayName = AnimalManager.get_random_display_name();
		Height = m_definition.get_random_height();
		Mass = m_definition.get_random_mass();
		ProfitAux = m_definition.get_random_profit_aux(is_fancy);
		IsFancy = is_fancy;
		IsNew = true;
		AnimalSource = source;
		if (on_animal_acquired_event != null) {
			on_animal_acquired_event(this);
		}
	}

	/// <summary>
	/// Preview overload; it discards the no-bonus profit and the lucky-event flag.
	/// </summary>
	private Double calculate_profit(int level) {
		Double profitNoTimeBonus = 0.0;
		Boolean isAffectedByLuckyEvents = false;
		return calculate_profit(level, Main.CurrentTime, false, out profitNoTimeBonus, out isAffectedByLuckyEvents);
	}

	/// <summary>
	/// Writes the cached profit fields. An animal outside a habitat gets all of them cleared.
	/// </summary>
	private void calculate_profit(Double time, Boolean is_first_tick) {
		if (!IsInHabitat) {
			clear_profit();
			return;
		}
		Double profitNoTimeBonus = 0.0;
		Boolean isAffectedByLuckyEvents = false;
		Profit = calculate_profit(Level, time, is_first_tick, out profitNoTimeBonus, out isAffectedByLuckyEvents);
		ProfitNoTimedBonus = profitNoTimeBonus;
		IsAffectedByLuckyEvent = isAffectedByLuckyEvents;
	}

	/// <summary>
	/// Base profit is level * ProfitAux * base * coefficient^level. Level 3, aux 2, base 10 and
	/// coefficient 1.1 give 3*2*10*1.331=79.86. Each later multiplier is applied only when above 1,
	/// so values of 1 or less never lower profit.
	/// </summary>
	private Double calculate_profit(int level, Double time, Boolean is_first_tick, out Double profit_no_time_bonus, out Boolean is_affected_by_lucky_event) {
		profit_no_time_bonus = 0.0;
		is_affected_by_lucky_event = false;
		if (m_definition == null) {
			return 0.0;
		}
		Double profit = level * ProfitAux;
		if (IsFancy) {
			profit *= m_definition.ProfitBaseFancy * Math.Pow(m_definition.ProfitCoefficientFancy, level);
		} else {
			profit *= m_definition.ProfitBase * Math.Pow(m_definition.ProfitCoefficient, level);
		}
		Double babyCoefficient = HabitatManager.get_baby_coefficient(HabitatType, time);
		if (babyCoefficient > 1.0) {
			profit *= babyCoefficient;
		}
		Double perkProfit = PerkManager.get_total_value(PerkType.AnimalProfit, this);
		if (perkProfit > 1.0) {
			profit *= perkProfit;
			perkProfit = 0.0;
		}
		// The lineage decides which currency's amount acts as the profit multiplier.
		CurrencyType currencyType = EnumHelper.get_currency_type_profit_multiplier(LineageType);
		Double animalProfitCoefficient = CurrencyManager.get_amount(currencyType);
		if (animalProfitCoefficient > 1.0) {
			profit *= animalProfitCoefficient;
		}
		// The no-bonus value is captured here, before the offline perk, lucky event and profit
		// boost.
		profit_no_time_bonus = profit = Math.Min(profit, 1e308);
		// The offline perk counts only on the first tick.
		perkProfit = is_first_tick ? PerkManager.get_total_value(PerkType.AnimalProfitOffline, this) : 0.0;
		if (perkProfit > 1.0) {
			profit *= perkProfit;
		}
		LuckyEventTimedEffect luckyEvent = LuckyEventManager.ActiveTimedEvent;
		is_affected_by_lucky_event = false;
		// Applies only to an active ProfitPerAnimal event for this lineage, and only if it raises
		// profit.
		if (luckyEvent != null && luckyEvent.LineageType == LineageType && luckyEvent.LuckyEventType == LuckyEventType.ProfitPerAnimal) {
			Double profitLuckyPerAnimal = luckyEvent.get_coefficient(profit, time);
			if (profitLuckyPerAnimal > profit) {
				is_affected_by_lucky_event = true;
				profit = profitLuckyPerAnimal;
			}
		}
		profit = ProfitBoostManager.get_profit_bonus(LineageType, profit, time);
		// Do not have the value go beyond this value.
		profit = Math.Min(Math.Floor(profit), 1e308);
		profit_no_time_bonus = Math.Min(Math.Floor(profit_no_time_bonus), 1e308);
		return profit;
	}

	private void clear_profit() {
		Profit = 0.0;
		ProfitNoTimedBonus = 0.0;
		ProfitPerSecond = 0.0;
		ProfitPerSecondNoTimedBonus = 0.0;
		IsAffectedByLuckyEvent = false;
	}

	private void process_lucky_event(LuckyEventType lucky_event_type) {
	}

	/// <summary>
	/// Clears the values at once, so readers see zero until the next tick recomputes them.
	/// </summary>
	private void set_profit_dirty() {
		clear_profit();
		m_is_profit_dirty = true;
	}

	/// <summary>
	/// The lineage maximum is read before the new level is applied, so the delta reports both. The
	/// level is not clamped to MAX_LEVEL here.
	/// </summary>
	private void set_level(int level_new, Candy candy) {
		int levelPrevious = Level;
		int levelMax = Statistics.get_max_level_animal(LineageType);
		set_level_based_values(level_new);
		AnimalLevelDelta animalLevelDelta = new AnimalLevelDelta(this, levelPrevious, level_new, candy, levelMax);
		if (on_animal_level_changed_event != null) {
			on_animal_level_changed_event(animalLevelDelta);
		}
	}

	/// <summary>
	/// Without a definition, the level is saved but nothing is recomputed.
	/// </summary>
	private void set_level_based_values() {
		if (m_definition == null) {
			return;
		}
		set_dirty();
		update_profit_and_maturation();
	}

	private void set_level_based_values(int level_new) {
		Level = level_new;
		set_level_based_values();
	}

	/// <summary>
	/// A placeholder of 1 keeps divisions by Maturation defined until it is recomputed.
	/// </summary>
	private void set_maturation_dirty() {
		Maturation = 1d;
		m_is_maturation_dirty = true;
	}

	/// <summary>
	/// After a first tick the profit stays dirty, so the next tick recomputes without the offline
	/// perk. The rate and the event update only when a value actually changed.
	/// </summary>
	private void update_profit(Double time, Boolean is_first_tick) {
		m_is_profit_dirty = is_first_tick;
		Double profitPrevious = Profit;
		Double profitNoBonusPrevious = ProfitNoTimedBonus;
		calculate_profit(time, is_first_tick);
		if (Profit == profitPrevious && ProfitNoTimedBonus == profitNoBonusPrevious) {
			return;
		}
		update_profit_per_second();
		if (on_animal_profit_changed_event != null) {
			on_animal_profit_changed_event(this);
		}
	}

	/// <summary>
	/// Profit goes first so that, if maturation then changes, the per-second rate uses the new
	/// profit.
	/// </summary>
	private void update_profit_and_maturation() {
		Double time = Main.CurrentTime;
		update_profit(time, false);
		update_maturation(time);
	}

	/// <summary>
	/// Profit 600 with Maturation 30 gives 20 per second. A non-positive Maturation is reset to 1
	/// first.
	/// </summary>
	private void update_profit_per_second() {
		if (Maturation <= 0.0) {
			set_maturation_dirty();
		}
		ProfitPerSecond = Math.Min(Profit / Maturation, 1e308);
		ProfitPerSecondNoTimedBonus = Math.Min(ProfitNoTimedBonus / Maturation, 1e308);
		IsPreviousDirty = true;
	}

	/// <summary>
	/// On the first placement with no saved cycle start, the cycle starts at time. A perk value of
	/// 2 halves a 30-second habitat cycle to 15. Changes propagate only when the result differs.
	/// </summary>
	private void update_maturation(Double time) {
		m_is_maturation_dirty = false;
		Double maturationPrevious = Maturation;
		if (IsInHabitat && !SaveSystem.has_key(m_save_key_maturation, SaveKeyType.Other)) {
			TimeOfMaturation = time;
		}
		Maturation = HabitatManager.get_maturation(HabitatType);
		if (Maturation <= 0.0) {
			Maturation = 1.0;
		}
		Double perkValue = PerkManager.get_total_value(PerkType.AnimalMaturation, this);
		if (perkValue > 0.0) {
			Maturation /= perkValue;
		}
		Maturation = Math.Max(MIN_MATURATION, Maturation);
		validate_maturation(time);
		if (Maturation == maturationPrevious) {
			return;
		}
		update_profit_per_second();
		if (on_animal_maturation_changed_event != null) {
			on_animal_maturation_changed_event(this);
		}
	}

	/// <summary>
	/// If the remaining wait is longer than one cycle, for example after a perk shortens it or the
	/// clock moves back, the cycle restarts at time. The restart is skipped only for a flagged
	/// cheater out of sync by an hour or more. Either way the flag stays dirty, so the next tick
	/// checks again.
	/// </summary>
	private void validate_maturation(Double time) {
		if (!IsInHabitat) {
			return;
		}
		Double seconds_until_mature = get_seconds_until_mature(time);
		if (seconds_until_mature <= Maturation) {
			return;
		}
		if ((Main.SecondsOutOfSync < 3600.0) || !Main.IsTimeCheater) {
			TimeOfMaturation = time;
		}
		m_is_maturation_dirty = true;
	}

	private void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new) {
		// Fires when this animal moved, or when another animal left or entered this animal's
		// habitat.
		if (animal == this || habitat_type_previous == HabitatType || habitat_type_new == HabitatType) {
			set_dirty();
		}
	}

	private void on_currency_profit_multiplier_changed_listener(Currency currency, Double delta, CurrencySource source) {
		// Reacts only to the currency tied to this lineage, and only while placed.
		if (currency.CurrencyType == EnumHelper.get_currency_type_profit_multiplier(LineageType) && IsInHabitat) {
			set_profit_dirty();
		}
	}

	private void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type) {
		set_dirty();
	}

	private void on_lucky_event_accepted_listener(LuckyEvent lucky_event) {
		if (lucky_event == null || lucky_event.LineageType != LineageType) {
			return;
		}
		if (lucky_event.LuckyEventType != LuckyEventType.ProfitPerAnimal) {
			return;
		}
		IsAffectedByLuckyEvent = IsInHabitat;
		set_profit_dirty();
	}

	private void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event) {
		if (lucky_event == null || lucky_event.LineageType != LineageType) {
			return;
		}
		if (lucky_event.LuckyEventType != LuckyEventType.ProfitPerAnimal) {
			return;
		}
		IsAffectedByLuckyEvent = false;
		set_profit_dirty();
	}

	/// <summary>
	/// Profit perks dirty profit and maturation perks dirty maturation; other perk types are
	/// ignored.
	/// </summary>
	private void on_perk_activated_listener(PerkDefinition perk) {
		if (!IsInHabitat) {
			return;
		}
		switch (perk.PerkType) {
			case PerkType.AnimalProfit: {
				set_profit_dirty();
				break;
			}
			case PerkType.AnimalMaturation: {
				set_maturation_dirty();
				break;
			}
		}
	}

	private void on_perks_reset_listener() {
		if (!IsInHabitat) {
			return;
		}
		set_dirty();
	}

	private void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source) {
		if (lineage_type == LineageType && IsInHabitat) {
			set_profit_dirty();
		}
	}

	private void on_profit_boost_expired_listener(LineageType lineage_type) {
		if (lineage_type == LineageType && IsInHabitat) {
			set_profit_dirty();
		}
	}

	private void on_profit_boost_upgraded_listener(LineageType lineage_type) {
		if (lineage_type == LineageType && IsInHabitat) {
			set_profit_dirty();
		}
	}
}
