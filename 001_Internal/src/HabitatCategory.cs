/// <summary>
/// Habitat categories with explicit values; Transition and Periphery sit at 1000000 and 10000000,
/// above all real categories.
/// </summary>
public enum HabitatCategory
{
	Invalid = -1,
	
	// Habitat Categories
	Desert      = 40005,
	Forest      = 60005,
	Grassland   = 70005,
	Ice         = 90005,
	Jungle      = 100005,
	Mountain    = 130005,
	Savannah    = 190005,
	Tundra      = 200005,
	
	// Sentinel Categories
	Transition   = 1000000,
	Periphery    = 10000000,

	Global      = 999999999,
}
