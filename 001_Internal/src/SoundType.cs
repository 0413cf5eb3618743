/// <summary>
/// Fixed integer codes for sound cues, grouped by name prefix into ranges: Event 50.1 to 51.8
/// million, Flyoff 60.3 to 60.7 million, Music 130.5 to 131.3 million, UI 210.1 to 212.0 million.
/// Within a group the declaration order is not by value, as EventAnimalLevel 50112000 precedes
/// EventAnimalGachaCollect 50107030.
/// </summary>
public enum SoundType
{
	Invalid = -1,

	EventAnimalLevel = 50112000,
	EventAnimalGachaCollect = 50107030,
	EventAnimalGachaReveal = 50107180,
	EventAnimalGachaSpin = 50107190,
	EventAnimalGachaTapToReveal = 50107200,
	EventAnimalSocket = 50119000,
	EventBoardObjectSwap = 50215190,
	EventEggHatch = 50508000,
	EventEggIncubation = 50509000,
	EventEggSocket = 50519000,
	EventFortuneWheelSpin = 50623190,
	EventHabitatPurchase = 50816000,
	EventLuckyAppear = 51201000,
	EventLuckyCollect = 51203000,
	EventLuckyFlyoff = 51206000,
	EventLuckyOpen = 51215000,
	EventParticleBurst = 51602000,
	EventParticleIdle = 51609000,
	EventProductPurchase = 51616000,
	/// <summary>
	/// EventReward_00 to _04 are one apart, so EventReward_03 equals EventReward_00 plus 3.
	/// </summary>
	EventReward_00 = 51800000,
	EventReward_01 = 51800001,
	EventReward_02 = 51800002,
	EventReward_03 = 51800003,
	EventReward_04 = 51800004,

	FlyoffCandyBoxEnd = 60302050,
	FlyoffCurrencyGeneralEnd = 60307050,
	FlyoffCurrencyPremiumEnd = 60316050,
	FlyoffEggBoxEnd = 60502050,
	FlyoffGeneralEnd = 60705000,

	MusicEggHatch = 130508000,
	MusicGachaBronze = 130702000,
	MusicGachaSilver = 130719000,
	MusicMap = 131300000,

	UIAnimalBabyBonus = 210102020,
	UIAnimalBasket = 210102000,
	UIAnimalDrag = 210104000,
	UIAnimalEat = 210105000,
	UIAnimalReveal = 210118000,
	UIAnimalToCollection = 210120030,

	/// <summary>
	/// UIButtonAccept_00 to _03 are likewise consecutive, 210266250 to 210266253.
	/// </summary>
	UIButtonAccept_00 = 210266250,
	UIButtonAccept_01 = 210266251,
	UIButtonAccept_02 = 210266252,
	UIButtonAccept_03 = 210266253,
	UIButtonDismiss = 210266500,
	UIButtonUnavailable = 210266750,

	UICandyBoxOpen = 210302150,
	UICandyDrag = 210304000,
	UICandyMerge = 210313000,
	UICheckBoxSlam = 210302190,

	UIEggBoxOpen = 210502150,
	UIEggReadyToHatch = 210518200,

	UIPopupShow = 211619000,
	UITap = 212000000,
	UIToastShow = 212019000
}
