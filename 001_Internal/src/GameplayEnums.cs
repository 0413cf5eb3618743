/// <summary>
/// Shared empty arrays of rarity and tier types.
/// </summary>
public static class GameplayEnums
{
    public static readonly Rarity[] EMPTY_RARITY = new Rarity[0];

    public static readonly TierType[] EMPTY_TIER_TYPE = new TierType[0];
}
