/// <summary>
/// Three difficulty levels numbered 0 to 2; Invalid is -1.
/// </summary>
public enum Difficulty
{
	Invalid = -1,
	
	Easy = 0,
	Medium = 1,
	Hard = 2,
}
