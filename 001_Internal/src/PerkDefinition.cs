/// <summary>
/// Has the same fields as PerkDefinitionParsed minus the two hex strings; it carries the changes
/// that one perk applies.
/// </summary>
public struct PerkDefinitionAlteration
{
	public PerkType PerkType;
	public double Value;
	public double PriceAmount;
	/// <summary>
	/// Each array narrows which targets the perk applies to; an array can be null or empty, and
	/// code reading it must handle both.
	/// </summary>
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
/// Parsed perk definition; adds the HexValue and HexRequirement strings to the alteration fields.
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
