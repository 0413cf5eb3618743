/// <summary>
/// Where an egg came from, numbered 0 to 12 in declaration order.
/// </summary>
public enum EggSource
{
	Invalid = -1,

	Debug      = 0,
	Default    = 1,
	Dequeue    = 2,
	Enqueue    = 3,
	LuckyEvent = 4,
	Objective  = 5,
	Offline    = 6,
	Product    = 7,
	Random     = 8,
	Reward     = 9,
	Swap       = 10,
	Tutorial   = 11,
	TutorialBox= 12,
}
