/// <summary>
/// String constants used as keys; each value is its constant's name written in Pascal case, as
/// ANIMAL_CATEGORY holding "AnimalCategory", with MATURATION the one exception. No two values are
/// equal. Being const, each value is copied into the code that uses it at compile time, so a change
/// takes effect only where that code is compiled again.
/// </summary>
public static class GameplayKeys
{
	public const string ANIMAL_CATEGORY = "AnimalCategory";
	public const string ANIMAL_SOURCE = "AnimalSource";
	public const string ANIMAL_TYPE = "AnimalType";
	public const string BIRTHDAY = "Birthday";
	public const string CANDY_SOURCE = "CandySource";
	public const string DISPLAY_NAME = "DisplayName";
	
	public const string ACCELERATION_TYPE = "AccelerationType";
	public const string EGG_SOURCE = "EggSource";
	public const string EGG_TYPE = "EggType";
	public const string HABITAT_SOCKET ="HabitatSocket";
	public const string HABITAT_TYPE = "HabitatType";
	public const string HEIGHT = "Height";
	public const string HEX = "Hex";
	public const string IS_FAVORITE = "IsFavorite";
	public const string IS_FANCY = "IsFancy";
	public const string IS_NEW = "IsNew";
	public const string LEVEL = "Level";
	public const string MASS = "Mass";
	/// <summary>
	/// The value is "Mature", not "Maturation", so any lookup must use this exact string.
	/// </summary>
	public const string MATURATION = "Mature";
	public const string NUM_ANIMAL_TYPES = "NumAnimalTypes";
	public const string NUM_NAME_CHANGES = "NumNameChanges";
	public const string NUM_VIDEOS = "NumVideos";
	public const string PALETTE = "Palette";
	public const string PREVIOUS_TICK_PROFIT = "PreviousTickProfit";
	public const string PREVIOUS_TICK_LEVEL = "PreviousTickLevel";
	public const string PROFIT_AUX = "ProfitAux";
	public const string RARITY_MAX = "RarityMax";
	public const string RARITY_MIN = "RarityMin";
	public const string SECONDS_ACCELERATED = "SecondsAccelerated";
	public const string TIME_BIRTH = "TimeBirth";
	public const string TIME_HATCH = "TimeHatch";
	public const string XP = "XP";
}
