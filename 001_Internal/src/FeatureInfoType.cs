/// <summary>
/// Six info kinds numbered 0 to 5; Invalid is -1.
/// </summary>
public enum FeatureInfoType
{
	Invalid = -1,
	
	AnimalSelection = 0,
	AnimalPassiveBonus = 1,
	AnimalVerbose = 2,
	IAP = 3,
	RewardProbability = 4,
	Perks = 5
}
