/*
 * Keeps one static dictionary for each enum type, keyed by that enum's values and holding a string
 * for each value, so callers read a ready-made table instead of turning enums into text on every
 * use. None of the fields has an initializer. The static constructor is the only place they get a
 * value, and it passes every field by ref to EnumHelper.register_dictionary. The runtime runs that
 * constructor once, before the first read of any field here, so reading any one field prepares all
 * of them.
 */
using System.Collections.Generic;

/// <summary>
/// Every member is static, so there is no per-instance state. Code reaches the tables through the
/// class name.
/// </summary>
public class EnumCache
{
	
	/// <summary>
	/// readonly only stops the field from being reassigned after the static constructor ends. It
	/// does not stop edits to the entries of the Dictionary the field refers to.
	/// </summary>
	public static readonly Dictionary<AlertType,string> ALERT_TYPE;
	public static readonly Dictionary<AnimalNameType,string> ANIMAL_NAME_TYPE;
	public static readonly Dictionary<AnimalSortType,string> ANIMAL_SORT_TYPE;

	public static readonly Dictionary<AnimalSource,string> ANIMAL_SOURCE;
	public static readonly Dictionary<AnimalUnlockType,string> ANIMAL_UNLOCK_TYPE;
	public static readonly Dictionary<AnimationType,string> ANIMATION_TYPE;
	public static readonly Dictionary<AspectRatio,string> ASPECT_RATIO;
	public static readonly Dictionary<AssetBundleType,string> ASSET_BUNDLE_TYPE;
	/// <summary>
	/// ANIMAL_CATEGORY and ANIMAL_TYPE are declared among the A entries but registered later in the
	/// static constructor. Since no field has an initializer, the order of declarations here has no
	/// effect on when a field gets its value.
	/// </summary>
	public static readonly Dictionary<AnimalCategory,string> ANIMAL_CATEGORY;
	public static readonly Dictionary<AnimalType, string> ANIMAL_TYPE;
	public static readonly Dictionary<CandySource,string> CANDY_SOURCE;
	public static readonly Dictionary<CandyType,string> CANDY_TYPE;
	public static readonly Dictionary<CompletionType,string> COMPLETION_TYPE;
	public static readonly Dictionary<CouponSource,string> COUPON_SOURCE;
	public static readonly Dictionary<CouponType,string> COUPON_TYPE;
	public static readonly Dictionary<CurrencySource,string> CURRENCY_SOURCE;
	public static readonly Dictionary<CurrencyType,string> CURRENCY_TYPE;
	public static readonly Dictionary<DecorationType,string> DECORATION_TYPE;
	public static readonly Dictionary<AccelerationType,string> ACCELERATION_TYPE;
	public static readonly Dictionary<EggSource,string> EGG_SOURCE;
	public static readonly Dictionary<EggType,string> EGG_TYPE;
	public static readonly Dictionary<FeatureInfoType,string> FEATURE_INFO_TYPE;
	public static readonly Dictionary<FeatureState,string> FEATURE_STATE;
	public static readonly Dictionary<FestivalType,string> FESTIVAL_TYPE;
	public static readonly Dictionary<InterstitialPlacement,string> INTERSTITIAL_PLACEMENT;
	public static readonly Dictionary<HabitatCategory,string> HABITAT_CATEGORY;
	public static readonly Dictionary<HabitatType,string> HABITAT_TYPE;
	public static readonly Dictionary<LineageType,string> LINEAGE_TYPE;
	public static readonly Dictionary<LuckyEventType,string> LUCKY_EVENT_TYPE;
	public static readonly Dictionary<NotificationType,string> NOTIFICATION_TYPE;
	public static readonly Dictionary<NumberFormat,string> NUMBER_FORMAT;
	public static readonly Dictionary<OpenType,string> OPEN_TYPE;
	public static readonly Dictionary<Percentile,string> PERCENTILE;
	public static readonly Dictionary<PerkType,string> PERK_TYPE;
	/// <summary>
	/// These four popup fields are keyed by enums nested inside popup classes, so the key type must
	/// be written with its enclosing class, as in PopupWelcomeBack.Variant.
	/// </summary>
	public static readonly Dictionary<PopupNotEnoughCurrencyPremium.Variant,string> POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT;
	public static readonly Dictionary<PopupNotEnoughCurrencySoft.Variant,string> POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT;
	public static readonly Dictionary<PopupStarterPack.Variant, string> POPUP_STARTER_PACK_VARIANT;
	public static readonly Dictionary<PopupWelcomeBack.Variant,string> POPUP_WELCOME_BACK_VARIANT;
	public static readonly Dictionary<PriceStatus,string> PRICE_STATUS;
	public static readonly Dictionary<PriceTier,string> PRICE_TIER;
	public static readonly Dictionary<ProductType,string> PRODUCT_TYPE;
	public static readonly Dictionary<ProductTypeIAP,string> PRODUCT_TYPE_IAP;
	/// <summary>
	/// The key type is the State enum nested in ProfitBoostBonus, not a top-level enum named State.
	/// </summary>
	public static readonly Dictionary<ProfitBoostBonus.State,string> PROFIT_BOOST_BONUS_STATE;
	public static readonly Dictionary<ProfitBoostSource,string> PROFIT_BOOST_SOURCE;
	public static readonly Dictionary<PurchaseType,string> PURCHASE_TYPE;
	public static readonly Dictionary<PushNotificationType,string> PUSH_NOTIFICATION_TYPE;
	public static readonly Dictionary<QuestCategory,string> QUEST_CATEGORY;
	public static readonly Dictionary<QuestCompletionType,string> QUEST_COMPLETION_TYPE;
	public static readonly Dictionary<QuestType,string> QUEST_TYPE;
	public static readonly Dictionary<Rarity,string> RARITY;
	public static readonly Dictionary<RewardSource,string> REWARD_SOURCE;
	public static readonly Dictionary<RigType,string> RIG_TYPE;
	public static readonly Dictionary<SoundType,string> SOUND_TYPE;
	public static readonly Dictionary<SoundTypeAnimal,string> SOUND_TYPE_ANIMAL;
	/// <summary>
	/// The field is named STATISTICS_TYPE while its key type is StatisticType. When tracing uses,
	/// search for both names.
	/// </summary>
	public static readonly Dictionary<StatisticType,string> STATISTICS_TYPE;
	public static readonly Dictionary<SubTier,string> SUB_TIER;
	public static readonly Dictionary<SystemType,string> SYSTEM_TYPE;
	public static readonly Dictionary<TestState,string> TEST_STATE;
	public static readonly Dictionary<TierType,string> TIER_TYPE;
	/// <summary>
	/// TOAST_SIDE and UI_ANCHOR_SIDE are both keyed by an enum called Side, but Toaster.Side and
	/// UIAnchor.Side are separate types, so the two dictionaries cannot be swapped for each other.
	/// </summary>
	public static readonly Dictionary<Toaster.Side,string> TOAST_SIDE;
	public static readonly Dictionary<TweenType,string> TWEEN_TYPE;
	public static readonly Dictionary<UIAnchor.Side,string> UI_ANCHOR_SIDE;
	public static readonly Dictionary<UISource,string> UI_SOURCE;
	public static readonly Dictionary<VideoEventType,string> VIDEO_EVENT_TYPE;
	public static readonly Dictionary<VisualEffectType,string> VISUAL_EFFECT_TYPE;
	
