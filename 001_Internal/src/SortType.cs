/// <summary>
/// None is 0 and is the default value of the enum.
/// </summary>
public enum SortType
{
	None = 0,

	// Sorts in order based on DisplayName, the localized string for the data
	DisplayName,
	// Sorts in order based on UniqueID field of the data
	UniqueID,
	// Sorts in order based on Weight field of the data
	Weight
}
