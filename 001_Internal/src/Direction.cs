/// <summary>
/// Five directions numbered 0 to 4 in alphabetical order; Invalid is -1.
/// </summary>
public enum Direction
{
	Invalid = -1,
	
	Bottom = 0,
	Center = 1,
	Left = 2,
	Right = 3,
	Top = 4,
}
