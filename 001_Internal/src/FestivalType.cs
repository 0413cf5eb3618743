/// <summary>
/// Twelve festivals numbered 0 to 11 in alphabetical order; Invalid is -1.
/// </summary>
public enum FestivalType
{
	Invalid = -1,
	
	Christmas = 0,
	Easter = 1,
	FathersDay = 2,
	Halloween = 3,
	IndependenceDay = 4,
	LaborDay = 5,
	Spring = 6,
	StPatricks = 7,
	Summer = 8,
	SuperBowl = 9,
	Thanksgiving = 10,
	Valentines = 11,
}
