/// <summary>
/// Gives each visual effect a fixed integer code, with Invalid at -1 as a sentinel. Every other
/// member has an explicit value, so reordering the declarations leaves the codes unchanged, while
/// editing a number changes the value any int cast produces or accepts. Declaration order is not
/// numeric order: MaturationConstant (13010300) comes after the larger Maturation codes. No member
/// is 0, so default(VisualEffectType) matches no named effect and is not Invalid.
/// </summary>
public enum VisualEffectType {
    Invalid = -1,
    AnimalAffection = 1010000,
    AnimalMoveCommit = 1130300,
    AnimalUpgrade = 1210000,
    CandyBoxLand = 3201200,
    CandyBoxOpened = 3102150,
    CandyMerged = 3114000,
    EggBoxLand = 5021200,
    EggBoxLandHybrid = 5021208,
    EggBoxOpened_01_02 = 5021512,
    EggBoxOpened_01_03 = 5021513,
    EggBoxOpened_01_05 = 5021515,
    EggBoxOpened_02_05 = 5021525,
    EggBoxOpened_03_05 = 5021535,
    Fireworks = 6090000,
    HabitatDesertCactus = 8040200,
    HabitatForestAutumn = 8060100,
    HabitatGrasslandMeadow = 8071300,
    HabitatIceBlue = 8090200,
    HabitatJungleAmazon = 8100100,
    HabitatMountainPurple = 8131600,
    HabitatSavannahTree = 8192000,
    HabitatTundraDusk = 8200400,
    HabitatUnlocked = 8210000,
    IncubationStart = 9190000,
    LightRays = 12180000,
    MaturationLong = 13011200,
    MaturationMedium = 13011300,
    MaturationShort = 13011900,
    MaturationConstant = 13010300,
    MaturationLuckyEvent = 13011205,
    MergeCombo_02 = 13030002,
    MergeCombo_03 = 13030003,
    MergeCombo_04 = 13030004,
    MergeCombo_05 = 13030005,
    MergeCombo_06 = 13030006,
    MergeCombo_07 = 13030007,
    MergeCombo_08 = 13030008,
    MergeCombo_09 = 13030009,
    MergeCombo_10 = 13030010,
    MergeCombo_11 = 13030011,
    PerkActivateSplit = 16011900,
    PerkActivateVertical = 16012200,
    StarExplosion = 19050000,
    TapInterface = 20090000,
    Upgrade = 21160000,
}