	/// <summary>
	/// C# lets a static readonly field be passed by ref only inside the static constructor of its
	/// own class, which is why every registration sits here. If any call throws, the runtime wraps
	/// the error in a TypeInitializationException, and every later access to EnumCache throws
	/// again. A failure in one registration therefore leaves all of these fields unusable.
	/// </summary>
	static EnumCache()
	{
		// In each line the generic argument must be the key type of the field passed by ref, or
		// the call will not compile. To add an enum, declare a field above and add a matching line
		// here. A field with no line is never assigned and stays null.
		EnumHelper.register_dictionary<AlertType>(ref ALERT_TYPE);
		EnumHelper.register_dictionary<AnimalNameType>(ref ANIMAL_NAME_TYPE);
		EnumHelper.register_dictionary<AnimalSortType>(ref ANIMAL_SORT_TYPE);
		EnumHelper.register_dictionary<AnimalSource>(ref ANIMAL_SOURCE);
		EnumHelper.register_dictionary<AnimalUnlockType>(ref ANIMAL_UNLOCK_TYPE);
		EnumHelper.register_dictionary<AnimationType>(ref ANIMATION_TYPE);
		EnumHelper.register_dictionary<AspectRatio>(ref ASPECT_RATIO);
		EnumHelper.register_dictionary<AssetBundleType>(ref ASSET_BUNDLE_TYPE);
		EnumHelper.register_dictionary<CandySource>(ref CANDY_SOURCE);
		EnumHelper.register_dictionary<CandyType>(ref CANDY_TYPE);
		EnumHelper.register_dictionary<CompletionType>(ref COMPLETION_TYPE);
		EnumHelper.register_dictionary<CouponSource>(ref COUPON_SOURCE);
		EnumHelper.register_dictionary<CouponType>(ref COUPON_TYPE);
		// CURRENCY_TYPE is registered before CURRENCY_SOURCE, the reverse of their declaration
		// order. Any search for a missing registration has to compare by name, not by position.
		EnumHelper.register_dictionary<CurrencyType>(ref CURRENCY_TYPE);
		EnumHelper.register_dictionary<CurrencySource>(ref CURRENCY_SOURCE);
		EnumHelper.register_dictionary<DecorationType>(ref DECORATION_TYPE);
		EnumHelper.register_dictionary<AccelerationType>(ref ACCELERATION_TYPE);
		EnumHelper.register_dictionary<EggSource>(ref EGG_SOURCE);
		EnumHelper.register_dictionary<EggType>(ref EGG_TYPE);
		EnumHelper.register_dictionary<FeatureInfoType>(ref FEATURE_INFO_TYPE);
		EnumHelper.register_dictionary<FeatureState>(ref FEATURE_STATE);
		EnumHelper.register_dictionary<FestivalType>(ref FESTIVAL_TYPE);

		// The two animal registrations sit here, after FESTIVAL_TYPE, away from the other A
		// entries. When checking that every declared field has a line, look for them here.
		EnumHelper.register_dictionary<AnimalCategory>(ref ANIMAL_CATEGORY);
		EnumHelper.register_dictionary<AnimalType>(ref ANIMAL_TYPE);

		EnumHelper.register_dictionary<InterstitialPlacement>(ref INTERSTITIAL_PLACEMENT);
		EnumHelper.register_dictionary<HabitatCategory>(ref HABITAT_CATEGORY);
		EnumHelper.register_dictionary<HabitatType>(ref HABITAT_TYPE);
		EnumHelper.register_dictionary<LineageType>(ref LINEAGE_TYPE);
		EnumHelper.register_dictionary<LuckyEventType>(ref LUCKY_EVENT_TYPE);
		EnumHelper.register_dictionary<NotificationType>(ref NOTIFICATION_TYPE);
		EnumHelper.register_dictionary<NumberFormat>(ref NUMBER_FORMAT);
		EnumHelper.register_dictionary<OpenType>(ref OPEN_TYPE);
		EnumHelper.register_dictionary<Percentile>(ref PERCENTILE);
		EnumHelper.register_dictionary<PerkType>(ref PERK_TYPE);
		// Each nested Variant needs its own line, because every popup's Variant is a distinct type
		// even though they share a name.
		EnumHelper.register_dictionary<PopupNotEnoughCurrencyPremium.Variant>(ref POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT);
		EnumHelper.register_dictionary<PopupNotEnoughCurrencySoft.Variant>(ref POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT);
		EnumHelper.register_dictionary<PopupWelcomeBack.Variant>(ref POPUP_WELCOME_BACK_VARIANT);
		EnumHelper.register_dictionary<PopupStarterPack.Variant>(ref POPUP_STARTER_PACK_VARIANT);
		EnumHelper.register_dictionary<PriceStatus>(ref PRICE_STATUS);
		EnumHelper.register_dictionary<PriceTier>(ref PRICE_TIER);
		EnumHelper.register_dictionary<ProductType>(ref PRODUCT_TYPE);
		EnumHelper.register_dictionary<ProductTypeIAP>(ref PRODUCT_TYPE_IAP);
		EnumHelper.register_dictionary<ProfitBoostBonus.State>(ref PROFIT_BOOST_BONUS_STATE);
		EnumHelper.register_dictionary<ProfitBoostSource>(ref PROFIT_BOOST_SOURCE);
		EnumHelper.register_dictionary<PurchaseType>(ref PURCHASE_TYPE);
		EnumHelper.register_dictionary<PushNotificationType>(ref PUSH_NOTIFICATION_TYPE);
		EnumHelper.register_dictionary<QuestCategory>(ref QUEST_CATEGORY);
		EnumHelper.register_dictionary<QuestCompletionType>(ref QUEST_COMPLETION_TYPE);
		EnumHelper.register_dictionary<QuestType>(ref QUEST_TYPE);
		EnumHelper.register_dictionary<Rarity>(ref RARITY);
		EnumHelper.register_dictionary<RewardSource>(ref REWARD_SOURCE);
		EnumHelper.register_dictionary<RigType>(ref RIG_TYPE);
		EnumHelper.register_dictionary<SoundType>(ref SOUND_TYPE);
		EnumHelper.register_dictionary<SoundTypeAnimal>(ref SOUND_TYPE_ANIMAL);
		EnumHelper.register_dictionary<StatisticType>(ref STATISTICS_TYPE);
		EnumHelper.register_dictionary<SubTier>(ref SUB_TIER);
		EnumHelper.register_dictionary<SystemType>(ref SYSTEM_TYPE);
		EnumHelper.register_dictionary<TestState>(ref TEST_STATE);
		EnumHelper.register_dictionary<TierType>(ref TIER_TYPE);
		// Toaster.Side and UIAnchor.Side each get their own call with their own generic argument,
		// matching the fields that keep them apart.
		EnumHelper.register_dictionary<Toaster.Side>(ref TOAST_SIDE);
		EnumHelper.register_dictionary<TweenType>(ref TWEEN_TYPE);
		EnumHelper.register_dictionary<UIAnchor.Side>(ref UI_ANCHOR_SIDE);
		EnumHelper.register_dictionary<UISource>(ref UI_SOURCE);
		EnumHelper.register_dictionary<VideoEventType>(ref VIDEO_EVENT_TYPE);
		// This is the last registration. Code added after it in this constructor runs only once
		// every field above has been passed through register_dictionary.
		EnumHelper.register_dictionary<VisualEffectType>(ref VISUAL_EFFECT_TYPE);
	}
}
