/// <summary>
/// Kinds of acceleration, numbered 0 to 5, with Invalid at -1.
/// </summary>
public enum AccelerationType
{
	Invalid = -1,
	
	Debug         = 0,
	None          = 1,
	Product       = 2,
	Tutorial      = 3,
	Video         = 4,
	UnitTest      = 5,
}
