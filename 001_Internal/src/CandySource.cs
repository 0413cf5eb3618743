/// <summary>
/// Where a candy came from, numbered 0 to 17; here TutorialBox precedes Tutorial, the reverse of
/// EggSource, so their values differ between the two enums.
/// </summary>
public enum CandySource
{
	Invalid = -1,

	Debug                = 0,
	Default              = 1,
	Dequeue              = 2,
	Enqueue              = 3,
	LuckyEvent           = 4,
	Merge                = 5,
	Offline              = 6,
	QuickBuy             = 7,
	Product              = 8,
	Random               = 9,
	Reward               = 10,
	Swap                 = 11,
	TutorialBox          = 12,
	Tutorial             = 13,
	UnitTest             = 14,
	VideoFree            = 15,
	VideoUpgradeProduct  = 16,
	VideoUpgradeQuickBuy = 17,
}
