/// <summary>
/// Holds one perk's settings and answers questions about it for PerkManager and the UI.
/// PerkDefinitionAlteration carries replacement values that alter() copies over the serialized
/// fields, leaving both hex values in place. setup() copies m_hex_value into Hex and clears the
/// cached branches and texts, so it must run before Hex, UniqueID, the DisplayName fallback or
/// Branches are used. Most filter arrays are read through properties that swap a null array for a
/// fallback on first read, so each Is* test returns false for a missing filter rather than
/// throwing.
/// </summary>
public struct PerkDefinitionAlteration
{
	public PerkType PerkType;
	public double Value;
	public double PriceAmount;
	public AnimalCategory[] AnimalCategories;
	public AnimalType[] AnimalTypes;
	public HabitatCategory[] HabitatCategories;
	public HabitatType[] HabitatTypes;
	public ProductType[] ProductTypes;
	public Rarity[] Rarities;
	public TierType[] TierTypes;
	public string LocalizationKeyDescription;
	public string LocalizationKeyDisplayName;
	public PerkCategory PerkCategory;
}

/// <summary>
/// Matches PerkDefinitionAlteration field for field and adds HexValue and HexRequirement, the two
/// values alter() does not carry.
/// </summary>
public struct PerkDefinitionParsed
{
	public string HexValue;
	public string HexRequirement;
	public PerkType PerkType;
	public double Value;
	public double PriceAmount;
	public AnimalCategory[] AnimalCategories;
	public AnimalType[] AnimalTypes;
	public HabitatCategory[] HabitatCategories;
	public HabitatType[] HabitatTypes;
	public ProductType[] ProductTypes;
	public Rarity[] Rarities;
	public TierType[] TierTypes;
	public string LocalizationKeyDescription;
	public string LocalizationKeyDisplayName;
	public PerkCategory PerkCategory;
}

/// <summary>
/// One perk of a lineage's perk tree. A perk names its parent by the parent's hex value; a perk
/// without one is the root. Its filters (animal categories and types, habitat categories and
/// types, rarities, tiers) narrow where its value applies; an empty filter does not restrict.
/// </summary>
[System.Serializable]
public class PerkDefinition : DefinitionBase
{
    /// <summary>
    /// One shared zero-length array, so handing it out allocates nothing.
    /// </summary>
    public static readonly PerkDefinition[] EMPTY_ARRAY = new PerkDefinition[0];

    /// <summary>
    /// Joined to Hex in UniqueID; for Hex "A1" the id is "PerkDefinition::A1".
    /// </summary>
    private const string SAVE_KEY_BASE = "PerkDefinition::";

    /// <summary>
    /// Serialized; copied into Hex only by setup(), so Hex reflects it only after setup() has run.
    /// </summary>
    [UnityEngine.SerializeField] private string m_hex_value;
    /// <summary>
    /// Null or empty marks the root; otherwise the parent's hex value, which Requirement resolves
    /// through PerkManager and has_requirement compares against.
    /// </summary>
    [UnityEngine.SerializeField] private string m_hex_requirement;
    /// <summary>
    /// Both enum fields stay Invalid until serialized data or alter() sets them.
    /// </summary>
    [UnityEngine.SerializeField] private PerkType m_perk_type = PerkType.Invalid;
    [UnityEngine.SerializeField] private PerkCategory m_perk_category = PerkCategory.Invalid;
    [UnityEngine.SerializeField] private double m_value;
    [UnityEngine.SerializeField] private double m_price_amount;
    [UnityEngine.SerializeField] private AnimalCategory[] m_animal_categories;
    [UnityEngine.SerializeField] private AnimalType[] m_animal_types;
    [UnityEngine.SerializeField] private HabitatCategory[] m_habitat_categories;
    [UnityEngine.SerializeField] private HabitatType[] m_habitat_types;
    [UnityEngine.SerializeField] private ProductType[] m_product_types;
    [UnityEngine.SerializeField] private Rarity[] m_rarities;
    [UnityEngine.SerializeField] private TierType[] m_tier_types;
    [UnityEngine.SerializeField] private string m_localization_key_description;
    [UnityEngine.SerializeField] private string m_localization_key_display_name;

