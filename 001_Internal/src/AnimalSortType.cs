/// <summary>
/// Sort keys for animal lists, numbered 0 to 8; Invalid is -1.
/// </summary>
public enum AnimalSortType
{
	Invalid = -1,
	
	AnimalCategory = 0,
	AnimalType = 1,
	Birthday = 2,
	DisplayName = 3,
	InHabitat = 4,
	IsFavorite = 5,
	Level = 6,
	Profit = 7,
	Rarity = 8,
}
