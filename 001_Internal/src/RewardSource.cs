/// <summary>
/// Where a reward came from, valued by position from CrateKey 0 to UnitTest 30. Inserting a member
/// shifts the value of every member after it.
/// </summary>
public enum RewardSource
{
	Invalid = -1,

	CrateKey,
	DailyGift,
	Debug,
	Facebook,
	FestivalChristmas,
	FestivalEaster,
	FestivalFathersDay,
	FestivalHalloween,
	FestivalIndependenceDay,
	FestivalLaborDay,
	FestivalSpring,
	FestivalStPatricks,
	FestivalSummer,
	FestivalSuperBowl,
	FestivalThanksgiving,
	FestivalValentines,
	FortuneWheel,
	LevelUpPlayer,
	Quest,
	QuestCrate,
	QuestDaily,
	Tournament,
	Tutorial,
	VideoEvent,
	VideoExchange,
	VideoFestival,
	VideoFortuneWheel,
	VideoNEC,
	VideoRewardVault,
	VideoVIP,

	UnitTest
}
