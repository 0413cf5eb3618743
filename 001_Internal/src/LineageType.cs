/// <summary>
/// Lineages; only Earth, at 0, exists beside Invalid.
/// </summary>
public enum LineageType
{
	Invalid = -1,
	
	Earth = 0,
}