    /// <summary>
    /// Cache for Branches; null means not yet built, and setup() resets it so the next read asks
    /// PerkManager again.
    /// </summary>
    private PerkDefinition[] m_branches;
    /// <summary>
    /// Cached texts; a null or empty value is rebuilt on the next read.
    /// </summary>
    private string m_description;
    private string m_display_name;

    /// <summary>
    /// Replaces a null array with a new empty one and keeps it, so this getter never returns null;
    /// alter() may set the field back to null, and the next read repeats the swap.
    /// </summary>
    public AnimalCategory[] AnimalCategories { get { return m_animal_categories ?? (m_animal_categories = new AnimalCategory[0]); } }

    /// <summary>
    /// Same pattern, but the fallback is the shared AnimalEnums.EMPTY_ANIMAL_TYPE array rather than
    /// a new one.
    /// </summary>
    public AnimalType[] AnimalTypes { get { return m_animal_types ?? (m_animal_types = AnimalEnums.EMPTY_ANIMAL_TYPE); } }

    /// <summary>
    /// The perks that name this one as their requirement, found once and kept.
    /// </summary>
    public PerkDefinition[] Branches
    {
        get
        {
            // Checked against null rather than length, so an empty result is kept and PerkManager
            // is not asked again until setup() clears it; the lookup uses Hex, which is null
            // before setup() runs.
            if (m_branches == null)
            {
                m_branches = PerkManager.get_definitions_with_requirement(Hex).ToArray();
            }
            return m_branches;
        }
    }

    public string Description
    {
        get
        {
            // IsNullOrEmpty rather than a null check, so an empty text from PerkLocalization is
            // not kept and is asked for again on each read.
            if (string.IsNullOrEmpty(m_description))
            {
                m_description = PerkLocalization.get_description(this);
            }
            return m_description;
        }
    }

