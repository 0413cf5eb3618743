/// <summary>
/// Ways of opening, numbered 0 to 4; Invalid is -1.
/// </summary>
public enum OpenType
{
	Invalid = -1,

	Auto     = 0,
	Debug    = 1,
	Tap      = 2,
	Tutorial = 3,
	UnitTest = 4,
}
