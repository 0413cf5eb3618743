/// <summary>
/// Four merge states numbered 0 to 3, with Invalid at -1.
/// </summary>
public enum ActiveMergeState
{
	Invalid = -1,
	
	Split     = 0,
	Shake     = 1,
	Smash     = 2,
	Scale     = 3,
}