    public override string DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(m_display_name))
            {
                // With no display-name key the UniqueID is shown, e.g. "PerkDefinition::A1";
                // otherwise the text comes from Localization.Get for that key.
                m_display_name = string.IsNullOrEmpty(m_localization_key_display_name) ? UniqueID : Localization.Get(m_localization_key_display_name);
            }
            return m_display_name;
        }
    }

    public HabitatCategory[] HabitatCategories { get { return m_habitat_categories ?? (m_habitat_categories = new HabitatCategory[0]); } }

    public HabitatType[] HabitatTypes { get { return m_habitat_types ?? (m_habitat_types = new HabitatType[0]); } }

    /// <summary>
    /// Null until setup() copies m_hex_value in; only this class can set it.
    /// </summary>
    public string Hex { get; private set; }

    /// <summary>
    /// True only when the filter holds at least one entry; a null field reads as empty, so false.
    /// </summary>
    public bool IsAnimalCategory { get { return AnimalCategories.Length > 0; } }

    public bool IsAnimalType { get { return AnimalTypes.Length > 0; } }

    /// <summary>
    /// The root is always available; any other perk once its requirement is active.
    /// </summary>
    public bool IsAvailable { get { return IsRoot || PerkManager.is_active(Requirement); } }

    public bool IsHabitatCategory { get { return HabitatCategories.Length > 0; } }

    public bool IsHabitatType { get { return HabitatTypes.Length > 0; } }

    public bool IsRarity { get { return Rarities.Length > 0; } }

    /// <summary>
    /// An empty string counts as no requirement, just as null does.
    /// </summary>
    public bool IsRoot { get { return string.IsNullOrEmpty(m_hex_requirement); } }

    public bool IsTierType { get { return TierTypes.Length > 0; } }

    public string LocalizationKeyDescription { get { return m_localization_key_description; } }

    public PerkCategory PerkCategory { get { return m_perk_category; } }

    public PerkType PerkType { get { return m_perk_type; } }

    /// <summary>
    /// Builds a new CurrencyDelta in Perk currency on each read, so a price changed by alter()
    /// shows at once.
    /// </summary>
    public CurrencyDelta Price { get { return new CurrencyDelta(CurrencyType.Perk, m_price_amount, CurrencySource.ProductPerk); } }

    public Rarity[] Rarities { get { return m_rarities ?? (m_rarities = new Rarity[0]); } }

    /// <summary>
    /// The parent perk; null for the root.
    /// </summary>
    public PerkDefinition Requirement { get { return IsRoot ? null : PerkManager.get_definition(m_hex_requirement); } }

    public TierType[] TierTypes { get { return m_tier_types ?? (m_tier_types = new TierType[0]); } }

    /// <summary>
    /// The active flag is saved under this key.
    /// </summary>
    public override string UniqueID { get { return SAVE_KEY_BASE + Hex; } }

    public double Value { get { return m_value; } }

    /// <summary>
    /// Replaces the values with those sent by the dashboard; the hex values stay.
    /// </summary>
    public void alter(PerkDefinitionAlteration alteration)
    {
        // Every field is overwritten, and a filter array may become null; the array properties
        // refill those on their next read.
        m_perk_type = alteration.PerkType;
        m_value = alteration.Value;
        m_price_amount = alteration.PriceAmount;
        m_animal_categories = alteration.AnimalCategories;
        m_animal_types = alteration.AnimalTypes;
        m_habitat_categories = alteration.HabitatCategories;
        m_habitat_types = alteration.HabitatTypes;
        m_product_types = alteration.ProductTypes;
        m_rarities = alteration.Rarities;
        m_tier_types = alteration.TierTypes;
        m_localization_key_description = alteration.LocalizationKeyDescription;
        m_localization_key_display_name = alteration.LocalizationKeyDisplayName;
        m_perk_category = alteration.PerkCategory;
        // Clears the cached texts so Description and DisplayName are rebuilt from the new keys;
        // m_branches stays, since alter() leaves the hex values unchanged.
        localize_strings();
    }

    /// <summary>
    /// Compares the raw m_hex_requirement, so it works before setup(); a root never matches, even
    /// when hex_value is null or empty.
    /// </summary>
    public bool has_requirement(string hex_value)
    {
        return !IsRoot && m_hex_requirement == hex_value;
    }

    /// <summary>
    /// Each overload tests membership of its value in one filter array through contains_enum,
    /// reading the array through its null-safe property.
    /// </summary>
    public bool is_relevant(AnimalCategory animal_category) { return AnimalCategories.contains_enum(animal_category); }

    public bool is_relevant(AnimalType animal_type) { return AnimalTypes.contains_enum(animal_type); }

    public bool is_relevant(HabitatCategory habitat_category) { return HabitatCategories.contains_enum(habitat_category); }

    public bool is_relevant(HabitatType habitat_type) { return HabitatTypes.contains_enum(habitat_type); }

    /// <summary>
    /// Product types have no null-safe property, so a null array is checked here and yields false.
    /// </summary>
    public bool is_relevant(ProductType product_type) { return m_product_types != null && m_product_types.contains_enum(product_type); }

    public bool is_relevant(Rarity rarity) { return Rarities.contains_enum(rarity); }

    public bool is_relevant(TierType tier_type) { return TierTypes.contains_enum(tier_type); }

    /// <summary>
    /// Drops the cached texts, so they are built again in the current language.
    /// </summary>
    public void localize_strings()
    {
        m_description = null;
        m_display_name = null;
    }

    /// <summary>
    /// Call before reading Hex, UniqueID, the DisplayName fallback or Branches.
    /// </summary>
    public void setup()
    {
        // Hex is copied only here, so a later change to m_hex_value is not seen until setup() runs
        // again.
        Hex = m_hex_value;
        // Clears Branches so it is looked up again under the current Hex.
        m_branches = null;
        localize_strings();
    }
}
