/// <summary>
/// Candy kinds; only Default, at 0, exists beside Invalid.
/// </summary>
public enum CandyType
{
	Invalid = -1,
	
	Default = 0,
}
