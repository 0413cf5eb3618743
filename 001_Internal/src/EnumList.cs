/*
 * Holds one static array per game enum, filled once before any of the fields is first read. The
 * static constructor hands each field to EnumHelper.populate_enums by reference, so that helper
 * decides what each array holds, and nothing in the class touches the arrays afterwards.
 * CURRENCY_TYPE_PREMIUM is the exception: the helper does not fill it, and it is built by hand as
 * a fixed subset of CurrencyType. Callers read the arrays directly, since the class has no
 * methods.
 */
using UnityEngine;

public class EnumList
{
  /// <summary>
  /// These fields are readonly, which stops the array reference from being replaced but not its
  /// elements from being written, so every caller shares the same array instance and a write
  /// through one reference is seen by all.
  /// </summary>
  public static readonly ActiveMergeState[] ACTIVE_MERGE_STATE;
  public static readonly AlertType[] ALERT_TYPE;
  public static readonly AnimalCategory[] ANIMAL_CATEGORY;
  public static readonly AnimalSource[] ANIMAL_SOURCE;
  public static readonly AnimalType[] ANIMAL_TYPE;
  public static readonly AnimalUnlockType[] ANIMAL_UNLOCK_TYPE;
  public static readonly AnimationType[] ANIMATION_TYPE;
  public static readonly AspectRatio[] ASPECT_RATIO;
  public static readonly AssetBundleType[] ASSET_BUNDLE_TYPE;
  public static readonly CurrencySource[] CURRENCY_SOURCE;
  public static readonly CurrencyType[] CURRENCY_TYPE;
  public static readonly EggType[] EGG_TYPE;
  public static readonly FeatureState[] FEATURE_STATE;
  public static readonly FestivalType[] FESTIVAL_TYPE;
  public static readonly FlyoffDepth[] FLYOFF_DEPTH;
  public static readonly IncentType[] INCENT_TYPE;
  public static readonly InterstitialPlacement[] INTERSTITIAL_PLACEMENT;
  public static readonly HabitatType[] HABITAT_TYPE;
  public static readonly LineageType[] LINEAGE_TYPE;
  public static readonly LuckyEventType[] LUCKY_EVENT_TYPE;
  public static readonly NotificationType[] NOTIFICATION_TYPE;
  public static readonly Percentile[] PERCENTILE;
  public static readonly PerkType[] PERK_TYPE;
  public static readonly PopupNotEnoughCurrencyPremium.Variant[] POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT;
  public static readonly PopupNotEnoughCurrencySoft.Variant[] POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT;
  public static readonly PopupWelcomeBack.Variant[] POPUP_WELCOME_BACK_VARIANT;
  public static readonly PriceTier[] PRICE_TIER;
  public static readonly ProductType[] PRODUCT_TYPE;
  public static readonly ProductTypeIAP[] PRODUCT_TYPE_IAP;
  public static readonly ProfitBoostBonus.State[] PROFIT_BOOST_BONUS_STATE;
  public static readonly QuestCategory[] QUEST_CATEGORY;
  public static readonly QuestType[] QUEST_TYPE;
  public static readonly Rarity[] RARITY;
  public static readonly RewardSource[] REWARD_SOURCE;
  public static readonly SoundType[] SOUND_TYPE;
  public static readonly SoundTypeAnimal[] SOUND_TYPE_ANIMAL;
  public static readonly SubTier[] SUB_TIER;
  public static readonly TierType[] TIER_TYPE;
  public static readonly VideoEventType[] VIDEO_EVENT_TYPE;
  /// <summary>
  /// Unlike the other fields, this one is not derived from the enum's declaration. It lists exactly
  /// four CurrencyType members chosen by hand, so a new premium currency value has to be added here
  /// explicitly.
  /// </summary>
  public static readonly CurrencyType[] CURRENCY_TYPE_PREMIUM;

