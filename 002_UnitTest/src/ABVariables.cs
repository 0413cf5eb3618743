/*
 * Declares the game's tunable settings as static variable objects, each with a dotted key and
 * usually a fallback value, and offers typed helpers that look a variable up by key. These
 * settings cover gameplay, shop, debug, consent and metrics. Fields built from a key alone take
 * whatever fallback their variable class's one-argument constructor supplies. The get_* helpers
 * call ABVariableBase.find and cast the result with `as` to the expected variable class. They
 * return the caller's fallback when that yields null. Calling initialize reads a static field of
 * this class, which forces every field initializer here to run before it returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fields are grouped loosely by key prefix (Animals, Candies, Eggs, Festivals, Product...,
/// Tutorials and others), and a field name need not spell its key the same way, so trace a value by
/// its key string. Static readonly fields are created in textual order, no later than the first
/// access to any static field of the class.
/// </summary>
public class ABVariables
{
	/// <summary>
	/// All five attribute keys default to an empty string, so any reader of them has to cope with
	/// "" until a real value is set for the key.
	/// </summary>
	public static readonly ABVariableString ANIMAL_ATTRIBUTE_PROFIT_BASE = new ABVariableString("Animals.Attributes.ProfitBase", string.Empty);

	public static readonly ABVariableString ANIMAL_ATTRIBUTE_RARITY = new ABVariableString("Animals.Attributes.Rarity", string.Empty);

	public static readonly ABVariableString ANIMAL_ATTRIBUTE_PROFIT_AUX_MIN = new ABVariableString("Animals.Attributes.ProfitAuxMin", string.Empty);

	public static readonly ABVariableString ANIMAL_ATTRIBUTE_PROFIT_AUX_MAX = new ABVariableString("Animals.Attributes.ProfitAuxMax", string.Empty);

	public static readonly ABVariableString ANIMAL_ATTRIBUTE_PROFIT_COEFFICIENT = new ABVariableString("Animals.Attributes.ProfitCoefficient", string.Empty);

	/// <summary>
	/// Holds names as one string; with a single default entry there is no separator in it.
	/// </summary>
	public static readonly ABVariableString ANIMAL_INITIAL_NAMES = new ABVariableString("Animals.InitialNames", "Fluffy");

	/// <summary>
	/// Two numbers packed into one string with '|' between them; both default halves are 1.5.
	/// </summary>
	public static readonly ABVariableString ANIMAL_INITIAL_PROFIT_AUX = new ABVariableString("Animals.InitialProfitAux", "1.5|1.5");

	public static readonly ABVariableInt CANDY_MERGE_SOCKET_COUNT_INITIAL = new ABVariableInt("Candies.MergeSocketCountInitial", 4);

	/// <summary>
	/// The default cooldown window runs from 22 to 27. The defaults keep the min below the max,
	/// which avoids an inverted range for code that reads both.
	/// </summary>
	public static readonly ABVariableFloat CANDY_SPAWN_COOLDOWN_MIN = new ABVariableFloat("Candies.Spawning.CooldownMin", 22f);

	public static readonly ABVariableFloat CANDY_SPAWN_COOLDOWN_MAX = new ABVariableFloat("Candies.Spawning.CooldownMax", 27f);

	/// <summary>
	/// The cap pair defaults to 30 and 45. These are separate keys from the 22/27 pair above, so
	/// each pair can be tuned on its own.
	/// </summary>
	public static readonly ABVariableFloat CANDY_SPAWN_COOLDOWN_MIN_CAP = new ABVariableFloat("Candies.Spawning.CooldownMinCap", 30f);

	public static readonly ABVariableFloat CANDY_SPAWN_COOLDOWN_MAX_CAP = new ABVariableFloat("Candies.Spawning.CooldownMaxCap", 45f);

	/// <summary>
	/// Level window with defaults 2 and 4, stored as ints rather than floats.
	/// </summary>
	public static readonly ABVariableInt CANDY_SPAWN_LEVEL_MIN = new ABVariableInt("Candies.Spawning.LevelMin", 2);

	public static readonly ABVariableInt CANDY_SPAWN_LEVEL_MAX = new ABVariableInt("Candies.Spawning.LevelMax", 4);

	/// <summary>
	/// Shares its default 14400 with EGG_SPAWN_OFFLINE_INTERVAL but has its own key, so overriding
	/// one leaves the other unchanged.
	/// </summary>
	public static readonly ABVariableFloat CANDY_SPAWN_OFFLINE_INTERVAL = new ABVariableFloat("Candies.Spawning.OfflineInterval", 14400f);

	/// <summary>
	/// Both cross-promo variables default to the text "uninitialized". The waterfall is a string
	/// array variable with that single element, so it is read through get_string_array, not
	/// get_string.
	/// </summary>
	public static readonly ABVariableString CROSS_PROMO_VERSION = new ABVariableString("CrossPromo.CrossPromoVersion", "uninitialized");

	public static readonly ABVariableArrayString CROSS_PROMO_CAMPAIGN_WATERFALL = new ABVariableArrayString("CrossPromo.CrossPromoCampaignWaterfall", new string[] { "uninitialized" });

	/// <summary>
	/// Debug switches built from a key alone take their fallback from ABVariableBool's one-argument
	/// constructor.
	/// </summary>
	public static readonly ABVariableBool DEBUG_IS_DEVELOPER_DEVICE = new ABVariableBool("Debug.DeveloperDevice");

	public static readonly ABVariableBool DEBUG_IS_FUCNTIONAL_TESTS = new ABVariableBool("Debug.FunctionalTests");

	public static readonly ABVariableBool DEBUG_IS_GAMEPLAY_AUTOMATION = new ABVariableBool("Debug.GameplayAutomation");

	public static readonly ABVariableBool DEBUG_IS_TEST_SUITE = new ABVariableBool("Debug.TestSuite");

	public static readonly ABVariableBool DEBUG_IS_TIME_CHEATING_ALLOWED = new ABVariableBool("Debug.TimeCheatingAllowed");

	/// <summary>
	/// Float variables with no explicit fallback; their value before any override comes from
	/// ABVariableFloat's one-argument constructor.
	/// </summary>
	public static readonly ABVariableFloat DEBUG_STARTING_CURRENCY_PREMIUM = new ABVariableFloat("Debug.StartingCurrencyPremium");

	public static readonly ABVariableFloat DEBUG_STARTING_PROFIT_MULTIPLIER = new ABVariableFloat("Debug.StartingProfitMultiplier");

	/// <summary>
	/// Price, exponent and time-interval settings for egg acceleration; the integer literals 200
	/// and 300 convert implicitly to float.
	/// </summary>
	public static readonly ABVariableFloat EGG_ACCELERATE_PRICE = new ABVariableFloat("Eggs.ProductAccelerate.Price",200);

	public static readonly ABVariableFloat EGG_ACCELERATE_EXPONENT = new ABVariableFloat("Eggs.ProductAccelerate.Exponent", 1.15f);

	public static readonly ABVariableFloat EGG_ACCELERATE_TIME_INTERVAL = new ABVariableFloat("Eggs.ProductAccelerate.TimeInterval", 300);

	/// <summary>
	/// Cooldowns are keyed by the suffixes 01_02, 01_03, 01_05, 02_05 and 03_05. Their defaults
	/// rise 0, 1, 3, 5, 10 in that order.
	/// </summary>
	public static readonly ABVariableInt EGG_COOLDOWN_01_02 = new ABVariableInt("Eggs.RandomDrop.Cooldowns.01_02", 0);

	public static readonly ABVariableInt EGG_COOLDOWN_01_03 = new ABVariableInt("Eggs.RandomDrop.Cooldowns.01_03", 1);

	public static readonly ABVariableInt EGG_COOLDOWN_01_05 = new ABVariableInt("Eggs.RandomDrop.Cooldowns.01_05", 3);

	public static readonly ABVariableInt EGG_COOLDOWN_02_05 = new ABVariableInt("Eggs.RandomDrop.Cooldowns.02_05", 5);

	public static readonly ABVariableInt EGG_COOLDOWN_03_05 = new ABVariableInt("Eggs.RandomDrop.Cooldowns.03_05", 10);

	/// <summary>
	/// Four '|'-separated integers in ascending order: 2, 5, 11, 21.
	/// </summary>
	public static readonly ABVariableString EGG_HYBRID_SPAWN_REQUIREMENTS = new ABVariableString("Eggs.Hybrid.SpawnRequirements", "2|5|11|21");

	/// <summary>
	/// Incubation defaults rise with the suffix, from 10800 for 01_02 to 259200 for 03_05. The
	/// hybrid egg uses its own key; its default of 28800 equals the 01_03 default.
	/// </summary>
	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_01_02 = new ABVariableFloat("Eggs.IncubationDuration.01_02", 10800);

	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_01_03 = new ABVariableFloat("Eggs.IncubationDuration.01_03", 28800);

	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_01_05 = new ABVariableFloat("Eggs.IncubationDuration.01_05", 43200);

	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_02_05 = new ABVariableFloat("Eggs.IncubationDuration.02_05", 86400);

	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_03_05 = new ABVariableFloat("Eggs.IncubationDuration.03_05", 259200);

	public static readonly ABVariableFloat EGG_INCUBATION_DURATION_HYBRID = new ABVariableFloat("Eggs.Hybrid.IncubationDuration", 28800);

	/// <summary>
	/// Two animal type names separated by '|'.
	/// </summary>
	public static readonly ABVariableString EGG_INITIAL_ANIMAL_TYPE = new ABVariableString("Eggs.InitialAnimalType", "Giraffe|Tapir");

	/// <summary>
	/// Four egg type names; Basic_01_02 appears twice, so a list built from this string holds a
	/// duplicate unless its reader removes it.
	/// </summary>
	public static readonly ABVariableString EGG_INITIAL_EGG_TYPE = new ABVariableString("Eggs.InitialEggType", "Basic_01_02|Basic_01_03|Basic_01_02|Basic_01_05");
	
	public static readonly ABVariableFloat EGG_OFFLINE_COEFFICIENT_EMPTY = new ABVariableFloat("Eggs.Spawning.Offline.CoefficientEmpty", 0.1f);

	public static readonly ABVariableFloat EGG_OFFLINE_SPAWN_BASE = new ABVariableFloat("Eggs.Spawning.Offline.SpawnBase", 0.35f);

	public static readonly ABVariableFloat EGG_OFFLINE_SPAWN_MIN = new ABVariableFloat("Eggs.Spawning.Offline.SpawnMin", 0.4f);

	/// <summary>
	/// Seven '|'-separated numbers in ascending order, from 9000 up to 1209600.
	/// </summary>
	public static readonly ABVariableString EGG_OFFLINE_SCHEDULE = new ABVariableString("Eggs.Spawning.Offline.SpawnSchedule", "9000|28800|43200|86400|172800|604800|1209600");

	/// <summary>
	/// Online spawn tuning defaults to 0.07, 1.06, 0.18 and 0.05 across these four keys; the decay
	/// default is the only one above 1.
	/// </summary>
	public static readonly ABVariableFloat EGG_ONLINE_COEFFICIENT_EMPTY = new ABVariableFloat("Eggs.Spawning.Online.CoefficientEmpty", 0.07f);

	public static readonly ABVariableFloat EGG_ONLINE_DECAY = new ABVariableFloat("Eggs.Spawning.Online.Decay",1.06f);

	public static readonly ABVariableFloat EGG_ONLINE_SPAWN_BASE = new ABVariableFloat("Eggs.Spawning.Online.SpawnBase", 0.18f);

	public static readonly ABVariableFloat EGG_ONLINE_SPAWN_MIN = new ABVariableFloat("Eggs.Spawning.Online.SpawnMin", 0.05f);

	public static readonly ABVariableInt EGG_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("Eggs.PlayerLevelRequirement", 2);

	/// <summary>
	/// The online cooldown (300) and interval (60) are separate keys from
	/// EGG_SPAWN_OFFLINE_INTERVAL below.
	/// </summary>
	public static readonly ABVariableFloat EGG_SPAWN_ONLINE_COOLDOWN = new ABVariableFloat("Eggs.Spawning.Online.Cooldown", 300f);

	public static readonly ABVariableFloat EGG_SPAWN_ONLINE_INTERVAL = new ABVariableFloat("Eggs.Spawning.Online.Interval", 60f);

	/// <summary>
	/// Built without a fallback, so its starting value is the default of ABVariableInt's
	/// one-argument constructor.
	/// </summary>
	public static readonly ABVariableInt EGG_SPAWN_OVERFLOW_CAP = new ABVariableInt("Eggs.Spawning.OverflowCap");

	public static readonly ABVariableFloat EGG_SPAWN_OFFLINE_INTERVAL = new ABVariableFloat("Eggs.Spawning.OfflineInterval", 14400f);

	/// <summary>
	/// Drop weights per suffix default to 100, 50, 50, 4 and 1. They total 205, and the 01_02
	/// weight is a hundred times the 03_05 weight.
	/// </summary>
	public static readonly ABVariableInt EGG_WEIGHT_01_02 = new ABVariableInt("Eggs.RandomDrop.Weight.01_02", 100);

	public static readonly ABVariableInt EGG_WEIGHT_01_03 = new ABVariableInt("Eggs.RandomDrop.Weight.01_03", 50);

	public static readonly ABVariableInt EGG_WEIGHT_01_05 = new ABVariableInt("Eggs.RandomDrop.Weight.01_05", 50);

	public static readonly ABVariableInt EGG_WEIGHT_02_05 = new ABVariableInt("Eggs.RandomDrop.Weight.02_05", 4);

	public static readonly ABVariableInt EGG_WEIGHT_03_05 = new ABVariableInt("Eggs.RandomDrop.Weight.03_05", 1);

	/// <summary>
	/// Three hatch weights under the Eggs.HatchWeights prefix, defaulting to 6, 60 and 20.
	/// </summary>
	public static readonly ABVariableInt EGG_WEIGHT_ANIMAL_CATEGORY_GLOBAL = new ABVariableInt("Eggs.HatchWeights.AnimalCategoryGlobal", 6);

	public static readonly ABVariableInt EGG_WEIGHT_ANIMAL_CATEGORY_INHABITANT = new ABVariableInt("Eggs.HatchWeights.AnimalCategoryInhabitant", 60);

	public static readonly ABVariableInt EGG_WEIGHT_ANIMAL_TYPE_INHABITANT = new ABVariableInt("Eggs.HatchWeights.AnimalTypeInhabitant", 20);

	/// <summary>
	/// Video acceleration limits: a global default of 99 and a local default of 1, plus a seconds
	/// value stored as a float.
	/// </summary>
	public static readonly ABVariableInt EGG_VIDEO_ACCELERATION_LIMIT_GLOBAL = new ABVariableInt("Eggs.Videos.Acceleration.GlobalLimit",99);

	public static readonly ABVariableInt EGG_VIDEO_ACCELERATION_LIMIT_LOCAL = new ABVariableInt("Eggs.Videos.Acceleration.LocalLimit", 1);

	public static readonly ABVariableFloat EGG_VIDEO_ACCELERATION_SECONDS = new ABVariableFloat("Eggs.Videos.Acceleration.Seconds",3600);

	/// <summary>
	/// Has no explicit fallback, like the other bools built from a key alone.
	/// </summary>
	public static readonly ABVariableBool FEATURE_INFO_PROBABILITY = new ABVariableBool("FeatureInfo.ProbabilityEnabled");

	public static readonly ABVariableInt FEEDBACK_FAIL_LIMIT = new ABVariableInt("Feedback.FailLimit", 3);

	/// <summary>
	/// The feedback mail settings (recipient, sender, host, port, user name and password) are each
	/// a separate key. Any one of them can be replaced by key without touching the others.
	/// </summary>
	public static readonly ABVariableString FEEDBACK_RECIPIENT_EMAIL = new ABVariableString("Feedback.RecipientEmail","zoosupport@studio.example");

	public static readonly ABVariableString FEEDBACK_SENDER_EMAIL = new ABVariableString("Feedback.SenderEmail", "zoofeedback@studio.example");

	public static readonly ABVariableString FEEDBACK_SENDER_HOST = new ABVariableString("Feedback.SenderHost", "email-smtp.us-east-1.amazonaws.com");

	public static readonly ABVariableString FEEDBACK_SENDER_PASSWORD = new ABVariableString("Feedback.SenderPassword", "<SMTP_PASSWORD>");

	public static readonly ABVariableInt FEEDBACK_SENDER_PORT = new ABVariableInt("Feedback.SenderPort", 587);

	public static readonly ABVariableString FEEDBACK_SENDER_USER_NAME = new ABVariableString("Feedback.SenderUserName", "<SMTP_USER_NAME>");

	/// <summary>
	/// The festival type and the four date keys have no explicit fallback. Their keys carry the
	/// letters A to D in the order preview, active, concluding, end.
	/// </summary>
	public static readonly ABVariableString FESTIVAL_TYPE = new ABVariableString("Festivals.FestivalType");

	public static readonly ABVariableString FESTIVAL_DATE_PREVIEW = new ABVariableString("Festivals.DateA_Preview");

	public static readonly ABVariableString FESTIVAL_DATE_ACTIVE = new ABVariableString("Festivals.DateB_Active");

	public static readonly ABVariableString FESTIVAL_DATE_CONCLUDING = new ABVariableString("Festivals.DateC_Concluding");

	public static readonly ABVariableString FESTIVAL_DATE_END = new ABVariableString("Festivals.DateD_End");

	/// <summary>
	/// An array of two string variables whose indexes 0 and 1 match the Festival_00 and Festival_01
	/// keys. Both default to four '|'-separated fields: two "Invalid" followed by two 172800.
	/// Indexing past 1 throws IndexOutOfRangeException.
	/// </summary>
	public static readonly ABVariableString[] FESTIVAL_HABITAT_PARAMS = new ABVariableString[]
	{
		new ABVariableString("Festivals.Habitat.Festival_00", "Invalid|Invalid|172800|172800"),
		new ABVariableString("Festivals.Habitat.Festival_01", "Invalid|Invalid|172800|172800"),
	};

	/// <summary>
	/// Gacha settings: a free-spin cooldown of 86400, four '|'-separated starting animal names, and
	/// a player-level gate of 9.
	/// </summary>
	public static readonly ABVariableFloat GACHA_FREE_SPIN_COOLDOWN = new ABVariableFloat("Gacha.CooldownFreeSpin", 86400);

	public static readonly ABVariableString GACHA_INITIAL_ANIMALS = new ABVariableString("Gacha.InitialAnimals", "Appaloosa|BearPolar|MacawBlueYellow|DogAfricanWild");

	public static readonly ABVariableInt GACHA_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("Gacha.PlayerLevelRequirement", 9);
	/// <summary>
	/// Three interstitial waterfall keys, all with no explicit fallback.
	/// </summary>
	public static readonly ABVariableString INTERSTITIAL_WATERFALL_IDLE = new ABVariableString("Interstitials.Waterfall.Idle");

	public static readonly ABVariableString INTERSTITIAL_WATERFALL_GAME_START = new ABVariableString("Interstitials.Waterfall.GameStart");

	public static readonly ABVariableString INTERSTITIAL_WATERFALL_SCREEN_MAP_SHOW = new ABVariableString("Interstitials.Waterfall.ScreenMapShow");

	/// <summary>
	/// Unlike most packed strings here, this one separates its two numbers with a comma, "60,90". A
	/// replacement value should keep the comma form.
	/// </summary>
	public static readonly ABVariableString LUCKY_EVENT_COOLDOWN_RANGE = new ABVariableString("LuckyEvent.CooldownRange", "60,90");

	/// <summary>
	/// Early-activation window 10 and level gate 9. The gate equals
	/// GACHA_PLAYER_LEVEL_REQUIREMENT's default but is a separate key.
	/// </summary>
	public static readonly ABVariableFloat LUCKY_EVENT_EARLY_ACTIVATION = new ABVariableFloat("LuckyEvent.EarlyActivationWindow", 10f);
	public static readonly ABVariableInt LUCKY_EVENT_LEVEL_REQUIREMENT = new ABVariableInt("LuckyEvent.PlayerLevelRequirement", 9);

	/// <summary>
	/// A single lucky event type name, so the default string has no separator.
	/// </summary>
	public static readonly ABVariableString LUCKY_EVENT_INITIAL_LUCKY_EVENT_TYPES = new ABVariableString("LuckyEvent.InitialLuckyEventTypes", "CurrencySoft");

	public static readonly ABVariableFloat LUCKY_EVENT_TOAST_DURATION = new ABVariableFloat("LuckyEvent.ToastDuration", 90f);

	/// <summary>
	/// Seven event weights, each defaulting to 1, so with defaults every lucky event type carries
	/// the same weight.
	/// </summary>
	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_CANDY_PLURAL = new ABVariableInt("LuckyEvent.Weights.CandyPlural", 1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_CANDY_SINGLE = new ABVariableInt("LuckyEvent.Weights.CandySingle", 1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_CURRENCY_PERK = new ABVariableInt("LuckyEvent.Weights.CurrencyPerk", 1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_CURRENCY_PREMIUM = new ABVariableInt("LuckyEvent.Weights.CurrencyPremium", 1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_CURRENCY_SOFT = new ABVariableInt("LuckyEvent.Weights.CurrencySoft",1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_MERGE_COMBO_XP = new ABVariableInt("LuckyEvent.Weights.MergeComboXP",1);

	public static readonly ABVariableInt LUCKY_EVENT_WEIGHT_PROFIT_PER_ANIMAL = new ABVariableInt("LuckyEvent.Weights.ProfitPerAnimal",1);

	/// <summary>
	/// Enabled by default through the explicit true, unlike the bools built from a key alone.
	/// </summary>
	public static readonly ABVariableBool NOTIFICATIONS_LOCAL_ACTIVE = new ABVariableBool("Notifications.Local.Active", true);

	public static readonly ABVariableFloat NOTIFICATIONS_LOCAL_MIN_TIME_BETWEEN = new ABVariableFloat("Notifications.Local.MinTimeBetween", 7200f);

	/// <summary>
	/// Three comma-separated fields: a number, a reward name and another number.
	/// </summary>
	public static readonly ABVariableString PLAYER_LEVEL_REWARDS = new ABVariableString("Player.Level.Rewards", "9,TokenGachaBronze,2");

	/// <summary>
	/// No explicit fallback, so the default comes from ABVariableString's one-argument constructor.
	/// </summary>
	public static readonly ABVariableString PLAYER_LEVEL_XP_REQUIREMENTS = new ABVariableString("Player.Level.XPRequirements");

	/// <summary>
	/// Explicit true default, like NOTIFICATIONS_LOCAL_ACTIVE.
	/// </summary>
	public static readonly ABVariableBool PLAYER_SEND_GAME_SNAPSHOT = new ABVariableBool("Player.SendGameSnapshot", true);
	public static readonly ABVariableInt PERK_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("Perks.PlayerLevelRequirement",10);

	/// <summary>
	/// Perk definitions are held in one string with no explicit fallback.
	/// </summary>
	public static readonly ABVariableString PERK_DEFINITIONS = new ABVariableString("Perks.Definitions");

	/// <summary>
	/// Candy product settings: level gates of 4 and 5, cooldown pairs of 60 and 120, and an upgrade
	/// offer chance of 0.25. The three ProductCandy player-level keys all default to 5 but stay
	/// independent.
	/// </summary>
	public static readonly ABVariableInt PRODUCTS_NOT_ENOUGH_CURRENCY_LEVEL_REQUIREMENT = new ABVariableInt("Products.NotEnoughCurrency.PlayerLevelRequirement", 4);

	public static readonly ABVariableInt PRODUCT_CANDY_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("ProductCandy.PlayerLevelRequirement", 5);

	/// <summary>
	/// The price coefficient is kept as a string with no explicit fallback and is read through
	/// get_string.
	/// </summary>
	public static readonly ABVariableString PRODUCT_CANDY_PRICE_COEFFICIENT = new ABVariableString("ProductCandy.PriceCoefficient");

	public static readonly ABVariableBool PRODUCT_CANDY_VIDEO_FREE_ACTIVE = new ABVariableBool("ProductCandy.Videos.Free.Active");

	public static readonly ABVariableFloat PRODUCT_CANDY_VIDEO_FREE_COOLDOWN_MIN = new ABVariableFloat("ProductCandy.Videos.Free.CooldownMin", 60f);

	public static readonly ABVariableFloat PRODUCT_CANDY_VIDEO_FREE_COOLDOWN_MAX = new ABVariableFloat("ProductCandy.Videos.Free.CooldownMax", 120f);

	/// <summary>
	/// Integer default 4, named as a subtrahend.
	/// </summary>
	public static readonly ABVariableInt PRODUCT_CANDY_VIDEO_FREE_LEVEL_SUBTRAHEND = new ABVariableInt("ProductCandy.Videos.Free.LevelSubtrahend", 4);

	public static readonly ABVariableInt PRODUCT_CANDY_VIDEO_FREE_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("ProductCandy.Videos.Free.PlayerLevelRequirement", 5);

	public static readonly ABVariableBool PRODUCT_CANDY_VIDEO_UPGRADE_ACTIVE_PRODUCT = new ABVariableBool("ProductCandy.Videos.Upgrade.ActiveProduct");

	public static readonly ABVariableBool PRODUCT_CANDY_VIDEO_UPGRADE_ACTIVE_QUICK_BUY = new ABVariableBool("ProductCandy.Videos.Upgrade.ActiveQuickBuy");

	public static readonly ABVariableInt PRODUCT_CANDY_VIDEO_UPGRADE_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("ProductCandy.Videos.Upgrade.PlayerLevelRequirement", 5);

	/// <summary>
	/// The upgrade restriction defaults to 2 and the increase amount to 1.
	/// </summary>
	public static readonly ABVariableInt PRODUCT_CANDY_VIDEO_UPGRADE_LEVEL_RESTRICTION = new ABVariableInt("ProductCandy.Videos.Upgrade.LevelRestriction", 2);

	public static readonly ABVariableInt PRODUCT_CANDY_VIDEO_UPGRADE_LEVEL_INCREASE_AMOUNT = new ABVariableInt("ProductCandy.Videos.Upgrade.LevelIncreaseAmount", 1);

	public static readonly ABVariableFloat PRODUCT_CANDY_VIDEO_UPGRADE_COOLDOWN_MIN = new ABVariableFloat("ProductCandy.Videos.Upgrade.CooldownMin", 60f);

	public static readonly ABVariableFloat PRODUCT_CANDY_VIDEO_UPGRADE_COOLDOWN_MAX = new ABVariableFloat("ProductCandy.Videos.Upgrade.CooldownMax", 120f);

	public static readonly ABVariableFloat PRODUCT_CANDY_VIDEO_UPGRADE_OFFER_CHANCE = new ABVariableFloat("ProductCandy.Videos.Upgrade.OfferChance", 0.25f);

	/// <summary>
	/// Integer level gate with a default of 999.
	/// </summary>
	public static readonly ABVariableInt PRODUCT_COUPON_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("ProductCoupon.PlayerLevelRequirement", 999);

    /// <summary>
    /// 1e+09 is exactly representable as a float, since it equals 1953125 times 2^9 and 1953125
    /// fits in the 24-bit significand.
    /// </summary>
    public static readonly ABVariableFloat PRODUCT_CURRENCY_PERK_SOFT_PRICE_BASE = new ABVariableFloat("ProductCurrencyPerkSoft.PriceBase", 1e+09f);
    
    public static readonly ABVariableFloat PRODUCT_CURRENCY_PERK_SOFT_PRICE_COEFFICIENT = new ABVariableFloat("ProductCurrencyPerkSoft.PriceCoefficient", 10);

	/// <summary>
	/// Purchase base 25, addend 25 and coefficient 1.01, all stored as floats.
	/// </summary>
	public static readonly ABVariableFloat PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_BASE = new ABVariableFloat("ProductCurrencyPerkSoft.PurchaseBase", 25);

	public static readonly ABVariableFloat PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_ADDEND = new ABVariableFloat("ProductCurrencyPerkSoft.PurchaseAddend", 25);

	public static readonly ABVariableFloat PRODUCT_CURRENCY_PERK_SOFT_PURCHASE_COEFFICIENT = new ABVariableFloat("ProductCurrencyPerkSoft.PurchaseCoefficient", 1.01f);

	/// <summary>
	/// The exponent 1.15 and the 300 seconds equal the EGG_ACCELERATE_EXPONENT and
	/// EGG_ACCELERATE_TIME_INTERVAL defaults, though they are separate keys.
	/// </summary>
	public static readonly ABVariableFloat PRODUCT_CURRENCY_SOFT_EXCHANGE_CONVERSION_EXPONENT = new ABVariableFloat("ProductCurrencySoftExchange.ConversionExponent", 1.15f);

	public static readonly ABVariableFloat PRODUCT_CURRENCY_SOFT_EXCHANGE_CONVERSION_SECONDS = new ABVariableFloat("ProductCurrencySoftExchange.ConversionSeconds", 300f);

	/// <summary>
	/// Egg and socket premium prices are ints with fallbacks. The habitat price keys between them
	/// are strings with no fallback.
	/// </summary>
	public static readonly ABVariableInt PRODUCT_EGG_HYBRID_PRICE_PREMIUM = new ABVariableInt("ProductEggHybrid.PricePremium", 300);

	public static readonly ABVariableInt PRODUCT_HABITAT_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("ProductHabitat.PlayerLevelRequirement", 4);

	public static readonly ABVariableString PRODUCT_HABITAT_PRICE_PREMIUM = new ABVariableString("ProductHabitat.PricePremium");

	public static readonly ABVariableString PRODUCT_HABITAT_PRICE_SOFT = new ABVariableString("ProductHabitat.PriceSoft");

	public static readonly ABVariableInt PRODUCT_HABITAT_SOCKET_PRICE_PREMIUM = new ABVariableInt("ProductHabitatSocket.PricePremium", 50);

	/// <summary>
	/// A day name stored as text, defaulting to "Sunday".
	/// </summary>
	public static readonly ABVariableString SHOP_DOUBLE_DAYS = new ABVariableString("Shop.DoubleDays", "Sunday");

	public static readonly ABVariableInt SHOP_PLAYER_LEVEL_REQUIREMENT = new ABVariableInt("Shop.PlayerLevelRequirement", 2);

	/// <summary>
	/// No explicit fallback, so its value before any override comes from ABVariableBool's
	/// constructor.
	/// </summary>
	public static readonly ABVariableBool SYSTEM_IS_UPDATE_AVAILABLE = new ABVariableBool("System.IsUpdateAvailable");

	/// <summary>
	/// A support web address held as plain text and read by key like any other string.
	/// </summary>
	public static readonly ABVariableString TAPJOY_SUPPORT_URL = new ABVariableString("Tapjoy.SupportURL", "http://tapjoy.force.com/articles/Support_Website_FAQ_Article/How-do-I-Submit-a-Tapjoy-Support-Request");

	/// <summary>
	/// The cheat count (3) is an int and the day value (0.9) is a float.
	/// </summary>
	public static readonly ABVariableInt TIME_CHEAT_COUNT = new ABVariableInt("Time.CheatCount", 3);

	public static readonly ABVariableFloat TIME_CHEAT_DAYS = new ABVariableFloat("Time.CheatDays", 0.9f);

	public static readonly ABVariableString TOURNAMENT_DAYS = new ABVariableString("Tournaments.Days");

	/// <summary>
	/// Tutorial durations are separate keys from the regular egg durations. 10800 equals
	/// EGG_INCUBATION_DURATION_01_02's default, while the hybrid tutorial value 43200 differs from
	/// EGG_INCUBATION_DURATION_HYBRID's 28800.
	/// </summary>
	public static readonly ABVariableFloat TUTORIAL_BREEDING_INCUBATION_DURATION = new ABVariableFloat("Tutorials.Breeding.IncubationDuration", 1800);

	public static readonly ABVariableInt TUTORIAL_COOLDOWN = new ABVariableInt("Tutorials.Cooldown", 30);

	public static readonly ABVariableFloat TUTORIAL_EGG_INCUBATION_DURATION = new ABVariableFloat("Tutorials.Eggs.IncubationDuration", 10800);

	public static readonly ABVariableFloat TUTORIAL_EGG_INCUBATION_DURATION_HYBRID = new ABVariableFloat("Tutorials.Eggs.IncubationDurationHybrid", 43200);

	/// <summary>
	/// An egg type name in the same Basic_ form as the entries of EGG_INITIAL_EGG_TYPE.
	/// </summary>
	public static readonly ABVariableString TUTORIAL_EGG_RARITY = new ABVariableString("Tutorials.Eggs.Rarity", "Basic_01_03");

	/// <summary>
	/// Two animal names separated by '|'.
	/// </summary>
	public static readonly ABVariableString TUTORIAL_INTRO_ANIMALS = new ABVariableString("Tutorials.Intro.Animals", "Tiger|WolfGrey");

	public static readonly ABVariableFloat TUTORIAL_PRIORITY_DELAY = new ABVariableFloat("Tutorials.PriorityDelay", 10f);

	/// <summary>
	/// The video event type and date have no fallback; the limit defaults to 5.
	/// </summary>
	public static readonly ABVariableString VIDEO_EVENT_TYPE = new ABVariableString("VideoEvents.Type");

	public static readonly ABVariableString VIDEO_EVENT_DATE_ACTIVE = new ABVariableString("VideoEvents.DateActive");

	public static readonly ABVariableInt VIDEO_EVENT_LIMIT = new ABVariableInt("VideoEvents.VideoLimit", 5);

	/// <summary>
	/// Consent dialog settings: two bools and a version int built without fallbacks, followed by
	/// two long text defaults.
	/// </summary>
	public static readonly ABVariableBool GDPR_PROMPT_ENABLED = new ABVariableBool("CyleBex.GDPR.PermissionDialogEnabled");

	public static readonly ABVariableBool GDPR_DECLINE_BUTTON_ENABLED = new ABVariableBool("CyleBex.GDPR.ButtonDeclineEnabled");

	public static readonly ABVariableInt GDPR_MESSAGE_VERSION = new ABVariableInt("CyleBex.GDPR.MessageVersion");

	public static readonly ABVariableString GDPR_MESSAGE_TEXT = new ABVariableString("CyleBex.GDPR.MessageText", " is a free game that is supported by the ads we and others display. To do this, we work with a variety of online advertising partners who collect data from users of our games and other games to show you ads that are relevant to your interests. Do not install or launch our games unless you consent to this use and sharing of data, as further explained in our Privacy Policy. https://studio.example/privacy");

	public static readonly ABVariableString GDPR_UPDATE_TEXT = new ABVariableString("CyleBex.GDPR.UpdateText", "We have updated our Privacy Policy.  Please take a few minutes to review these updates before continuing.  By Accepting, you acknowlege and consent to our updated Privacy Policy.  https://studio.example/privacy");

	/// <summary>
	/// Metrics settings: sending is on by default, the disabled-events string has no fallback, and
	/// both sampling thresholds default to 100.
	/// </summary>
	public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED = new ABVariableBool("SendLeanplumMetrics",true);

	public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS = new ABVariableString("DisabledMetricEvents");

	public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_LEANPLUM = new ABVariableInt("CyleBex.Metrics.RandomSamplingThreshold.Leanplum", 100);

	public static readonly ABVariableInt RANDOM_SAMPLING_THRESHOLD_GCMETRICS = new ABVariableInt("CyleBex.Metrics.RandomSamplingThreshold.GCMetrics", 100);

	/// <summary>
	/// A static flag shared across the process, set by initialize and never cleared in this class.
	/// </summary>
	private static bool s_initialize_called = false;

	/// <summary>
	/// Reading s_initialize_called counts as an access to a static field, so by then every static
	/// field initializer above has run and all the variable objects exist. Repeat calls return at
	/// the first check.
	/// </summary>
	public static void initialize()
	{
		if (s_initialize_called) {
			return;
		}
		s_initialize_called = true;
	}

	/// <summary>
	/// Passes the same key to ABVariableBase.find and returns the base type. Callers that need a
	/// typed value use the get_* helpers instead.
	/// </summary>
	public static ABVariableBase find(string name)
	{
		return ABVariableBase.find(name);
	}

	/// <summary>
	/// The `as` cast means both a key that finds nothing and a key that finds a variable of another
	/// class give null and fall to the fallback. For example, get_bool on a key whose variable is
	/// an ABVariableInt returns on_fail_value.
	/// </summary>
	public static bool get_bool(string name, bool? on_fail_value = null)
	{
		ABVariableBool avail = ABVariableBase.find(name) as ABVariableBool;
		if (avail == null) {
			// GetValueOrDefault turns an omitted fallback into false; the int and float helpers
			// below do the same and give 0 and 0f.
			return on_fail_value.GetValueOrDefault();
		}
		return avail.Value;
	}

	/// <summary>
	/// Same pattern as get_bool, for ABVariableInt. An unknown key with no fallback returns 0,
	/// which looks the same to the caller as a stored 0.
	/// </summary>
	public static int get_int(string name, int? on_fail_value = null)
	{
		ABVariableInt avail = ABVariableBase.find(name) as ABVariableInt;
		if (avail == null) {
			return on_fail_value.GetValueOrDefault();
		}
		return avail.Value;
	}

	/// <summary>
	/// Float version of the same lookup; a miss with no fallback yields 0f.
	/// </summary>
	public static float get_float(string name, float? on_fail_value = null)
	{
		ABVariableFloat avail = ABVariableBase.find(name) as ABVariableFloat;
		if (avail == null) {
			return on_fail_value.GetValueOrDefault();
		}
		return avail.Value;
	}

	/// <summary>
	/// For reference types the fallback is returned as it is, so omitting it makes a miss return
	/// null rather than an empty string.
	/// </summary>
	public static string get_string(string name, string on_fail_value = null)
	{
		ABVariableString avail = ABVariableBase.find(name) as ABVariableString;
		if (avail == null) {
			return on_fail_value;
		}
		return avail.Value;
	}

	/// <summary>
	/// The array helpers share get_string's rule: a miss returns on_fail_value, which is null when
	/// omitted, so callers that iterate the result must check for null first.
	/// </summary>
	public static string[] get_string_array(string name, string[] on_fail_value = null)
	{
		ABVariableArrayString avail = ABVariableBase.find(name) as ABVariableArrayString;
		if(avail == null)
		{
			return on_fail_value;
		}
		return avail.Value;
	}

	/// <summary>
	/// Same lookup for ABVariableArrayInt; a miss returns the caller's array, or null when none was
	/// given.
	/// </summary>
	public static int[] get_int_array(string name, int[] on_fail_value = null)
	{
		ABVariableArrayInt avail = ABVariableBase.find(name) as ABVariableArrayInt;
		if(avail == null)
		{
			return on_fail_value;
		}
		return avail.Value;
	}

	/// <summary>
	/// Same lookup for ABVariableArrayFloat, returning on_fail_value when the cast yields null.
	/// </summary>
	public static float[] get_float_array(string name, float[] on_fail_value = null)
	{
		ABVariableArrayFloat avail = ABVariableBase.find(name) as ABVariableArrayFloat;
		if(avail == null)
		{
			return on_fail_value;
		}
		return avail.Value;
	}

	/// <summary>
	/// Same lookup for ABVariableArrayBool; like the other array helpers, it has no default array
	/// of its own.
	/// </summary>
	public static bool[] get_bool_array(string name, bool[] on_fail_value = null)
	{
		ABVariableArrayBool avail = ABVariableBase.find(name) as ABVariableArrayBool;
		if(avail == null)
		{
			return on_fail_value;
		}
		return avail.Value;
	}
}
