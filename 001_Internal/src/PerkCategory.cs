/// <summary>
/// Perk categories with spaced explicit values; Invalid is -1.
/// </summary>
public enum PerkCategory
{
	Invalid = -1,
	
	// Perk Categories
	Animal   = 15000000,
	Candy    = 35000000,
	Egg      = 55000000,
	Habitat  = 85000000,
}