  /// <summary>
  /// C# runs this static constructor once, before the first access to any field of the class, so
  /// all of the assignments below finish before any field can be read.
  /// </summary>
  static EnumList()
  {
    // A static readonly field may only be passed by ref inside the static constructor. Adding a
    // new enum list therefore means adding a field above and a matching call here, and the generic
    // argument must match the field's element type or the call will not compile.
    EnumHelper.populate_enums<ActiveMergeState>(ref EnumList.ACTIVE_MERGE_STATE);
    EnumHelper.populate_enums<AlertType>(ref EnumList.ALERT_TYPE);
    EnumHelper.populate_enums<AnimalCategory>(ref EnumList.ANIMAL_CATEGORY);
    EnumHelper.populate_enums<AnimalSource>(ref EnumList.ANIMAL_SOURCE);
    EnumHelper.populate_enums<AnimalType>(ref EnumList.ANIMAL_TYPE);
    EnumHelper.populate_enums<AnimalUnlockType>(ref EnumList.ANIMAL_UNLOCK_TYPE);
    EnumHelper.populate_enums<AnimationType>(ref EnumList.ANIMATION_TYPE);
    EnumHelper.populate_enums<AspectRatio>(ref EnumList.ASPECT_RATIO);
    EnumHelper.populate_enums<AssetBundleType>(ref EnumList.ASSET_BUNDLE_TYPE);
    EnumHelper.populate_enums<CurrencySource>(ref EnumList.CURRENCY_SOURCE);
    EnumHelper.populate_enums<CurrencyType>(ref EnumList.CURRENCY_TYPE);
    EnumHelper.populate_enums<EggType>(ref EnumList.EGG_TYPE);
    EnumHelper.populate_enums<FeatureState>(ref EnumList.FEATURE_STATE);
    EnumHelper.populate_enums<FestivalType>(ref EnumList.FESTIVAL_TYPE);
    EnumHelper.populate_enums<FlyoffDepth>(ref EnumList.FLYOFF_DEPTH);
    EnumHelper.populate_enums<IncentType>(ref EnumList.INCENT_TYPE);
    EnumHelper.populate_enums<InterstitialPlacement>(ref EnumList.INTERSTITIAL_PLACEMENT);
    EnumHelper.populate_enums<HabitatType>(ref EnumList.HABITAT_TYPE);
    EnumHelper.populate_enums<LineageType>(ref EnumList.LINEAGE_TYPE);
    EnumHelper.populate_enums<LuckyEventType>(ref EnumList.LUCKY_EVENT_TYPE);
    EnumHelper.populate_enums<NotificationType>(ref EnumList.NOTIFICATION_TYPE);
    EnumHelper.populate_enums<Percentile>(ref EnumList.PERCENTILE);
    EnumHelper.populate_enums<PerkType>(ref EnumList.PERK_TYPE);
    EnumHelper.populate_enums<PopupNotEnoughCurrencyPremium.Variant>(ref EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT);
    EnumHelper.populate_enums<PopupNotEnoughCurrencySoft.Variant>(ref EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT);
    EnumHelper.populate_enums<PopupWelcomeBack.Variant>(ref EnumList.POPUP_WELCOME_BACK_VARIANT);
    EnumHelper.populate_enums<PriceTier>(ref EnumList.PRICE_TIER);
    EnumHelper.populate_enums<ProductType>(ref EnumList.PRODUCT_TYPE);
    EnumHelper.populate_enums<ProductTypeIAP>(ref EnumList.PRODUCT_TYPE_IAP);
    EnumHelper.populate_enums<ProfitBoostBonus.State>(ref EnumList.PROFIT_BOOST_BONUS_STATE);
    EnumHelper.populate_enums<QuestCategory>(ref EnumList.QUEST_CATEGORY);
    EnumHelper.populate_enums<QuestType>(ref EnumList.QUEST_TYPE);
    EnumHelper.populate_enums<Rarity>(ref EnumList.RARITY);
    EnumHelper.populate_enums<RewardSource>(ref EnumList.REWARD_SOURCE);
    EnumHelper.populate_enums<SoundType>(ref EnumList.SOUND_TYPE);
    EnumHelper.populate_enums<SoundTypeAnimal>(ref EnumList.SOUND_TYPE_ANIMAL);
    EnumHelper.populate_enums<SubTier>(ref EnumList.SUB_TIER);
    EnumHelper.populate_enums<TierType>(ref EnumList.TIER_TYPE);
    EnumHelper.populate_enums<VideoEventType>(ref EnumList.VIDEO_EVENT_TYPE);
    // Assigned after all of the helper calls. The order of the four values here is the order
    // callers see when they iterate this array.
    EnumList.CURRENCY_TYPE_PREMIUM = new CurrencyType[4]
    {
      CurrencyType.PremiumVideo,
      CurrencyType.PremiumTapjoy,
      CurrencyType.PremiumIAP,
      CurrencyType.Premium
    };
  }
}
