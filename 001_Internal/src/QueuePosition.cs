/// <summary>
/// Relative position in a queue: Back 0, Front 1, Equal 2. Back is the default.
/// </summary>
public enum QueuePosition
{
	Back,

	Front,
	
	Equal
}
