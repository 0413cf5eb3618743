/// <summary>
/// Decoration kinds with explicit values grouped by tens; Product at 44 is declared before 41 and
/// 43, so check values rather than position when adding one.
/// </summary>
public enum DecorationType
{
	Invalid = -1,

	// Currency
	Currency      = 0,

	CrateBronze   = 10,
	CrateSilver   = 11,
	CrateGold     = 12,

	GachaBronze   = 20,
	GachaSilver   = 21,
	GachaGold     = 22,

	DisplayConcluding = 30,
	DisplayNewContent = 31,
	DisplayPreview = 32,
	
	Product       = 44,
	
	// Festival
	PopupFestivalCratesBottom = 41,
	PopupFestivalCratesTop = 43,
	
	// Screen
	ScreenRewardCratesBottom = 50,
	ScreenRewardCratesIronSource = 51,
	ScreenMenuTapjoy = 60,
	ScreenFortuneWheelBanner = 70,
}
