/*
 * Collects gameplay, UI, purchase and ad events from static C# events across the game and sends
 * them as MetricEventData through Metrics.track_event, each with a string-valued detail
 * dictionary. setup subscribes every listener and builds the per-currency key names. It then seeds
 * the global event data kept by Metrics, marks the manager ready, replays events buffered in
 * s_event_queue before that point, and starts a persisted heartbeat coroutine. Each listener
 * builds a fresh dictionary and fills it through shared append_* helpers: progression, UI,
 * festival, tournament, and an optional JSON game snapshot assembled by the build_* methods. Every
 * listener ends in track_event. Some listeners also refresh single global values, push attributes
 * or states to ABTestManager, or fire milestone events through send_cpe_event, while get_game_info
 * and get_product_data expose the same data as text or a dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System;
using UnityEngine;

#pragma warning disable 168 // variable declared but not used.
#pragma warning disable 219 // variable assigned but not used.
#pragma warning disable 414 // private field assigned but not used.

/// <summary>
/// Every member except on_stop_all_coroutines is static, so all queues, handles and key maps are
/// shared by the whole process rather than held per instance.
/// </summary>
public class MetricsManager : ManagerSingleton<MetricsManager>
{
	//Private Variables are listed here:
	private const float         HEARTBEAT_RATE                          = 600f; // 10 minutes.
	/// <summary>
	/// Seconds between wake-ups of the heartbeat loop. Each unpaused wake-up subtracts this from
	/// the countdown, so a fresh countdown of 600 needs 20 wake-ups (600 / 30) before a heartbeat
	/// is sent.
	/// </summary>
	private const float         HEARTBEAT_POLL_RATE                     = 30f;
	/// <summary>
	/// SaveSystem key for the remaining heartbeat countdown. Because the countdown is stored, a
	/// partly elapsed interval carries over to the next session instead of starting again from the
	/// full rate.
	/// </summary>
	private const string        SAVE_KEY_HEARTBEAT_SECONDS_REMAINING    = "GameMetrics::HeartbeatSecondsRemaining";
	
	/// <summary>
	/// Category and subcategory names passed to MetricEventData next to an event name. Some are
	/// reused elsewhere: SUBTYPE_TAPJOY and SUBTYPE_IRON_SOURCE are matched as substrings of an ad
	/// provider's name, and SUBTYPE_CANDY doubles as the reward id of candy rewards.
	/// </summary>
	private const string    SUBTYPE_ACHIEVEMENTS                    = "Achievements";
	private const string    SUBTYPE_ANIMAL                          = "Animal";
	private const string    SUBTYPE_CANDY                           = "Candy";
	private const string    SUBTYPE_COLLECTION                      = "Collection";
	private const string    SUBTYPE_CONFIRMATION                    = "Confirmation";
	private const string    SUBTYPE_COUPON                          = "Coupon";
	private const string    SUBTYPE_CURRENCY                        = "Currency";
	private const string    SUBTYPE_DAILY_GIFT                      = "DailyGift";
	private const string    SUBTYPE_EGG                             = "Egg";
	private const string    SUBTYPE_FACEBOOK                        = "Facebook";
	private const string    SUBTYPE_FEEDBACK                        = "Feedback";
	private const string    SUBTYPE_FESTIVAL                        = "Festival";
	private const string    SUBTYPE_FORTUNE_WHEEL                   = "FortuneWheel";
	private const string    SUBTYPE_GACHA                           = "Gacha";
	private const string    SUBTYPE_GAME_CENTER                     = "GameCenter";
	private const string    SUBTYPE_GAMEPLAY                        = "Gameplay";
	private const string    SUBTYPE_GOOGLE_PLAY_GAMES               = "GooglePlayGames";
	private const string    SUBTYPE_HUD                             = "HUD";
	private const string    SUBTYPE_INCENTIVIZED                    = "Incentivized";
	private const string    SUBTYPE_IRON_SOURCE                     = "IronSource";
	private const string    SUBTYPE_LEADERBOARDS                    = "Leaderboards";
	private const string    SUBTYPE_LOCAL                           = "Local";
	private const string    SUBTYPE_LUCKY_EVENT                     = "LuckyEvent";
	private const string    SUBTYPE_MENU                            = "Menu";
	private const string    SUBTYPE_NOTIFICATION                    = "Notifications";
	private const string    SUBTYPE_POPUP                           = "Popup";
	private const string    SUBTYPE_PROFIT_BOOST                    = "ProfitBoost";
	private const string    SUBTYPE_PROGRESSION                     = "Progression";
	private const string    SUBTYPE_PROMO                           = "Promo";
	private const string    SUBTYPE_PUSH                            = "Push";
	private const string    SUBTYPE_QUEST                           = "Quest";
	private const string    SUBTYPE_RATE_US                         = "RateUs";
	private const string    SUBTYPE_REWARD                          = "Reward";
	private const string    SUBTYPE_SCREEN                          = "Screen";
	private const string    SUBTYPE_SHOP                            = "Shop";
	private const string    SUBTYPE_TAPJOY                          = "Tapjoy";
	private const string    SUBTYPE_TOAST                           = "Toast";
	private const string    SUBTYPE_TOURNAMENT                      = "Tournament";
	private const string    SUBTYPE_TUTORIAL                        = "Tutorial";
	private const string    SUBTYPE_UI                              = "UI";
	private const string    SUBTYPE_VIDEO                           = "Video";
	private const string    SUBTYPE_WIDGET                          = "Widget";

	/// <summary>
	/// Keys for the detail dictionaries attached to events. Many of them are also used as event
	/// names, such as DATA_KEY_CLAIMED, DATA_KEY_DISPLAYED and DATA_KEY_DISMISSED. A few are also
	/// used as values: DATA_KEY_BABY_BONUS and DATA_KEY_LUCKY_EVENT name entries in the active
	/// bonuses list, and get_game_info prints DATA_KEY_CLAIMED for a claimed tournament reward.
	/// </summary>
	private const string    DATA_KEY_ACCELERATED                    = "Accelerated";
	private const string    DATA_KEY_ACQUIRED                       = "Acquired";
	private const string    DATA_KEY_ACTIVATED                      = "Activated";
	private const string    DATA_KEY_ACTIVE_BONUSES                 = "ActiveBonuses";
	/// <summary>
	/// Carries different counts depending on the event: invited or requested friends, accepted
	/// requests, awarded ad points, or the quantity of a claimed reward.
	/// </summary>
	private const string    DATA_KEY_AMOUNT                         = "Amount";
	private const string    DATA_KEY_ANIMAL                         = "Animal";
	private const string    DATA_KEY_ANIMAL_CATEGORY                = "AnimalCategory";
	private const string    DATA_KEY_ANIMAL_COLLECTION              = "AnimalCollection";
	private const string    DATA_KEY_ANIMAL_COLLECTION_CAPACITY     = "AnimalCollectionCapacity";
	private const string    DATA_KEY_ANIMAL_LEVEL                   = "AnimalLevel";
	private const string    DATA_KEY_ANIMAL_LEVEL_UP                = "AnimalLevelUp";
	private const string    DATA_KEY_ANIMAL_SORT_TYPE               = "AnimalSortType";
	private const string    DATA_KEY_ANIMAL_TYPE                    = "AnimalType";
	private const string    DATA_KEY_BABY_BONUS                     = "BabyBonus";
	private const string    DATA_KEY_BASE_PPS                       = "BasePPS";
	private const string    DATA_KEY_BIRTH_TIME                     = "BirthTime";
	private const string    DATA_KEY_BIRTHDAY                       = "Birthday";
	private const string    DATA_KEY_BOARD                          = "Board";
	private const string    DATA_KEY_BOARD_OBJECT_TYPE              = "BoardObjectType";
	private const string    DATA_KEY_CANDY_LEVEL                    = "CandyLevel";
	private const string    DATA_KEY_CANDY_QUEUE                    = "CandyQueue";
	private const string    DATA_KEY_CANDY_SHOP                     = "CandyShop";
	private const string    DATA_KEY_CANDY_SOURCE                   = "CandySource";
	private const string    DATA_KEY_CANDY_TYPE                     = "CandyType";
	private const string    DATA_KEY_CATEGORY                       = "Category";
	private const string    DATA_KEY_CHURN                          = "Churn";
	private const string    DATA_KEY_CLAIMED                        = "Claimed";
	private const string    DATA_KEY_CLICKED                        = "Clicked";
	private const string    DATA_KEY_COEFFICIENT                    = "Coefficient";
	private const string    DATA_KEY_COMPLETED                      = "Completed";
	private const string    DATA_KEY_COMPLETION_TYPE                = "CompletionType";
	private const string    DATA_KEY_CONTACT_US                     = "ContactUs";
	private const string    DATA_KEY_CONSECUTIVE_DAYS               = "ConsecutiveDays";
	/// <summary>
	/// Used inside candy queue entries as the length of a run of identical queued candies.
	/// </summary>
	private const string    DATA_KEY_COUNT                          = "Count";
	private const string    DATA_KEY_COUPON_TYPE                    = "CouponType";
	private const string    DATA_KEY_CURRENCY                       = "Currency";
	private const string    DATA_KEY_CURRENCY_PREMIUM               = "CurrencyPremium";
	/// <summary>
	/// Also used as the user attribute name sent to ABTestManager when premium currency is added
	/// while the cheater flag is set.
	/// </summary>
	private const string    DATA_KEY_CURRENCY_PREMIUM_CHEATER       = "CurrencyPremiumCheater";
	private const string    DATA_KEY_CURRENCY_PREMIUM_EARNED        = "CurrencyPremiumEarned";
	private const string    DATA_KEY_CURRENCY_PREMIUM_EARNED_THIS_LEVEL = "CurrencyPremiumEarnedThisLevel";
	private const string    DATA_KEY_CURRENCY_PREMIUM_REFUND        = "CurrencyPremiumRefund";
	private const string    DATA_KEY_CURRENCY_PREMIUM_SPENT         = "CurrencyPremiumSpent";
	private const string    DATA_KEY_CURRENCY_PREMIUM_SPENT_THIS_LEVEL = "CurrencyPremiumSpentThisLevel";
	private const string    DATA_KEY_CURRENCY_TYPE                  = "CurrencyType";
	private const string    DATA_KEY_CURRENT_DATE                   = "CurrentDate";
	/// <summary>
	/// Key of the global player level value and also the user attribute name set whenever the
	/// player level changes.
	/// </summary>
	private const string    DATA_KEY_CURRENT_PLAYER_LEVEL           = "CurrentPlayerLevel";
	private const string    DATA_KEY_CURRENT_PPS                    = "CurrentPPS";
	private const string    DATA_KEY_CURRENT_SESSION_LENGTH         = "CurrentSessionLength";
	private const string    DATA_KEY_CURRENT_TIME                   = "CurrentTime";
	private const string    DATA_KEY_CURRENT_XP_PROGRESS            = "CurrentXPProgress";
	private const string    DATA_KEY_DAY_NUMBER                     = "DayNumber";
	private const string    DATA_KEY_DECLINED                       = "Declined";
	private const string    DATA_KEY_DISMISSED                      = "Dismissed";
	private const string    DATA_KEY_DISPLAYED                      = "Displayed";
	private const string    DATA_KEY_DISMISS_SOURCE                 = "DismissSource";
	private const string    DATA_KEY_DONATED                        = "Donated";
	private const string    DATA_KEY_DURATION_TOTAL					= "DurationTotal";
	private const string    DATA_KEY_EARNED                         = "Earned";
	private const string    DATA_KEY_ACCELERATION_TYPE              = "AccelerationType";
	private const string    DATA_KEY_EGG                            = "Egg";
	private const string    DATA_KEY_EGG_SOURCE                     = "EggSource";
	private const string    DATA_KEY_EGG_TYPE                       = "EggType";
	private const string    DATA_KEY_ENROLLED                       = "Enrolled";
	private const string    DATA_KEY_FAVORITE_ANIMAL                = "FavoriteAnimal";
	private const string    DATA_KEY_FEATURE_INFO_TYPE              = "FeatureInfoType";
	private const string    DATA_KEY_FEATURE_STATE                  = "FeatureState";
	private const string    DATA_KEY_FEED                           = "Feed";
	private const string    DATA_KEY_FESTIVAL_TYPE                  = "FestivalType";
	private const string    DATA_KEY_GACHA_SPIN_COUNT               = "GachaSpinCount";
	private const string    DATA_KEY_GAME_SNAPSHOT                  = "GameSnapshot";
	private const string    DATA_KEY_HABITAT_CHANGED                = "HabitatChanged";
	private const string    DATA_KEY_HABITAT_NUMBER                 = "HabitatNumber";
	private const string    DATA_KEY_HABITAT_NUMBER_PREVIOUS        = "HabitatNumberPrevious";
	private const string    DATA_KEY_HABITAT_TYPE                   = "HabitatType";
	private const string    DATA_KEY_HABITAT_TYPE_PREVIOUS          = "HabitatTypePrevious";
	private const string    DATA_KEY_HABITATS                       = "Habitats";
	private const string    DATA_KEY_HATCHED                        = "Hatched";
	/// <summary>
	/// Event name of the periodic progression event sent by heartbeat_coroutine.
	/// </summary>
	private const string    DATA_KEY_HEARTBEAT                      = "Heartbeat";
	/// <summary>
	/// Holds a perk definition's Hex value; the snapshot's perk list is made of the same Hex values
	/// for every active perk.
	/// </summary>
	private const string    DATA_KEY_HEX                            = "Hex";
	private const string    DATA_KEY_HIGHEST_LEVEL_REACHED_ANIMAL   = "HighestAnimalLevelReached";
	private const string    DATA_KEY_HIGHEST_LEVEL_REACHED_CANDY    = "HighestCandyLevelReached";
	private const string    DATA_KEY_HIGHEST_IAP_USD                = "HighestIAPUSD";
	private const string    DATA_KEY_IDENTIFIER                     = "Identifier";
	private const string    DATA_KEY_INCUBATION                     = "Incubation";
	private const string    DATA_KEY_INSTALL_TIME                   = "InstallTime";
	private const string    DATA_KEY_INVITES_SENT                   = "InvitesSent";
	private const string    DATA_KEY_IS_AD_TRACKING_ENABLED         = "IsAdTrackingEnabled";
	private const string    DATA_KEY_IS_ACTIVE                      = "IsActive";
	private const string    DATA_KEY_IS_EXPIRED                     = "IsExpired";
	private const string    DATA_KEY_IS_FANCY                       = "IsFancy";
	private const string    DATA_KEY_IS_FAVORITE                    = "IsFavorite";
	private const string    DATA_KEY_IS_INCUBATING                  = "IsIncubating";
	private const string    DATA_KEY_IS_READY                       = "IsReady";
	private const string    DATA_KEY_IS_TOKEN                       = "IsToken";
	private const string    DATA_KEY_IS_TOURNAMENT_ENROLLED         = "IsTournamentEnrolled";
	private const string    DATA_KEY_IS_TOURNAMENT_GUEST            = "IsTournamentGuest";
	private const string    DATA_KEY_IS_UNLOCKED                    = "IsUnlocked";
	/// <summary>
	/// Reused with different meanings: a lucky event's IsDoubled flag, whether a lucky event
	/// incentive is available, or, for PopupProfitBoost, the name of the profit boost source.
	/// </summary>
	private const string    DATA_KEY_IS_VIDEO                       = "IsVideo";
	private const string    DATA_KEY_LANGUAGE                       = "Language";
	private const string    DATA_KEY_LEAGUE                         = "League";
	private const string    DATA_KEY_LEVEL_UP                       = "LevelUp";
	private const string    DATA_KEY_LINEAGE_TYPE                   = "LineageType";
	private const string    DATA_KEY_LOCAL                          = "Local";
	private const string    DATA_KEY_LOGIN_COMPLETE                 = "LoginComplete";
	private const string    DATA_KEY_LOGOUT_COMPLETE                = "LogoutComplete";
	private const string    DATA_KEY_LUCKY_EVENT                    = "LuckyEvent";
	private const string    DATA_KEY_LUCKY_EVENT_TYPE               = "LuckyEventType";
	private const string    DATA_KEY_MAX_PROFIT_SOFT                = "MaxProfitSoft";
	private const string    DATA_KEY_MERGE_COMBO_BONUS              = "MergeComboBonus";
	private const string    DATA_KEY_MERGE_COMBO_COMPLETED          = "MergeComboCompleted";
	private const string    DATA_KEY_MERGE_COMBO_HIGHEST_LEVEL      = "MergeComboHighestLevel";
	private const string    DATA_KEY_MERGE_COMBO_LENGTH             = "MergeComboLength";	
	private const string    DATA_KEY_NAME                           = "Name";
	private const string    DATA_KEY_NAME_CHANGED                   = "NameChanged";
	private const string    DATA_KEY_NEXT_LEVEL_XP_REQUIREMENT      = "NextLevelXPRequirement";
	private const string    DATA_KEY_NUM_ANIMALS_ACQUIRED           = "NumAnimalsAcquired";
	private const string    DATA_KEY_NUM_HABITATS_UNLOCKED          = "NumHabitatsUnlocked";
	private const string    DATA_KEY_NUM_IRON_SOURCE_POINTS         = "NumIronSourcePoints";
	private const string    DATA_KEY_NUM_IRON_SOURCE_POINTS_THIS_LEVEL = "NumIronSourcePointsThisLevel";
	private const string    DATA_KEY_NUM_NAME_CHANGES               = "NumNameChanges";
	private const string    DATA_KEY_NUM_PERKS_ACTIVE               = "NumPerksActive";
	private const string    DATA_KEY_NUM_PURCHASES                  = "NumPurchases";
	private const string    DATA_KEY_NUM_PURCHASES_IAP              = "NumPurchasesIAP";
	private const string    DATA_KEY_NUM_QUEST_REWARDS              = "NumQuestRewards";
	private const string    DATA_KEY_NUM_QUESTS                     = "NumQuests";
	private const string    DATA_KEY_NUM_SOCKETS_UNLOCKED           = "NumSocketsUnlocked";
	private const string    DATA_KEY_NUM_TAPJOY_POINTS              = "NumTapjoyPoints";
	private const string    DATA_KEY_NUM_TAPJOY_POINTS_THIS_LEVEL   = "NumTapjoyPointsThisLevel";
	private const string    DATA_KEY_NUM_TOURNAMENT_REWARDS         = "NumTournamentRewards";
	private const string    DATA_KEY_NUM_VIDEOS_COMPLETED           = "NumVideosCompleted";
	private const string    DATA_KEY_NUM_VIDEOS_THIS_LEVEL          = "NumVideosThisLevel";
	private const string    DATA_KEY_NUMBER_FORMAT_CURRENT          = "NumberFormatCurrent";
	/// <summary>
	/// Names what a popup or screen offered. Depending on the popup, this is an IAP product type, a
	/// variant name, or the multiplier text for PopupProfitBoost.
	/// </summary>
	private const string    DATA_KEY_OFFER_DISPLAYED                = "OfferDisplayed";
	private const string    DATA_KEY_OBJECTIVE                      = "Objective";
	private const string    DATA_KEY_OPEN_TYPE                      = "OpenType";
	private const string    DATA_KEY_OPENED                         = "Opened";
	private const string    DATA_KEY_PERCENTILE                     = "Percentile";
	private const string    DATA_KEY_PERK_TYPE                      = "PerkType";
	private const string    DATA_KEY_PERKS                          = "Perks";
	private const string    DATA_KEY_PLACEMENT                      = "Placement";
	private const string    DATA_KEY_PLAYER_LEVEL                   = "PlayerLevel";
	private const string    DATA_KEY_POPUP_NAME                     = "PopupName";
	private const string    DATA_KEY_PRICE                          = "Price";
	private const string    DATA_KEY_PRICE_STATUS                   = "PriceStatus";
	private const string    DATA_KEY_PRIORITY                       = "Priority";
	private const string    DATA_KEY_PRODUCT_TYPE                   = "ProductType";
	/// <summary>
	/// Format strings whose {0} is replaced by a lineage's cached name. This gives one duration key
	/// and one multiplier key per lineage in append_progression_data and in get_game_info.
	/// </summary>
	private const string    DATA_KEY_PROFIT_BOOST_DURATION          = "ProfitBoostDuration{0}";
	private const string    DATA_KEY_PROFIT_BOOST_MULTIPLIER        = "ProfitBoostMultiplier{0}";
	private const string    DATA_KEY_PURCHASE_TYPE                  = "PurchaseType";
	private const string    DATA_KEY_QUEST_COMPLETED                = "QuestCompleted";
	/// <summary>
	/// Records QuestManager.TierTypeRare at the moment of the event. Many listeners and
	/// append_ui_data add it, so most events show the rare quest tier current when they were
	/// raised.
	/// </summary>
	private const string    DATA_KEY_QUEST_TIER_RARE                = "QuestTierRare";
	private const string    DATA_KEY_QUICK_BUY_SELECTED_LEVEL       = "QuickBuySelectedLevel";
	private const string    DATA_KEY_RARITY                         = "Rarity";
	private const string    DATA_KEY_RARITY_MAX                     = "RarityMax";
	private const string    DATA_KEY_RARITY_MIN                     = "RarityMin";
	private const string    DATA_KEY_RATE_US_DECLINE                = "RateUsDecline";
	private const string    DATA_KEY_RATE_US_FEEDBACK               = "RateUsFeedback";
	private const string    DATA_KEY_RATE_US_RATE                   = "RateUsRate";
	private const string    DATA_KEY_RECEIVED                       = "Received";
	private const string    DATA_KEY_REQUEST_ACCEPTED               = "RequestAccepted";
	private const string    DATA_KEY_REQUEST_SENT                   = "RequestSent";
	private const string    DATA_KEY_REQUIREMENT                    = "Requirement";
	private const string    DATA_KEY_REMAINING                      = "Remaining";
	private const string    DATA_KEY_REWARD_CLAIMED                 = "RewardClaimed";
	private const string    DATA_KEY_REWARD_ID                      = "RewardID";
	private const string    DATA_KEY_REWARD_TIER_TYPE               = "RewardTierType";
	private const string    DATA_KEY_IS_SALE                        = "IsSale";
	private const string    DATA_KEY_SCREEN_NAME                    = "ScreenName";
	private const string    DATA_KEY_SEARCH                         = "Search";
	private const string    DATA_KEY_SEARCH_TEXT                    = "SearchText";
	private const string    DATA_KEY_SECONDS_ALIVE                  = "SecondsAlive";
	private const string    DATA_KEY_SECONDS_CHAIN                  = "SecondsChain";
	private const string    DATA_KEY_SECONDS_IN_APP                 = "SecondsInApp";
	private const string    DATA_KEY_SECONDS_REMAINING              = "SecondsRemaining";
	private const string    DATA_KEY_SECONDS_SHOWN                  = "SecondsShown";
	private const string    DATA_KEY_SECONDS_SINCE_INSTALL          = "SecondsSinceInstall";
	private const string    DATA_KEY_SECONDS_SINCE_LAST             = "SecondsSinceLast";
	private const string    DATA_KEY_SECONDS_SINCE_UPGRADE          = "SecondsSinceUpgrade";
	private const string    DATA_KEY_SECONDS_THIS_LEVEL             = "SecondsThisLevel";
	private const string    DATA_KEY_SECTION                        = "Section";
	private const string    DATA_KEY_SENT                           = "Sent";
	private const string    DATA_KEY_SESSION_NUMBER                 = "SessionNumber";
	private const string    DATA_KEY_SET_QUICK_BUY                  = "SetQuickBuy";
	private const string    DATA_KEY_SIGNED_IN                      = "SignedIn";
	private const string    DATA_KEY_SIGNED_OUT                     = "SignedOut";
	private const string    DATA_KEY_SHOW_SOURCE                    = "ShowSource";
	private const string    DATA_KEY_SKIPPED                        = "Skipped";
	private const string    DATA_KEY_SOCKET_ID                      = "SocketID";
	private const string    DATA_KEY_SOLD                           = "Sold";
	private const string    DATA_KEY_SORT                           = "Sort";
	/// <summary>
	/// Shared by several meanings: a caller's class name, an animal or currency source, or a toast
	/// class. append_animal_data overwrites it, so whichever helper writes last decides the value.
	/// </summary>
	private const string    DATA_KEY_SOURCE                         = "Source";
	private const string    DATA_KEY_SPAWNED                        = "Spawned";
	private const string    DATA_KEY_SPENT                          = "Spent";
	private const string    DATA_KEY_SPIN                           = "Spin";
	private const string    DATA_KEY_SPIN_AGAIN                     = "SpinAgain";
	private const string    DATA_KEY_START                          = "Start";
	private const string    DATA_KEY_STATUS                         = "Status";
	private const string    DATA_KEY_STEP                           = "Step";
	private const string    DATA_KEY_TIER_TYPE                      = "TierType";
	private const string    DATA_KEY_TIME                           = "Time";
	private const string    DATA_KEY_TIME_CHEATER                   = "TimeCheater";
	private const string    DATA_KEY_TIME_CHEAT_COUNTER             = "TimeCheatCounter";
	private const string    DATA_KEY_TOGGLED                        = "Toggled";
	private const string    DATA_KEY_TOTAL_IAP_USD                  = "TotalIAPUSD";
	private const string    DATA_KEY_TUTORIAL_ANIMAL_CHOSEN         = "TutorialAnimalChosen";
	private const string    DATA_KEY_TUTORIAL_CHAIN                 = "TutorialChain";
	private const string    DATA_KEY_TUTORIAL_NAME                  = "TutorialName";
	private const string    DATA_KEY_QUEST_TYPE						= "QuestType";
	private const string    DATA_KEY_UNIQUE_ID                      = "UniqueID";
	private const string    DATA_KEY_USER_NAME                      = "UserName";
	private const string    DATA_KEY_USER_ID                        = "UserID";
	private const string    DATA_KEY_VALUE                          = "Value";
	private const string    DATA_KEY_VALUE_NEW                      = "ValueNew";
	private const string    DATA_KEY_VALUE_PREVIOUS                 = "ValuePrevious";
	private const string    DATA_KEY_VIDEO                          = "Video";
	private const string    DATA_KEY_VIDEO_COMPLETED                = "VideoCompleted";
	private const string    DATA_KEY_VIP_LEVEL                      = "VIPLevel";
	private const string    DATA_KEY_WIDGET_NAME                    = "WidgetName";

	/// <summary>
	/// Milestone event ids for send_cpe_event. {0} takes a zero-padded two-digit number, so 5
	/// animals gives AnimalsAcquired_05. The habitat id is inserted unpadded instead.
	/// </summary>
	private const string    CPE_EVENT_ANIMALS_ACQUIRED      = "AnimalsAcquired_{0}";
	private const string    CPE_EVENT_HABITAT_UNLOCKED      = "HabitatUnlocked_{0}";
	private const string    CPE_EVENT_PLAYER_LEVEL          = "PlayerLevel_{0}";

	/// <summary>
	/// One WaitForSeconds instance shared by every heartbeat iteration, so the loop does not
	/// allocate a new yield object for each wait.
	/// </summary>
	private static readonly YieldInstruction                                    WAIT_FOR_HEARTBEAT                  = new WaitForSeconds(HEARTBEAT_POLL_RATE);
	/// <summary>
	/// Per-currency key names built in setup, each made from a fixed prefix and the currency's
	/// cached name. Currencies without a statistics key are padded with the string NULL, which
	/// every append helper tests for and skips.
	/// </summary>
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_ACQUIRED           = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>));
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_ACQUIRED_LEVEL     = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>));
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_CURRENT            = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>));
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_SPENT              = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>));
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_SPENT_LEVEL        = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>));
	/// <summary>
	/// Only CurrencyType.Soft is given a real profit-per-second key here. setup pads every other
	/// currency with NULL, so any other soft currency writes no PPS value.
	/// </summary>
	private static readonly Dictionary<CurrencyType, string>                    DATA_KEY_CURRENCY_SOFT_PPS           = new Dictionary<CurrencyType, string>(default(EnumEqualityComparer<CurrencyType>)) { { CurrencyType.Soft, "PPS_SOFT" } };
	/// <summary>
	/// Maps booleans to the fixed strings True and False, so flags are sent with one consistent
	/// spelling in every event.
	/// </summary>
	private static readonly Dictionary<bool, string>                            BOOL_NAME                           = new Dictionary<bool, string> { { true, "True" }, { false, "False" } };

	/// <summary>
	/// Handle of the running heartbeat loop, passed by reference to start_coroutine.
	/// </summary>
	private static Coroutine                s_coroutine_heartbeat               = null;
	/// <summary>
	/// Holds events tracked before setup finishes, in arrival order, until send_queued_events
	/// replays them.
	/// </summary>
	private static Queue<MetricEventData>   s_event_queue                       = new Queue<MetricEventData>();
	/// <summary>
	/// Becomes true only at the end of setup. While it is false, track_event queues every event
	/// instead of sending it.
	/// </summary>
	private static bool                     s_metrics_initialized               = false;
	/// <summary>
	/// Runs parallel to s_pending_habitat_types: entry i in each list belongs to the same change,
	/// so both lists must always be added to and cleared together. An animal appears in it at most
	/// once.
	/// </summary>
	private static List<Animal>             s_pending_animals                   = new List<Animal>(2);
	private static List<HabitatType>        s_pending_habitat_types             = new List<HabitatType>(2);
	/// <summary>
	/// Handle of the delayed flush of pending habitat changes; null means no flush is currently
	/// scheduled.
	/// </summary>
	private static Coroutine                s_wait_to_track_animal_habitat_change   = null;

	//Properties are listed here:
	private static float HeartbeatSecondsRemaining
	{
		// Reads the persisted countdown and falls back to the full HEARTBEAT_RATE when no value
		// has been saved yet.
		get { return SaveSystem.get_float(SAVE_KEY_HEARTBEAT_SECONDS_REMAINING, HEARTBEAT_RATE); }
		// Writes straight to SaveSystem, so every poll that changes the countdown also persists
		// it, not only the poll that fires a heartbeat.
		set { SaveSystem.set_float(SAVE_KEY_HEARTBEAT_SECONDS_REMAINING, value); }
	}
	
	//Public and protected functions are listed here:
	public static void setup()
	{
		// Subscribes before anything else. add_listeners detaches existing handlers first, so
		// calling setup again does not double every handler.
		add_listeners();

		//Initialize the currency-related keys
		foreach (KeyValuePair<CurrencyType, string> kvp in Statistics.SAVE_KEY_CURRENCY_ACQUIRED)
		{
			// Skips currencies whose statistics save key is missing or is the NULL sentinel. Only
			// currencies that Statistics tracks get real metric keys; the rest are padded below.
			if (string.IsNullOrEmpty(kvp.Value) || kvp.Value == "NULL")
			{
				continue;
			}

			// For a currency whose cached name is Premium, the loop body yields
			// Currency_Acquired_Premium, Currency_AcquiredLevel_Premium, Currency_Current_Premium,
			// Currency_Spent_Premium and Currency_SpentLevel_Premium.
			CurrencyType currency_type = kvp.Key;
			string       currency_type_str = EnumCache.CURRENCY_TYPE[currency_type];
			DATA_KEY_CURRENCY_ACQUIRED[currency_type]       = string.Format("Currency_Acquired_{0}", currency_type_str);
			DATA_KEY_CURRENCY_ACQUIRED_LEVEL[currency_type] = string.Format("Currency_AcquiredLevel_{0}", currency_type_str);
			DATA_KEY_CURRENCY_CURRENT[currency_type]        = string.Format("Currency_Current_{0}", currency_type_str);
			DATA_KEY_CURRENCY_SPENT[currency_type]          = string.Format("Currency_Spent_{0}", currency_type_str);
			DATA_KEY_CURRENCY_SPENT_LEVEL[currency_type]    = string.Format("Currency_SpentLevel_{0}", currency_type_str);
		}

		// Pads each map with the NULL string for the currencies it lacks.
		// refresh_global_event_data indexes these maps directly, while the append helpers compare
		// against NULL and skip those entries.
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_ACQUIRED, "NULL", false);
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_ACQUIRED_LEVEL, "NULL", false);
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_CURRENT, "NULL", false);
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_SPENT, "NULL", false);
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_SPENT_LEVEL, "NULL", false);
		EnumHelper.pad_missing_enums(DATA_KEY_CURRENCY_SOFT_PPS, "NULL", false);
		// Pads the shared UI source name cache in the same way; popup, screen, toast, tutorial and
		// widget listeners index it directly with a source value.
		EnumHelper.pad_missing_enums(EnumCache.UI_SOURCE, "NULL", false);

		// Seeds every global value once, before the manager is marked ready and the queued events
		// are replayed.
		setup_global_data();
		// Must be set before send_queued_events runs. The flush returns at once while this is
		// false, and track_event would put each replayed event straight back into the queue.
		s_metrics_initialized = true;
		send_queued_events();
		// Starts the endless heartbeat loop and keeps its handle in s_coroutine_heartbeat.
		start_coroutine(heartbeat_coroutine(), ref s_coroutine_heartbeat);
	}

	/// <summary>
	/// Builds a newline-separated, human-readable summary of the player's state, with labels that
	/// mirror the metric keys. It reads live values from the managers at call time and changes
	/// nothing.
	/// </summary>
	public static string get_game_info()
	{
		StringBuilder sb = new StringBuilder(1024);
		{
			sb.AppendLine("UserName: " + PlayerManager.UserName);
			sb.AppendLine("UserID: " + PlayerManager.UserID);
			sb.AppendLine("CurrentPlayerLevel: " + PlayerManager.Level);
			sb.AppendLine("SecondsInApp: " + StringHelper.to_metric(Main.SecondsInGame));
			sb.AppendLine("SessionNumber: " + Main.Session);
			sb.AppendLine("IsAdTrackingEnabled: " + BOOL_NAME[DeviceUtilities.IsAdTrackingEnabled]);
			// Starts at index 1, skipping the first entry of the enum list. The same pattern is
			// used by the currency and lineage loops below.
			for (int i = 1; i < EnumList.ASSET_BUNDLE_TYPE.Length; ++i)
			{
				AssetBundleType type = EnumList.ASSET_BUNDLE_TYPE[i];
				sb.AppendLine(string.Format("AssetBundle [{0}] : {1}", EnumCache.ASSET_BUNDLE_TYPE[type], AssetBundleManager.is_available_on_disk(type)));
			}
			// append_currency_data prints nothing for a currency that was never acquired, or for a
			// festival currency other than the active one.
			for (int i = 1; i < EnumList.CURRENCY_TYPE.Length; ++i)
			{
				CurrencyType currency_type = EnumList.CURRENCY_TYPE[i];
				append_currency_data(sb, currency_type);
			}
			// Prints the profit boost duration and base multiplier for each lineage; the false
			// argument asks get_multiplier for a different variant than the true used by the
			// profit boost popup.
			for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
				sb.AppendLine(string.Format(DATA_KEY_PROFIT_BOOST_DURATION, EnumCache.LINEAGE_TYPE[lineage_type]) + ": " + StringHelper.to_metric(ProfitBoostManager.get_duration(lineage_type)));
				sb.AppendLine(string.Format(DATA_KEY_PROFIT_BOOST_MULTIPLIER, EnumCache.LINEAGE_TYPE[lineage_type]) + ": " + StringHelper.to_metric(ProfitBoostManager.get_multiplier(lineage_type, false)));
			}
			// Reports tournament results per lineage. Lineages with no positive maximum profit per
			// second, or with no current league, are left out entirely.
			for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
				double      tournament_pps = TournamentManager.get_profit_per_second_max(lineage_type);
				if (tournament_pps <= 0.0)
				{
					continue;
				}
				TournamentLeauge tournament_league = TournamentManager.get_current_league(lineage_type);
				if (tournament_league == null)
				{
					continue;
				}
				DateTime         tournament_date   = TournamentManager.get_date_cached(lineage_type);
				// CurrentPercentile is a single value read for every lineage; Invalid is reported
				// as Did Not Participate for the lineage being printed.
				if (TournamentManager.CurrentPercentile == Percentile.Invalid)
				{
					sb.AppendLine(string.Format("Tournament [{0} {1}] : Did Not Participate", EnumCache.LINEAGE_TYPE[lineage_type], tournament_date.ToShortDateString()));
				}
				else
				{
					// Profit per second is printed with two decimals next to the lineage name and
					// the cached tournament date.
					sb.AppendLine(string.Format("Tournament [{0} {1}] : {2}/sec", EnumCache.LINEAGE_TYPE[lineage_type], tournament_date.ToShortDateString(), StringHelper.to_string(tournament_pps, 2, true)));
					sb.AppendLine(string.Format("Tournament League: {0} {1}", tournament_league != null ? tournament_league.EditorDisplayName : "NULL", EnumCache.PERCENTILE[TournamentManager.CurrentPercentile]));
					// A missing reward skips only the reward line; the result and league lines for
					// this lineage have already been written.
					TournamentReward reward = TournamentManager.get_reward(lineage_type, tournament_league, TournamentManager.CurrentPercentile);
					if (reward == null)
					{
						continue;
					}
					string reward_str = string.Empty;
					// Joins the reward display names with a space after each one; rewards named A
					// and B give the text A B followed by a trailing space.
					for (int j = 0, j_length = reward.Rewards.Length; j < j_length; ++j)
					{
						reward_str += reward.Rewards[j].EditorDisplayName + " ";
					}
					// Prints the reused word Claimed when the tournament reward was claimed,
					// otherwise Unclaimed.
					sb.AppendLine(string.Format("Tournament Reward [{0}] {1}", TournamentManager.IsRewardClaimed ? DATA_KEY_CLAIMED : "Unclaimed", reward_str));
				}
			}

			sb.AppendLine("SecondsThisLevel:" + Statistics.SecondsThisPlayerLevel);
			sb.AppendLine("SecondsSinceUpgrade:" + Statistics.SecondsSinceAnimalLevelUp);
			sb.AppendLine("NumPurchasesIAP: " + ProductManager.num_purchases<ProductCurrencyPremium>());
			sb.AppendLine("NumTapjoyPoints: " + Statistics.NumTapjoyPoints);
			sb.AppendLine("NumTapjoyPointsThisLevel: " + Statistics.NumTapjoyPointsThisPlayerLevel);
			sb.AppendLine("NumVideosCompleted: " + Statistics.NumVideosCompleted);
			sb.AppendLine("NumVideosThisLevel: " + Statistics.NumVideosCompletedThisPlayerLevel);
			sb.AppendLine("NumAnimalsAcquired: " + Statistics.get_num_animals_acquired());
			sb.AppendLine("NumQuests: " + Statistics.NumQuestsComplete);
			sb.AppendLine("NumQuestRewards: " + Statistics.NumRewardQuest);
			sb.AppendLine("HighestIAPUSD: " + ProductManager.HighestIAPUSD);
			sb.AppendLine("TotalIAPUSD: " + ProductManager.TotalIAPUSD);
			sb.AppendLine("CurrencyPremiumRefund: " + Statistics.NumCurrencyPremiumRefund);
			sb.AppendLine("Language: " + UIManager.Language);
			sb.AppendLine("NumberFormatCurrent: " + EnumCache.NUMBER_FORMAT[UIManager.NumberFormat]);
			sb.AppendLine("Date: " + TimeHelper.to_short_long_string(Main.Date));
			sb.AppendLine("Date [Device]: " + TimeHelper.to_short_long_string(Main.DateDevice));
			sb.AppendLine("Date [Local]: " + TimeHelper.to_short_long_string(Main.Date.ToLocalTime()));
			sb.AppendLine("Login: " + TimeHelper.to_short_long_string(Main.DateLogin));
			sb.AppendLine("Login [Device]: " + TimeHelper.to_short_long_string(Main.DateLoginDevice));
			sb.AppendLine("UTC Now: " + TimeHelper.to_short_long_string(System.DateTime.UtcNow));
			sb.AppendLine("Installed on: " + TimeHelper.to_short_long_string(Main.InstallDate));
			sb.AppendLine("Seconds OOS: " + StringHelper.to_metric(Main.SecondsOutOfSync));
			sb.AppendLine("CurrentTime: " + StringHelper.to_metric(Main.CurrentTime));
			sb.AppendLine("SecondsSinceInstall: " + StringHelper.to_metric(Main.SecondsSinceInstall));
			sb.AppendLine("InstallTime: " + StringHelper.to_metric(Main.InstallTime));
			sb.AppendLine("CurrencyPremiumCheater: " + BOOL_NAME[CurrencyManager.IsCurrencyPremiumCheater]);
			sb.AppendLine("TimeCheater: " + BOOL_NAME[Main.IsTimeCheater]);
			sb.AppendLine("TimeCheatCounter: " + Main.TimeCheatCounter);
		}
		// Trim removes the newline left by the final AppendLine and any surrounding whitespace.
		return sb.ToString().Trim();
	}

	/// <summary>
	/// Returns null when source is null. Otherwise it returns a new dictionary of progression and
	/// UI data, with the requesting class name under Source.
	/// </summary>
	public static Dictionary<string, string> get_product_data(ValidationBehavior source)
	{
		if (source == null)
		{
			return null;
		}

		Dictionary<string, string> data = new Dictionary<string, string>(30);

		append_progression_data(data);
		append_ui_data(data);
		// Source is written last; neither helper above sets this key, so nothing is overwritten.
		data[DATA_KEY_SOURCE] = source.ClassName;

		return data;
	}

	/// <summary>
	/// Clears the stored flush handle when the base stops all coroutines, so the handle no longer
	/// refers to a routine that has been stopped.
	/// </summary>
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		s_wait_to_track_animal_habitat_change = null;
	}

	/// <summary>
	/// Single entry point for every event this class sends. Before setup completes it only buffers
	/// the event. Afterwards it refreshes two global values, stamps the session length and hands
	/// the event to Metrics.
	/// </summary>
	public static void track_event(MetricEventData data)
	{
		// Events raised early, such as during startup before setup runs, are kept in FIFO order
		// and replayed by send_queued_events.
		if (!s_metrics_initialized)
		{
			s_event_queue.Enqueue(data);
			return;
		}

		// These two global values are refreshed on every event because no listener in this class
		// updates them when they change.
		refresh_global_event_data_baby_bonus();
		refresh_global_event_data_max_profit_soft();

		// Writes the session length into the event's own data, replacing any value already stored
		// under that key.
		data.AdditionalData[DATA_KEY_CURRENT_SESSION_LENGTH] = StringHelper.to_metric(Main.SecondsCurrentSession);

		Metrics.track_event(data);
	}
	
	//Private and internal functions are listed here:
	private static void add_listeners()
	{
		// Detaches first, so calling add_listeners twice leaves each handler subscribed once
		// instead of twice.
		remove_listeners();

		Achievement.on_achievement_claimed_event        += on_achievement_claimed_listener;
		Achievement.on_achievement_tier_complete_event  += on_achievement_tier_complete_listener;
		AdSystem.OnIncentivizedDismissedEvent           += on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent                   += on_incentivized_award_points_listener;
		Animal.on_animal_acquired_event                 += on_animal_acquired_listener;
		Animal.on_animal_favorite_event                 += on_animal_favorite_listener;
		Animal.on_animal_habitat_changed_event          += on_animal_habitat_changed_listener;
		Animal.on_animal_level_changed_event            += on_animal_level_changed_listener;
		Animal.on_animal_name_changed_event             += on_animal_name_changed_listener;
		AnimalManager.on_animal_donation_event          += on_animal_donation_listener;
		CandyManager.on_candy_sold_event                += on_candy_sold_listener;
		CandyManager.on_quick_buy_selected_level_changed_event  += on_quick_buy_selected_level_changed_listener;
		Currency.on_currency_added_event                += on_currency_added_listener;
		// Perk and premium balance changes share one handler, which refreshes the matching global
		// currency values.
		Currency.on_currency_perk_changed_event         += on_currency_changed_listener;
		Currency.on_currency_premium_changed_event      += on_currency_changed_listener;
		DailyGiftManager.on_daily_gift_collected_event  += on_daily_gift_collected_listener;
		Egg.on_egg_accelerated_event                    += on_egg_accelerated_listener;
		Egg.on_egg_habitat_changed_event                += on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event                        += on_egg_hatched_listener;
		Egg.on_egg_incubation_event                     += on_egg_incubation_listener;
		EggManager.on_egg_donation_event                += on_egg_donation_listener;
		GCFacebookManager.on_app_invite_completed_event += on_app_invite_completed_listener;
		GCFacebookManager.on_app_request_completed_event+= on_app_request_completed_listener;
		GCFacebookManager.on_login_complete_event       += on_facebook_login_complete_listener;
		GCFacebookManager.on_logout_complete_event      += on_facebook_logout_complete_listener;
		GCGooglePlayGamesManager.on_login_complete_event+= on_game_social_login_complete_listener;
		GCGooglePlayGamesManager.on_logout_complete_event += on_game_social_logout_complete_listener;
		InternalInterstitial.on_show_event              += on_internal_interstitial_show_listener;
		HabitatManager.on_habitat_unlocked_event        += on_habitat_unlocked_listener;
		LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		Main.on_main_notifications_changed_event        += on_main_notifications_changed_listener;
		BoardManager.on_candy_box_opened_event          += on_candy_box_opened_listener;
		BoardManager.on_candy_merged_event              += on_candy_merged_listener;
		BoardManager.on_egg_box_opened_event            += on_egg_box_opened_listener;
		BoardManager.on_merge_combo_ended_event         += on_merge_combo_ended_listener;
		NotificationManager.on_game_notifications_processed_event += on_game_notifications_processed_listener;
		NotificationManager.on_push_notification_processed_event += on_push_notification_processed_listener;
		PerkManager.on_perk_activated_event             += on_perk_activated_listener;
		PerkManager.on_perks_reset_event                += on_perks_reset_listener;
		PlayerManager.on_player_level_changed_event     += on_player_level_changed_listener;
		PopupBase.on_popup_show_event                   += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event                += on_popup_dismiss_listener;
		PopupGameSocial.on_popup_game_social_achievements_event += on_popup_game_social_achievements_listener;
		PopupGameSocial.on_popup_game_social_leaderboards_event += on_popup_game_social_leaderboards_listener;
		PopupRateUs.on_popup_rate_us_decline_event      += on_pupup_rate_us_decline_listener;
		PopupRateUs.on_popup_rate_us_feedback_event     += on_popup_rate_us_feedback_listener;
		PopupRateUs.on_popup_rate_us_rate_event         += on_popup_rate_us_rate_listener;
		PopupReward.on_watch_video_click_event          += on_watch_video_click_listener;
		ProductAnimal.on_product_animal_purchased_event += on_product_animal_purchased_listener;
		ProductAnimalCollection.on_product_animal_collection_purchased_event += on_product_animal_collection_purchased_listener;
		ProductCoupon.on_product_coupon_claimed_event   += on_product_coupon_claimed_listener;
		ProductCurrencyPerk.on_product_currency_perk_purchased_event += on_product_currency_perk_purchased_listener;
		ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event += on_product_currency_perk_exchange_purchased_listener;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event += on_product_currency_premium_purchased_listener;
		ProductCurrencySoft.on_product_currency_soft_purchased_event += on_product_currency_soft_purchased_listener;
		ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event += on_product_currency_soft_exchange_purchased_listener;
		ProductEggAccelerate.on_product_egg_accelerate_purchased_event += on_product_egg_accelerate_purchased_listener;
		ProductFestivalCrate.on_product_festival_crate_purchased_event += on_product_festival_crate_purchased_listener;
		ProductFestivalVideo.on_product_festival_video_purchased_event += on_product_festival_video_purchased_listener;
		ProductGacha.on_product_gacha_purchased_event   += on_product_gacha_purchased_listener;
		ProductHabitat.on_product_habitat_purchased_event += on_product_habitat_purchased_listener;
		ProductHabitatSocket.on_product_habitat_socket_purchased_event += on_product_habitat_socket_purchased_listener;
		ProductPerk.on_product_perk_purchased_event     += on_product_perk_purchased_listener;
		ProductProfitMultiplier.on_product_profit_multiplier_purchased_event += on_product_profit_multiplier_purchased_listener;
		ProductRewardCrate.on_product_reward_crate_purchased_event += on_product_reward_crate_purchased_listener;
		ProductSubscription.on_product_subscription_purchased_event += on_product_subscription_purchased_listener;
		ProductTokenGacha.on_product_token_gacha_purchased_event += on_product_token_gacha_purchased_listener;
		ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
		Quest.on_quest_complete_event                   += on_quest_complete_listener;
		RewardBase.on_reward_claim_event                += on_reward_claim_listener;
		ScreenAnimalCollection.on_screen_animal_collection_search_event += on_screen_animal_collection_search_listener;
		ScreenAnimalCollection.on_screen_animal_collection_sort_event   += on_screen_animal_collection_sort_listener;
		ScreenBase.on_screen_show_event                 += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event              += on_screen_dismiss_listener;
		ScreenFacebookInbox.on_facebook_requests_accepted_event             += on_facebook_requests_accepted_listener;
		ScreenFortuneWheel.on_screen_fortune_wheel_spin_click_event         += on_screen_fortune_wheel_spin_click_listener;
		ScreenShop.on_screen_shop_hyperlink_event       += on_screen_shop_hyperlink_listener;
		ToastBase.on_toast_tweens_dismiss_event         += on_toast_tweens_dismiss_listener;
		ToastBase.on_toast_tweens_show_event            += on_toast_tweens_show_listener;
		TournamentManager.on_tournament_enroll_event    += on_tournament_enroll_listener;
		TournamentReward.on_tournament_reward_claim_event += on_tournament_reward_claim_listener;
		TutorialBase.on_tutorial_click_event            += on_tutorial_click_listener;
		TutorialBase.on_tutorial_dismiss_event          += on_tutorial_dismiss_listener;
		TutorialBase.on_tutorial_show_event             += on_tutorial_show_listener;
		TutorialManager.on_tutorial_complete_event      += on_tutorial_complete_listener;
		UIBase.on_iron_source_clicked_event				+= on_iron_source_clicked_listener;
		UIBase.on_tapjoy_clicked_event                  += on_tapjoy_clicked_listener;
		UIBase.on_watch_video_clicked_event             += on_watch_video_clicked_listener;
		WidgetFeatureInfo.on_widget_feature_info_dismiss_event	+= on_widget_feature_info_dismiss_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event += on_widget_map_animal_radial_show_listener;
		WidgetMapEgg.on_widget_map_egg_show_event       += on_widget_map_egg_show_listener;
		WidgetPerkInfo.on_widget_perk_info_show_event   += on_widget_perk_info_show_listener;
		WidgetProductIAP.on_widget_product_iap_purchase_event += on_widget_product_iap_purchase_listener;
		WidgetHint.on_widget_hint_dismiss_event         += on_widget_hint_dismiss_listener;
		WidgetHint.on_widget_hint_show_event            += on_widget_hint_show_listener;
	}

	private static void remove_listeners()
	{
		// Detaches every handler attached in add_listeners. Removing a delegate that was never
		// added has no effect, so this can also run before the first subscription.
		Achievement.on_achievement_claimed_event        -= on_achievement_claimed_listener;
		Achievement.on_achievement_tier_complete_event  -= on_achievement_tier_complete_listener;
		AdSystem.OnIncentivizedDismissedEvent           -= on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent                   -= on_incentivized_award_points_listener;
		Animal.on_animal_acquired_event                 -= on_animal_acquired_listener;
		Animal.on_animal_favorite_event                 -= on_animal_favorite_listener;
		Animal.on_animal_habitat_changed_event          -= on_animal_habitat_changed_listener;
		Animal.on_animal_level_changed_event            -= on_animal_level_changed_listener;
		Animal.on_animal_name_changed_event             -= on_animal_name_changed_listener;
		AnimalManager.on_animal_donation_event          -= on_animal_donation_listener;
		CandyManager.on_candy_sold_event                -= on_candy_sold_listener;
		CandyManager.on_quick_buy_selected_level_changed_event -= on_quick_buy_selected_level_changed_listener;
		Currency.on_currency_added_event                -= on_currency_added_listener;
		Currency.on_currency_perk_changed_event         -= on_currency_changed_listener;
		Currency.on_currency_premium_changed_event      -= on_currency_changed_listener;
		DailyGiftManager.on_daily_gift_collected_event  -= on_daily_gift_collected_listener;
		Egg.on_egg_accelerated_event                    -= on_egg_accelerated_listener;
		Egg.on_egg_habitat_changed_event                -= on_egg_habitat_changed_listener;
		Egg.on_egg_hatched_event                        -= on_egg_hatched_listener;
		Egg.on_egg_incubation_event                     -= on_egg_incubation_listener;
		EggManager.on_egg_donation_event                -= on_egg_donation_listener;
		GCFacebookManager.on_app_invite_completed_event -= on_app_invite_completed_listener;
		GCFacebookManager.on_app_request_completed_event-= on_app_request_completed_listener;
		GCFacebookManager.on_login_complete_event       -= on_facebook_login_complete_listener;
		GCFacebookManager.on_logout_complete_event      -= on_facebook_logout_complete_listener;
		GCGooglePlayGamesManager.on_login_complete_event-= on_game_social_login_complete_listener;
		GCGooglePlayGamesManager.on_logout_complete_event -= on_game_social_logout_complete_listener;
		InternalInterstitial.on_show_event              -= on_internal_interstitial_show_listener;
		HabitatManager.on_habitat_unlocked_event        -= on_habitat_unlocked_listener;
		LuckyEventManager.on_lucky_event_accepted_event -= on_lucky_event_accepted_listener;
		Main.on_main_notifications_changed_event        -= on_main_notifications_changed_listener;
		BoardManager.on_candy_box_opened_event          -= on_candy_box_opened_listener;
		BoardManager.on_candy_merged_event              -= on_candy_merged_listener;
		BoardManager.on_egg_box_opened_event            -= on_egg_box_opened_listener;
		BoardManager.on_merge_combo_ended_event         -= on_merge_combo_ended_listener;
		NotificationManager.on_game_notifications_processed_event -= on_game_notifications_processed_listener;
		NotificationManager.on_push_notification_processed_event -= on_push_notification_processed_listener;
		PerkManager.on_perk_activated_event             -= on_perk_activated_listener;
		PerkManager.on_perks_reset_event                -= on_perks_reset_listener;
		PlayerManager.on_player_level_changed_event     -= on_player_level_changed_listener;
		PopupBase.on_popup_show_event                   -= on_popup_show_listener;
		PopupBase.on_popup_dismiss_event                -= on_popup_dismiss_listener;
		PopupGameSocial.on_popup_game_social_achievements_event -= on_popup_game_social_achievements_listener;
		PopupGameSocial.on_popup_game_social_leaderboards_event -= on_popup_game_social_leaderboards_listener;
		PopupRateUs.on_popup_rate_us_decline_event      -= on_pupup_rate_us_decline_listener;
		PopupRateUs.on_popup_rate_us_feedback_event     -= on_popup_rate_us_feedback_listener;
		PopupRateUs.on_popup_rate_us_rate_event         -= on_popup_rate_us_rate_listener;
		PopupReward.on_watch_video_click_event          -= on_watch_video_click_listener;
		ProductAnimal.on_product_animal_purchased_event -= on_product_animal_purchased_listener;
		ProductAnimalCollection.on_product_animal_collection_purchased_event -= on_product_animal_collection_purchased_listener;
		ProductCoupon.on_product_coupon_claimed_event   -= on_product_coupon_claimed_listener;
		ProductCurrencyPerk.on_product_currency_perk_purchased_event -= on_product_currency_perk_purchased_listener;
		ProductCurrencyPerkExchange.on_product_currency_perk_exchange_purchased_event -= on_product_currency_perk_exchange_purchased_listener;
		ProductCurrencyPremium.on_product_currency_premium_purchased_event -= on_product_currency_premium_purchased_listener;
		ProductCurrencySoft.on_product_currency_soft_purchased_event -= on_product_currency_soft_purchased_listener;
		ProductCurrencySoftExchange.on_product_currency_soft_exchange_purchased_event -= on_product_currency_soft_exchange_purchased_listener;
		ProductEggAccelerate.on_product_egg_accelerate_purchased_event -= on_product_egg_accelerate_purchased_listener;
		ProductFestivalCrate.on_product_festival_crate_purchased_event -= on_product_festival_crate_purchased_listener;
		ProductFestivalVideo.on_product_festival_video_purchased_event -= on_product_festival_video_purchased_listener;
		ProductGacha.on_product_gacha_purchased_event   -= on_product_gacha_purchased_listener;
		ProductHabitat.on_product_habitat_purchased_event -= on_product_habitat_purchased_listener;
		ProductHabitatSocket.on_product_habitat_socket_purchased_event -= on_product_habitat_socket_purchased_listener;
		ProductPerk.on_product_perk_purchased_event     -= on_product_perk_purchased_listener;
		ProductProfitMultiplier.on_product_profit_multiplier_purchased_event -= on_product_profit_multiplier_purchased_listener;
		ProductRewardCrate.on_product_reward_crate_purchased_event -= on_product_reward_crate_purchased_listener;
		ProductSubscription.on_product_subscription_purchased_event -= on_product_subscription_purchased_listener;
		ProductTokenGacha.on_product_token_gacha_purchased_event -= on_product_token_gacha_purchased_listener;
		ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
		Quest.on_quest_complete_event                   -= on_quest_complete_listener;
		RewardBase.on_reward_claim_event                -= on_reward_claim_listener;
		ScreenAnimalCollection.on_screen_animal_collection_search_event -= on_screen_animal_collection_search_listener;
		ScreenAnimalCollection.on_screen_animal_collection_sort_event   -= on_screen_animal_collection_sort_listener;
		ScreenBase.on_screen_show_event                 -= on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event              -= on_screen_dismiss_listener;
		ScreenFacebookInbox.on_facebook_requests_accepted_event         -= on_facebook_requests_accepted_listener;
		ScreenFortuneWheel.on_screen_fortune_wheel_spin_click_event     -= on_screen_fortune_wheel_spin_click_listener;
		ScreenShop.on_screen_shop_hyperlink_event       -= on_screen_shop_hyperlink_listener;
		ToastBase.on_toast_tweens_dismiss_event         -= on_toast_tweens_dismiss_listener;
		ToastBase.on_toast_tweens_show_event            -= on_toast_tweens_show_listener;
		TournamentManager.on_tournament_enroll_event    -= on_tournament_enroll_listener;
		TournamentReward.on_tournament_reward_claim_event -= on_tournament_reward_claim_listener;
		TutorialBase.on_tutorial_click_event            -= on_tutorial_click_listener;
		TutorialBase.on_tutorial_dismiss_event          -= on_tutorial_dismiss_listener;
		TutorialBase.on_tutorial_show_event             -= on_tutorial_show_listener;
		TutorialManager.on_tutorial_complete_event      -= on_tutorial_complete_listener;
		UIBase.on_iron_source_clicked_event				-= on_iron_source_clicked_listener;
		UIBase.on_tapjoy_clicked_event                  -= on_tapjoy_clicked_listener;
		UIBase.on_watch_video_clicked_event             -= on_watch_video_clicked_listener;
		WidgetFeatureInfo.on_widget_feature_info_dismiss_event	-= on_widget_feature_info_dismiss_listener;
		WidgetMapAnimalRadial.on_widget_map_animal_radial_show_event -= on_widget_map_animal_radial_show_listener;
		WidgetMapEgg.on_widget_map_egg_show_event       -= on_widget_map_egg_show_listener;
		WidgetPerkInfo.on_widget_perk_info_show_event   -= on_widget_perk_info_show_listener;
		WidgetProductIAP.on_widget_product_iap_purchase_event -= on_widget_product_iap_purchase_listener;
		WidgetHint.on_widget_hint_dismiss_event         -= on_widget_hint_dismiss_listener;
		WidgetHint.on_widget_hint_show_event            -= on_widget_hint_show_listener;
	}

	/// <summary>
	/// Writes twelve descriptive fields for a live animal and does nothing if either argument is
	/// null. It overwrites Source with the animal's source and sets the habitat keys to the
	/// animal's current habitat, so callers that filled those keys earlier see them replaced.
	/// </summary>
	private static void append_animal_data(Dictionary<string, string> data, Animal animal)
	{
		if (data == null || animal == null)
		{
			return;
		}
		data[DATA_KEY_ANIMAL_LEVEL]     = animal.Level.ToString();
		data[DATA_KEY_ANIMAL_CATEGORY]  = EnumCache.ANIMAL_CATEGORY[animal.AnimalCategory];
		data[DATA_KEY_ANIMAL_TYPE]      = EnumCache.ANIMAL_TYPE[animal.AnimalType];
		data[DATA_KEY_BIRTH_TIME]       = StringHelper.to_metric(animal.BirthTime);
		data[DATA_KEY_BIRTHDAY]         = StringHelper.to_string(animal.Birthday);
		// Habitat number is the lineage-relative id of the habitat, stored next to the habitat
		// type name.
		data[DATA_KEY_HABITAT_NUMBER]   = LineageManager.get_id_number(animal.HabitatType).ToString();
		data[DATA_KEY_HABITAT_TYPE]     = EnumCache.HABITAT_TYPE[animal.HabitatType];
		data[DATA_KEY_IS_FANCY]         = BOOL_NAME[animal.IsFancy];
		data[DATA_KEY_IS_FAVORITE]      = BOOL_NAME[animal.IsFavorite];
		data[DATA_KEY_RARITY]           = EnumCache.RARITY[animal.Rarity];
		data[DATA_KEY_SOURCE]           = EnumCache.ANIMAL_SOURCE[animal.AnimalSource];
		data[DATA_KEY_SECONDS_ALIVE]    = animal.SecondsAlive.ToString();
	}

	/// <summary>
	/// A definition carries only category, type and rarity, so only those three fields are written
	/// and level, habitat and source are left unset.
	/// </summary>
	private static void append_animal_data(Dictionary<string, string> data, AnimalDefinition definition)
	{
		if (data == null || definition == null)
		{
			return;
		}
		data[DATA_KEY_ANIMAL_CATEGORY]  = EnumCache.ANIMAL_CATEGORY[definition.AnimalCategory];
		data[DATA_KEY_ANIMAL_TYPE]      = EnumCache.ANIMAL_TYPE[definition.AnimalType];
		data[DATA_KEY_RARITY]           = EnumCache.RARITY[definition.Rarity];
	}

	/// <summary>
	/// Returns early on a null candy; otherwise passes the candy's level, source and type to the
	/// overload below.
	/// </summary>
	private static void append_candy_data(Dictionary<string, string> data, Candy candy)
	{
		if (data == null || candy == null)
		{
			return;
		}
		append_candy_data(data, candy.Level, candy.CandySource, candy.CandyType);
	}

	/// <summary>
	/// Writes level and source, and adds the type only when it is not Invalid.
	/// </summary>
	private static void append_candy_data(Dictionary<string, string> data, int level, CandySource source, CandyType type)
	{
		if (data == null)
		{
			return;
		}
		data[DATA_KEY_CANDY_LEVEL]  = level.ToString();
		data[DATA_KEY_CANDY_SOURCE] = EnumCache.CANDY_SOURCE[source];
		append_candy_type(data, type);
	}

	/// <summary>
	/// A definition supplies only its level, so source and type keys stay unset.
	/// </summary>
	private static void append_candy_data(Dictionary<string, string> data, CandyDefinition definition)
	{
		if (data == null || definition == null)
		{
			return;
		}
		append_candy_data(data, definition.Level);
	}

	private static void append_candy_data(Dictionary<string, string> data, int level)
	{
		if (data == null)
		{
			return;
		}
		data[DATA_KEY_CANDY_LEVEL]  = level.ToString();
	}

	/// <summary>
	/// Takes the level from the box's definition, then sets the source from the box itself.
	/// </summary>
	private static void append_candy_box_data(Dictionary<string, string> data, CandyBox candy_box)
	{
		if (data == null || candy_box == null)
		{
			return;
		}

		append_candy_data(data, candy_box.Definition);
		data[DATA_KEY_CANDY_SOURCE] = EnumCache.CANDY_SOURCE[candy_box.CandySource];
	}

	/// <summary>
	/// Adds one run of identical queued candies to the list. A run_count of zero or less adds
	/// nothing, which covers the empty starting run in build_candy_queue_data.
	/// </summary>
	private static void append_candy_queue_entry(List<object> list, CandyType type, int level, int run_count)
	{
		if (run_count <= 0)
		{
			return;
		}

		// Uses object values so level and count stay numbers in the serialized snapshot rather
		// than strings.
		Dictionary<string, object> data = new Dictionary<string, object>(3)
		{
			{ DATA_KEY_CANDY_LEVEL,  level },
			{ DATA_KEY_COUNT,    run_count }
		};

		append_candy_type(data, type);

		list.Add(data);
	}

	/// <summary>
	/// Takes IDictionary so the same code can fill both string-valued event data and object-valued
	/// snapshot entries. An Invalid type leaves the key absent instead of writing a placeholder
	/// name.
	/// </summary>
	private static void append_candy_type(IDictionary data, CandyType candy_type)
	{
		if (candy_type != CandyType.Invalid)
		{
			data[DATA_KEY_CANDY_TYPE] = EnumCache.CANDY_TYPE[candy_type];
		}
	}

	/// <summary>
	/// Appends one text line per available statistic of the currency, in the form key, colon and
	/// value, for get_game_info.
	/// </summary>
	private static void append_currency_data(StringBuilder sb, CurrencyType currency_type)
	{
		if (sb == null)
		{
			return;
		}

		// Festival currencies are reported only while their festival is the active one.
		if (EnumHelper.is_currency_festival(currency_type) && currency_type != FestivalManager.ActiveCurrencyType)
		{
			return;
		}
		
		// A currency never acquired is skipped completely, including its current balance and spent
		// totals.
		double num_acquired     = Statistics.get_num_acquired(currency_type);
		if (num_acquired <= 0)
		{
			return;
		}

		string data_key_currency = string.Empty;

		// Each line is written only when the currency has a real key; a currency padded with NULL
		// in setup prints nothing here.
		if (DATA_KEY_CURRENCY_ACQUIRED.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			sb.AppendLine(data_key_currency + ": " + StringHelper.to_metric(num_acquired));
		}

		if (DATA_KEY_CURRENCY_ACQUIRED_LEVEL.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			// Values after the first are printed with two decimals through StringHelper.to_string,
			// while the acquired total uses to_metric.
			sb.AppendLine(data_key_currency + ": " + StringHelper.to_string(Statistics.get_num_acquired_this_player_level(currency_type), 2, true));
		}

		if (DATA_KEY_CURRENCY_CURRENT.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			sb.AppendLine(data_key_currency + ": " + StringHelper.to_string(CurrencyManager.get_amount_for_metrics(currency_type), 2, true));
		}

		if (DATA_KEY_CURRENCY_SPENT.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			sb.AppendLine(data_key_currency + ": " + StringHelper.to_string(Statistics.get_num_spent(currency_type), 2, true));
		}

		if (DATA_KEY_CURRENCY_SPENT_LEVEL.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			sb.AppendLine(data_key_currency + ": " + StringHelper.to_string(Statistics.get_num_spent_this_player_level(currency_type), 2, true));
		}

		// Only soft currencies get a profit-per-second line, and only CurrencyType.Soft has a key
		// that passes the NULL test.
		if (EnumHelper.is_currency_soft(currency_type))
		{
			append_profit_per_second(sb, currency_type);
		}
	}

	/// <summary>
	/// Dictionary form of the text version above: the statistic flags choose which of the five
	/// values are written. It applies the same festival, never-acquired and NULL-key filters.
	/// </summary>
	private static void append_currency_data(Dictionary<string, string> data, CurrencyType currency_type, CurrencyStatisticType statistic)
	{
		if (data == null)
		{
			return;
		}

		if (EnumHelper.is_currency_festival(currency_type) && currency_type != FestivalManager.ActiveCurrencyType)
		{
			return;
		}

		double    num_acquired     = Statistics.get_num_acquired(currency_type);
		if (num_acquired <= 0)
		{
			return;
		}

		string            data_key_currency = string.Empty;
		// Each flag is tested separately, so a combination such as Acquired | Current writes
		// exactly those two values.
		bool              acquired          = EnumHelper.matches(statistic, CurrencyStatisticType.Acquired);
		bool              acquired_level    = EnumHelper.matches(statistic, CurrencyStatisticType.AcquiredLevel);
		bool              current           = EnumHelper.matches(statistic, CurrencyStatisticType.Current);
		bool              spent             = EnumHelper.matches(statistic, CurrencyStatisticType.Spent);
		bool              spent_level       = EnumHelper.matches(statistic, CurrencyStatisticType.SpentLevel);

		if (acquired && DATA_KEY_CURRENCY_ACQUIRED.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			data[data_key_currency] = StringHelper.to_metric(num_acquired);
		}

		if (acquired_level && DATA_KEY_CURRENCY_ACQUIRED_LEVEL.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			data[data_key_currency] = StringHelper.to_metric(Statistics.get_num_acquired_this_player_level(currency_type));
		}

		if (current && DATA_KEY_CURRENCY_CURRENT.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			data[data_key_currency] = StringHelper.to_metric(CurrencyManager.get_amount_for_metrics(currency_type));
		}

		if (spent && DATA_KEY_CURRENCY_SPENT.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			data[data_key_currency] = StringHelper.to_metric(Statistics.get_num_spent(currency_type));
		}

		if (spent_level && DATA_KEY_CURRENCY_SPENT_LEVEL.TryGetValue(currency_type, out data_key_currency) &&
			data_key_currency != "NULL")
		{
			data[data_key_currency] = StringHelper.to_metric(Statistics.get_num_spent_this_player_level(currency_type));
		}

		// The profit-per-second value is added for soft currencies whatever flags were passed.
		if (EnumHelper.is_currency_soft(currency_type))
		{
			append_profit_per_second(data, currency_type);
		}
	}

	/// <summary>
	/// Writes eleven fields describing an egg, its habitat and its hatching progress; it does
	/// nothing if either argument is null.
	/// </summary>
	private static void append_egg_data(Dictionary<string, string> data, Egg egg)
	{
		if (data == null || egg == null)
		{
			return;
		}

		// An egg can carry several animal types, and AnimalEnums.to_string combines them into one
		// value.
		data[DATA_KEY_ANIMAL_TYPE]      = AnimalEnums.to_string(egg.AnimalTypes);
		data[DATA_KEY_EGG_SOURCE]       = EnumCache.EGG_SOURCE[egg.EggSource];
		data[DATA_KEY_EGG_TYPE]         = EnumCache.EGG_TYPE[egg.EggType];
		data[DATA_KEY_HABITAT_NUMBER]   = LineageManager.get_id_number(egg.HabitatType).ToString();
		data[DATA_KEY_HABITAT_TYPE]     = EnumCache.HABITAT_TYPE[egg.HabitatType];
		data[DATA_KEY_IS_INCUBATING]    = BOOL_NAME[egg.IsIncubating];
		data[DATA_KEY_IS_READY]	        = BOOL_NAME[egg.IsReadyToHatch];
		// The Video key holds how many videos have been watched for this egg.
		data[DATA_KEY_VIDEO]            = egg.NumVideosWatched.ToString();
		data[DATA_KEY_RARITY_MAX]       = EnumCache.RARITY[egg.RarityMax];
		data[DATA_KEY_RARITY_MIN]       = EnumCache.RARITY[egg.RarityMin];
		// Seconds remaining until hatching, in metric formatting.
		data[DATA_KEY_SECONDS_REMAINING]= StringHelper.to_metric(egg.SecondsRemaining);
	}

	/// <summary>
	/// Adds festival type and state only while a festival is available; otherwise the dictionary is
	/// left unchanged.
	/// </summary>
	private static void append_festival_data(Dictionary<string, string> data)
	{
		if (data == null || !FestivalManager.IsAvailable)
		{
			return;
		}

		data[DATA_KEY_FESTIVAL_TYPE]    = EnumCache.FESTIVAL_TYPE[FestivalManager.ActiveFestivalType];
		data[DATA_KEY_FEATURE_STATE]    = EnumCache.FEATURE_STATE[FestivalManager.FeatureState];
	}

	/// <summary>
	/// Adds the full game snapshot only when the A/B variable PLAYER_SEND_GAME_SNAPSHOT is on. The
	/// snapshot rebuilds every section on each call.
	/// </summary>
	private static void append_game_snapshot(Dictionary<string, string> data)
	{
		if (data == null)
		{
			return;
		}
		if (!ABVariables.PLAYER_SEND_GAME_SNAPSHOT.Value)
		{
			return;
		}

		// The nested snapshot is serialized into one JSON string because every detail value must
		// be a string.
		data[DATA_KEY_GAME_SNAPSHOT] = Metrics.object_to_formatted_json_string(build_game_snapshot_data(), string.Empty);
	}

	/// <summary>
	/// Reads the current combo bonus from BoardManager; the overload below is used when the caller
	/// already has the bonus value.
	/// </summary>
	private static void append_merge_combo_bonus(Dictionary<string, string> data)
	{
		append_merge_combo_bonus(data, BoardManager.get_combo_bonus());
	}

	/// <summary>
	/// Has no null check on data, so callers must pass a dictionary.
	/// </summary>
	private static void append_merge_combo_bonus(Dictionary<string, string> data, double combo_bonus)
	{
		data[DATA_KEY_MERGE_COMBO_BONUS] = StringHelper.to_metric(combo_bonus);
	}

	/// <summary>
	/// Writes a perk's Hex, whether it is active now, whether its definition is available, and its
	/// type.
	/// </summary>
	private static void append_perk_data(Dictionary<string, string> data, PerkDefinition definition)
	{
		if (data == null || definition == null)
		{
			return;
		}

		data[DATA_KEY_HEX]          = definition.Hex;
		data[DATA_KEY_IS_ACTIVE]    = BOOL_NAME[PerkManager.is_active(definition)];
		data[DATA_KEY_IS_UNLOCKED]  = BOOL_NAME[definition.IsAvailable];
		data[DATA_KEY_PERK_TYPE]    = EnumCache.PERK_TYPE[definition.PerkType];
	}

	/// <summary>
	/// Adds popup-specific results on dismissal, such as whether an offer was declined and its
	/// price status. Popups not named here add nothing.
	/// </summary>
	private static void append_popup_dismiss_data(Dictionary<string, string> data, PopupBase popup)
	{
		if (data == null || popup == null)
		{
			return;
		}

		if (popup is PopupLuckyEvent)
		{
			data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		}
		else if (popup is PopupNotEnoughCurrencyPremium)
		{
			// The not-enough-currency popups expose their decline flag and price status as static
			// members, not through the popup instance.
			data[DATA_KEY_DECLINED] = BOOL_NAME[PopupNotEnoughCurrencyPremium.IsDeclined];
			// PriceStatus.Invalid means there is no price result to report, so the key is left
			// out.
			if (PopupNotEnoughCurrencyPremium.PriceStatus != PriceStatus.Invalid)
			{
				data[DATA_KEY_PRICE_STATUS] = EnumCache.PRICE_STATUS[PopupNotEnoughCurrencyPremium.PriceStatus];
			}
		}
		else if (popup is PopupNotEnoughCurrencySoft)
		{
			data[DATA_KEY_DECLINED] = BOOL_NAME[PopupNotEnoughCurrencySoft.IsDeclined];
			if (PopupNotEnoughCurrencySoft.PriceStatus != PriceStatus.Invalid)
			{
				data[DATA_KEY_PRICE_STATUS] = EnumCache.PRICE_STATUS[PopupNotEnoughCurrencySoft.PriceStatus];
			}
		}
		else if (popup is PopupWelcomeBack)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.POPUP_WELCOME_BACK_VARIANT[PopupWelcomeBack.ActiveVariant];
		}
		// A separate if rather than part of the chain above, so starter pack fields are tested for
		// every popup type.
		if (popup is PopupStarterPack)
		{
			PopupStarterPack popup_starter_pack = popup as PopupStarterPack;
			data[DATA_KEY_DECLINED] = BOOL_NAME[popup_starter_pack.IsDeclined];
			data[DATA_KEY_PRODUCT_TYPE] = EnumCache.PRODUCT_TYPE_IAP[StarterPack.ProductType];
		}
	}

	/// <summary>
	/// Adds popup-specific context on show: subscription progress, lucky event details, or which
	/// product or variant the popup offers.
	/// </summary>
	private static void append_popup_show_data(Dictionary<string, string> data, PopupBase popup)
	{
		if (data == null || popup == null)
		{
			return;
		}

		if (popup is PopupCurrencyPremiumSubscriptionCollect)
		{
			data[DATA_KEY_DAY_NUMBER]   = StringHelper.to_metric(CurrencyPremiumSubscription.CollectedDays);
			// Expired means no seconds remain on the premium subscription.
			data[DATA_KEY_IS_EXPIRED]   = BOOL_NAME[CurrencyPremiumSubscription.SecondsRemaining <= 0f];
			data[DATA_KEY_REMAINING]    = CurrencyPremiumSubscription.DaysRemaining.ToString();
		}
		else if (popup is PopupFestivalCrates)
		{
			data[DATA_KEY_OFFER_DISPLAYED]  = EnumCache.PRODUCT_TYPE_IAP[PopupFestivalCrates.ProductTypeIAP];
		}
		else if (popup is PopupLuckyEvent)
		{
			// With no pending lucky event the method returns early, and only the common popup
			// fields set by the caller remain.
			LuckyEvent lucky_event = LuckyEventManager.PendingLuckyEvent;
			if (lucky_event == null)
			{
				return;
			}

			data[DATA_KEY_LUCKY_EVENT_TYPE] = EnumCache.LUCKY_EVENT_TYPE[lucky_event.LuckyEventType];
			data[DATA_KEY_TIER_TYPE]        = EnumCache.TIER_TYPE[lucky_event.TierType];
			data[DATA_KEY_IS_VIDEO]         = BOOL_NAME[LuckyEventManager.IsIncentAvailable];
			data[DATA_KEY_QUEST_TIER_RARE]  = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		}
		else if (popup is PopupNotEnoughCurrencyPremium)
		{
			// A concrete IAP product takes precedence; when there is none, the popup's current
			// variant name is reported instead.
			if (PopupNotEnoughCurrencyPremium.ProductType != ProductTypeIAP.Invalid)
			{
				data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.PRODUCT_TYPE_IAP[PopupNotEnoughCurrencyPremium.ProductType];
			}
			else
			{
				data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[PopupNotEnoughCurrencyPremium.CurrentVariant];
			}
		}
		else if (popup is PopupNotEnoughCurrencySoft)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[PopupNotEnoughCurrencySoft.CurrentVariant];
		}
		else if (popup is PopupProductCoupon)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.PRODUCT_TYPE_IAP[PopupProductCoupon.ProductType];
		}
		else if (popup is PopupProfitBoost)
		{
			// A positive balance of profit boost tokens means the popup offers the token instead
			// of a video.
			bool has_token = CurrencyManager.get_amount_for_metrics(CurrencyType.TokenProfitBoost) > 0;
			// Activated is true while the active lineage still has boost time left.
			data[DATA_KEY_ACTIVATED]    = BOOL_NAME[ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType) > 0];
			// The multiplier is formatted with one decimal, so a multiplier of 2 becomes 2.0.
			data[DATA_KEY_OFFER_DISPLAYED]  = ProfitBoostManager.get_multiplier(LineageManager.ActiveLineageType, true).ToString("0.0");
			data[DATA_KEY_IS_VIDEO]     = has_token ? EnumCache.PROFIT_BOOST_SOURCE[ProfitBoostSource.TokenProfitBoost] : EnumCache.PROFIT_BOOST_SOURCE[ProfitBoostSource.Video];
		}
		else if (popup is PopupProfitBoostProduct)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.PRODUCT_TYPE_IAP[PopupProfitBoostProduct.ProductTypeIAP];
		}
		else if (popup is PopupRemoveAds)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.PRODUCT_TYPE_IAP[PopupRemoveAds.ProductType];
		}
		else if (popup is PopupStarterPack)
		{
			data[DATA_KEY_OFFER_DISPLAYED]   = EnumCache.PRODUCT_TYPE_IAP[StarterPack.ProductType];
		}
	}

	/// <summary>
	/// Appends the profit-per-second line for the lineage that owns the currency, excluding timed
	/// bonuses, with two decimals. Currencies with a NULL key print nothing.
	/// </summary>
	private static void append_profit_per_second(StringBuilder sb, CurrencyType currency_type)
	{
		if (sb == null)
		{
			return;
		}

		string      data_key_pps    = string.Empty;

		if (DATA_KEY_CURRENCY_SOFT_PPS.TryGetValue(currency_type, out data_key_pps) &&
			data_key_pps != "NULL")
		{
			LineageType  lineage_type    = EnumHelper.get_lineage_type(currency_type);
			sb.AppendLine(data_key_pps + ": " + StringHelper.to_string(HabitatManager.get_profit_per_second_no_timed_bonus(lineage_type), 2, true));
		}
	}

	/// <summary>
	/// Dictionary form of the PPS helper; it stores the no-timed-bonus profit per second in metric
	/// formatting under the currency's PPS key.
	/// </summary>
	private static void append_profit_per_second(Dictionary<string, string> data, CurrencyType currency_type)
	{
		if (data == null)
		{
			return;
		}

		string      data_key_pps    = string.Empty;

		if (DATA_KEY_CURRENCY_SOFT_PPS.TryGetValue(currency_type, out data_key_pps) &&
			data_key_pps != "NULL")
		{
			LineageType  lineage_type    = EnumHelper.get_lineage_type(currency_type);
			data[data_key_pps] = StringHelper.to_metric(HabitatManager.get_profit_per_second_no_timed_bonus(lineage_type));
		}
	}

	/// <summary>
	/// Has no null check on data; every caller passes a fresh dictionary.
	/// </summary>
	private static void append_quick_buy_data(Dictionary<string, string> data)
	{
		data[DATA_KEY_QUICK_BUY_SELECTED_LEVEL] = CandyManager.QuickBuySelectedLevel.ToString();
	}

	/// <summary>
	/// Only the shop screen adds dismissal details: whether a premium sale is running and which IAP
	/// product it showed.
	/// </summary>
	private static void append_screen_dismiss_data(Dictionary<string, string> data, ScreenBase screen)
	{
		if (data == null || screen == null)
		{
			return;
		}

		if (screen is ScreenShop)
		{
			data[DATA_KEY_IS_SALE]          = BOOL_NAME[CurrencyPremiumSale.IsAvailable];
			data[DATA_KEY_OFFER_DISPLAYED]  = EnumCache.PRODUCT_TYPE_IAP[ScreenShop.ProductTypeIAP];
		}
	}

	/// <summary>
	/// Adds screen-specific context on show: the viewed animal, the old and new player levels, or
	/// the VIP state.
	/// </summary>
	private static void append_screen_show_data(Dictionary<string, string> data, ScreenBase screen)
	{
		if (data == null || screen == null)
		{
			return;
		}

		if (screen is ScreenAnimalInfo)
		{
			append_animal_data(data, (screen as ScreenAnimalInfo).Animal);
		}
		else if (screen is ScreenPlayerLevelUp)
		{
			ScreenPlayerLevelUp screen_player_level_up = screen as ScreenPlayerLevelUp;
			// ScreenPlayerLevelUp reports the new level under PlayerLevel and the previous one
			// under ValuePrevious.
			data[DATA_KEY_PLAYER_LEVEL]     = screen_player_level_up.LevelNew.ToString();
			data[DATA_KEY_VALUE_PREVIOUS]   = screen_player_level_up.LevelPrevious.ToString();
		}
		else if (screen is ScreenVIP)
		{
			data[DATA_KEY_IS_EXPIRED]       = BOOL_NAME[VIPManager.SecondsRemaining <= 0];
			data[DATA_KEY_VIP_LEVEL]        = VIPManager.Level.ToString();
			data[DATA_KEY_SECONDS_REMAINING]= StringHelper.to_metric(VIPManager.SecondsRemaining);
		}
	}

	/// <summary>
	/// Fills the broad progression profile shared by many events: time in app, currency totals,
	/// per-level counters, profit boosts, locale, clock values, cheat flags, and festival and
	/// tournament state.
	/// </summary>
	private static void append_progression_data(Dictionary<string, string> data)
	{
		if (data == null)
		{
			return;
		}

		data[DATA_KEY_SECONDS_IN_APP]   = StringHelper.to_metric(Main.SecondsInGame);
		data[DATA_KEY_SESSION_NUMBER]   = Main.Session.ToString();
		data[DATA_KEY_IS_AD_TRACKING_ENABLED] = BOOL_NAME[DeviceUtilities.IsAdTrackingEnabled];

		// SpentLevel is left out of this set; per-level premium spending is written separately
		// below under its own key.
		CurrencyStatisticType currency_statistic_type = CurrencyStatisticType.Acquired | CurrencyStatisticType.AcquiredLevel | CurrencyStatisticType.Current | CurrencyStatisticType.Spent;
		// The top-level keys cover only these five currencies. The JSON under DATA_KEY_CURRENCY
		// repeats the figures for every currency with all statistics.
		append_currency_data(data, CurrencyType.PremiumIAP, currency_statistic_type);
		append_currency_data(data, CurrencyType.PremiumTapjoy, currency_statistic_type);
		append_currency_data(data, CurrencyType.PremiumVideo, currency_statistic_type);
		append_currency_data(data, CurrencyType.TokenGachaBronze, currency_statistic_type);
		append_currency_data(data, CurrencyType.TokenGachaSilver, currency_statistic_type);
		data[DATA_KEY_CURRENCY] = Metrics.object_to_formatted_json_string(build_currency_data(), string.Empty);

		data[DATA_KEY_SECONDS_THIS_LEVEL]               = StringHelper.to_metric(Statistics.SecondsThisPlayerLevel);
		data[DATA_KEY_SECONDS_SINCE_UPGRADE]            = StringHelper.to_metric(Statistics.SecondsSinceAnimalLevelUp);
		data[DATA_KEY_CURRENCY_PREMIUM_SPENT_THIS_LEVEL] = StringHelper.to_metric(Statistics.get_num_spent_this_player_level(CurrencyType.Premium));
		data[DATA_KEY_NUM_PURCHASES_IAP]                = ProductManager.num_purchases<ProductCurrencyPremium>().ToString();
		data[DATA_KEY_NUM_TAPJOY_POINTS]                = Statistics.NumTapjoyPoints.ToString();
		data[DATA_KEY_NUM_TAPJOY_POINTS_THIS_LEVEL]     = Statistics.NumTapjoyPointsThisPlayerLevel.ToString();
		data[DATA_KEY_QUEST_TIER_RARE]                  = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		data[DATA_KEY_NUM_QUESTS]                       = Statistics.NumQuestsComplete.ToString();
		data[DATA_KEY_NUM_QUEST_REWARDS]                = Statistics.NumRewardQuest.ToString();
		// Writes two keys per lineage from the format strings, one for profit boost duration and
		// one for its multiplier.
		for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			data[string.Format(DATA_KEY_PROFIT_BOOST_DURATION, EnumCache.LINEAGE_TYPE[lineage_type])] = StringHelper.to_metric(ProfitBoostManager.get_duration(lineage_type));
			data[string.Format(DATA_KEY_PROFIT_BOOST_MULTIPLIER, EnumCache.LINEAGE_TYPE[lineage_type])] = StringHelper.to_metric(ProfitBoostManager.get_multiplier(lineage_type, false));
		}
		data[DATA_KEY_CURRENCY_PREMIUM_REFUND]          = Statistics.NumCurrencyPremiumRefund.ToString();
		data[DATA_KEY_LANGUAGE]                         = UIManager.Language;
		data[DATA_KEY_NUMBER_FORMAT_CURRENT]           = EnumCache.NUMBER_FORMAT[UIManager.NumberFormat];
		data[DATA_KEY_CURRENT_DATE]                     = TimeHelper.to_short_long_string(Main.Date);
		data[DATA_KEY_CURRENT_TIME]                     = StringHelper.to_metric(Main.CurrentTime);
		data[DATA_KEY_INSTALL_TIME]                     = StringHelper.to_metric(Main.InstallTime);
		data[DATA_KEY_SECONDS_SINCE_INSTALL]            = StringHelper.to_metric(Main.SecondsSinceInstall);
		data[DATA_KEY_CURRENCY_PREMIUM_CHEATER]         = BOOL_NAME[CurrencyManager.IsCurrencyPremiumCheater];
		data[DATA_KEY_TIME_CHEATER]                     = BOOL_NAME[Main.IsTimeCheater];
		data[DATA_KEY_TIME_CHEAT_COUNTER]               = Main.TimeCheatCounter.ToString();

		// Both helpers write DATA_KEY_FEATURE_STATE; when festival and tournament are both
		// available, the tournament state written second is the one kept.
		append_festival_data(data);
		append_tournament_data(data);
	}

	/// <summary>
	/// Adds tournament state only while the feature is available. Enrolled players also get guest
	/// status and reward count.
	/// </summary>
	private static void append_tournament_data(Dictionary<string, string> data)
	{
		if (data == null || !TournamentManager.IsAvailable)
		{
			return;
		}

		data[DATA_KEY_FEATURE_STATE] = EnumCache.FEATURE_STATE[TournamentManager.FeatureState];
		if (TournamentManager.IsEnrolled)
		{
			data[DATA_KEY_IS_TOURNAMENT_ENROLLED]   = BOOL_NAME[true];
			// A player counts as a guest when not logged in to Facebook, or when logged in with no
			// current user.
			data[DATA_KEY_IS_TOURNAMENT_GUEST]              = BOOL_NAME[!GCFacebookManager.Instance.IsLoggedIn || GCFacebookManager.Instance.CurrentUser == null];
			data[DATA_KEY_NUM_TOURNAMENT_REWARDS]   = Statistics.NumTournamentRewards.ToString();
		}
		else
		{
			data[DATA_KEY_IS_TOURNAMENT_ENROLLED]   = BOOL_NAME[false];
		}
	}

	/// <summary>
	/// Records which UI the player is on and what opened it, plus the rare quest tier.
	/// </summary>
	private static void append_ui_data(Dictionary<string, string> data)
	{
		if (data == null)
		{
			return;
		}

		PopupBase   popup = PopupManager.get_active();
		ScreenBase  screen = ScreenManager.get_active();

		// An active popup takes precedence, so the screen beneath it is not reported while a popup
		// is open.
		if (popup != null)
		{
			data[DATA_KEY_POPUP_NAME] = popup.ClassName;
			data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SOURCE[popup.ShowSource];
		}
		else if (screen != null)
		{
			data[DATA_KEY_SCREEN_NAME] = screen.ClassName;
			data[DATA_KEY_SHOW_SOURCE] = EnumCache.UI_SOURCE[screen.ShowSource];
		}

		data[DATA_KEY_QUEST_TIER_RARE] = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
	}

	/// <summary>
	/// Lists bonuses currently in effect as object dictionaries: one entry per habitat with baby
	/// bonus time left, plus the active lucky event's timed effect if there is one.
	/// </summary>
	private static List<object> build_active_bonuses_data()
	{
		List<object> list = new List<object>();

		double time_remaining, bonus_baby;
		foreach (HabitatType habitat_type in LineageManager.get_habitat_types())
		{
			time_remaining = 0f;
			bonus_baby = HabitatManager.get_baby_coefficient(habitat_type, out time_remaining);
			// Habitats whose baby bonus has no time left are omitted, so an empty list means no
			// bonus is running.
			if (time_remaining <= 0f)
			{
				continue;
			}
			list.Add(new Dictionary<string, object>
			{
				{ DATA_KEY_NAME,               DATA_KEY_BABY_BONUS },
				{ DATA_KEY_COEFFICIENT,        bonus_baby },
				{ DATA_KEY_HABITAT_NUMBER,     LineageManager.get_id_number(habitat_type) },
				{ DATA_KEY_HABITAT_TYPE,       EnumCache.HABITAT_TYPE[habitat_type] },
				{ DATA_KEY_SECONDS_REMAINING,  time_remaining }
			});
		}

		// The lucky event entry reports its coefficient, whether it was doubled, its type and the
		// seconds it has left.
		LuckyEventTimedEffect   lucky_event = LuckyEventManager.ActiveTimedEvent;
		if (lucky_event != null)
		{
			list.Add(new Dictionary<string, object>
			{
				{ DATA_KEY_NAME,               DATA_KEY_LUCKY_EVENT },
				{ DATA_KEY_COEFFICIENT,        lucky_event.Coefficient },
				{ DATA_KEY_IS_VIDEO,           BOOL_NAME[lucky_event.IsDoubled] },
				{ DATA_KEY_LUCKY_EVENT_TYPE,   EnumCache.LUCKY_EVENT_TYPE[lucky_event.LuckyEventType] },
				{ DATA_KEY_SECONDS_REMAINING,  lucky_event.SecondsRemaining }
			});
		}

		return list;
	}

	/// <summary>
	/// Builds one snapshot entry per collected animal, with type, level, current and base profit
	/// per second, habitat and favorite flag. Null slots in the collection are skipped.
	/// </summary>
	private static List<object> build_animal_collection_data()
	{
		List<object> list = new List<object>();
		List<Animal> animals = AnimalManager.get_animal_collection();

		for (int i = 0; i < animals.Count; ++i)
		{
			Animal animal = animals[i];
			if (animal == null)
			{
				continue;
			}
			list.Add(new Dictionary<string, object>(6)
			{
				{ DATA_KEY_ANIMAL_TYPE,     EnumCache.ANIMAL_TYPE[animal.AnimalType] },
				{ DATA_KEY_ANIMAL_LEVEL,    animal.Level },
				{ DATA_KEY_CURRENT_PPS,     animal.ProfitPerSecond },
				{ DATA_KEY_BASE_PPS,        animal.ProfitBase },
				{ DATA_KEY_HABITAT_NUMBER,  LineageManager.get_id_number(animal.HabitatType) },
				{ DATA_KEY_HABITAT_TYPE,    EnumCache.HABITAT_TYPE[animal.HabitatType] },
				{ DATA_KEY_IS_FAVORITE,     animal.IsFavorite }
			});
		}

		return list;
	}

	/// <summary>
	/// Wraps append_animal_data in a new dictionary; a null animal gives an empty dictionary.
	/// </summary>
	private static Dictionary<string, string> build_animal_data(Animal animal)
	{
		Dictionary<string, string> data = new Dictionary<string, string>(11);
		append_animal_data(data, animal);
		return data;
	}

	/// <summary>
	/// Run-length encodes the candy queue in order. For a queue of A level 1, A level 1, A level 2,
	/// B level 2, it gives three entries with counts 2, 1 and 1.
	/// </summary>
	private static List<object> build_candy_queue_data()
	{
		List<object> list = new List<object>();

		// The run starts empty with count zero, so the first mismatch flushes nothing. A first
		// candy that is Invalid at level 0 simply extends this run.
		CandyType   run_type    = CandyType.Invalid;
		int         run_level   = 0;
		int         run_count   = 0;

		LinkedList<QueuedCandy> queue = QueueManager.get_queue_candy();
		foreach (QueuedCandy queued_candy in queue)
		{
			// Null entries are skipped without ending the current run, so identical candies on
			// either side of a null are still counted together.
			if (queued_candy == null)
			{
				continue;
			}
			CandyType   type    = queued_candy.CandyType;
			int         level   = queued_candy.Level;
			if (type == run_type &&
				run_level == level)
			{
				++run_count;
				continue;
			}

			append_candy_queue_entry(list, run_type, run_level, run_count);
			run_type    = type;
			run_level   = level;
			run_count   = 1;
		}
		// Flushes the last run, which the loop never reaches on its own.
		append_candy_queue_entry(list, run_type, run_level, run_count);

		return list;
	}

	/// <summary>
	/// Lists the level, purchase count and single-unit price of each candy product, in the order of
	/// CandyManager's definitions.
	/// </summary>
	private static List<object> build_candy_shop_data()
	{
		List<object> list = new List<object>();

		foreach (CandyDefinition definition in CandyManager.get_definitions_product_candy())
		{
			if (definition == null)
			{
				continue;
			}
			if (!CandyManager.is_product_available(definition))
			{
				// Stops at the first unavailable product instead of skipping it, so only the
				// leading run of available products is listed.
				break;
			}
			list.Add(new Dictionary<string, object>(3)
			{
				{ DATA_KEY_CANDY_LEVEL, definition.Level.ToString() },
				{ DATA_KEY_NUM_PURCHASES, ProductCandy.get_num_purchases(definition) },
				{ DATA_KEY_PRICE, ProductCandy.calculate_price_amount(definition, 1) }
			});
		}

		return list;
	}

	/// <summary>
	/// Collects every statistic for every currency after the first enum entry; the append helper
	/// leaves out currencies never acquired and inactive festival currencies.
	/// </summary>
	private static Dictionary<string, string> build_currency_data()
	{
		Dictionary<string, string> data = new Dictionary<string, string>(176);
		for (int i = 1; i < EnumList.CURRENCY_TYPE.Length; ++i)
		{
			CurrencyType currency_type = EnumList.CURRENCY_TYPE[i];
			append_currency_data(data, currency_type, CurrencyStatisticType.All);
		}
		return data;
	}

	/// <summary>
	/// Assembles the nested snapshot object that append_game_snapshot serializes: XP progress,
	/// collection capacity, and the collection, candy queue, candy shop, habitats, board, perks and
	/// active bonuses sections.
	/// </summary>
	private static Dictionary<string, object> build_game_snapshot_data()
	{
		Dictionary<string, object> data = new Dictionary<string, object>(9);
		int current_player_level = 0;
		double cur_xp = 0;
		double next_level_xp = 0;
		// get_xp_progress returns the current XP and passes the level and next-level requirement
		// back through its out parameters.
		cur_xp = PlayerManager.get_xp_progress(out current_player_level, out next_level_xp);

		data[DATA_KEY_ANIMAL_COLLECTION_CAPACITY]   = AnimalManager.CollectionCapacity;
		data[DATA_KEY_CURRENT_XP_PROGRESS]          = cur_xp;
		data[DATA_KEY_NEXT_LEVEL_XP_REQUIREMENT]    = next_level_xp;
		data[DATA_KEY_ANIMAL_COLLECTION]            = build_animal_collection_data();
		data[DATA_KEY_CANDY_QUEUE]                  = build_candy_queue_data();
		data[DATA_KEY_CANDY_SHOP]                   = build_candy_shop_data();
		data[DATA_KEY_HABITATS]                     = build_habitats_data();
		data[DATA_KEY_BOARD]                        = build_board_data();
		data[DATA_KEY_PERKS]                        = build_perks_data();
		data[DATA_KEY_ACTIVE_BONUSES]               = build_active_bonuses_data();

		return data;
	}

	/// <summary>
	/// Lists every habitat of the lineage with its unlock state. Socket counts and egg details are
	/// added only for unlocked habitats.
	/// </summary>
	private static List<object> build_habitats_data()
	{
		List<object> list = new List<object>();

		foreach (HabitatType habitat_type in LineageManager.get_habitat_types())
		{
			bool is_unlocked = HabitatManager.is_unlocked(habitat_type);
			Dictionary<string, object> data = new Dictionary<string, object>(3)
			{
				{ DATA_KEY_HABITAT_NUMBER, LineageManager.get_id_number(habitat_type) },
				{ DATA_KEY_HABITAT_TYPE, EnumCache.HABITAT_TYPE[habitat_type] },
				{ DATA_KEY_IS_UNLOCKED, is_unlocked }
			};
			if (is_unlocked)
			{
				data[DATA_KEY_NUM_SOCKETS_UNLOCKED]  = HabitatManager.get_num_sockets_unlocked(habitat_type);
				// build_egg_data returns null when the habitat holds no egg, so the Egg value can
				// be null.
				data[DATA_KEY_EGG]                  = build_egg_data(habitat_type);
			}
			list.Add(data);
		}

		return list;
	}

	/// <summary>
	/// Describes each occupied board socket by object class name and level, plus type-specific
	/// source, type and rarity fields. Empty or missing sockets are skipped.
	/// </summary>
	private static List<object> build_board_data()
	{
		List<object> list = new List<object>();

		for (int i = 0, count = BoardManager.NumSockets; i < count; ++i)
		{
			BoardSocket board_socket = BoardManager.get_socket(i);
			if (board_socket == null)
			{
				continue;
			}
			BoardObject board_object = board_socket.BoardObject;
			if (board_object == null)
			{
				continue;
			}

			Dictionary<string, object> data = new Dictionary<string, object>(3)
			{
				{ DATA_KEY_BOARD_OBJECT_TYPE, board_object.ClassName },
				{ DATA_KEY_CANDY_LEVEL, board_object.Level },
			};

			// The entry is added before its type-specific fields are written; because the list
			// holds a reference to the same dictionary, those later writes still appear in it.
			list.Add(data);

			// Types are tested in order Candy, CandyBox, Egg, EggBox, and continue stops at the
			// first match. Any other object keeps only class name and level.
			Candy candy = board_object as Candy;
			if (candy != null)
			{
				data[DATA_KEY_CANDY_SOURCE] = EnumCache.CANDY_SOURCE[candy.CandySource];
				append_candy_type(data, candy.CandyType);
				continue;
			}
			CandyBox candy_box = board_object as CandyBox;
			if (candy_box != null)
			{
				data[DATA_KEY_CANDY_SOURCE] = EnumCache.CANDY_SOURCE[candy_box.CandySource];
				append_candy_type(data, candy_box.CandyType);
				continue;
			}
			Egg egg = board_object as Egg;
			if (egg != null)
			{
				data[DATA_KEY_EGG_TYPE]     = EnumCache.EGG_TYPE[egg.EggType];
				data[DATA_KEY_EGG_SOURCE]   = EnumCache.EGG_SOURCE[egg.EggSource];
				data[DATA_KEY_RARITY_MIN]   = EnumCache.RARITY[egg.RarityMin];
				data[DATA_KEY_RARITY_MAX]   = EnumCache.RARITY[egg.RarityMax];
				continue;
			}
			EggBox egg_box = board_object as EggBox;
			if (egg_box != null)
			{
				data[DATA_KEY_EGG_TYPE]     = EnumCache.EGG_TYPE[egg_box.EggType];
				data[DATA_KEY_EGG_SOURCE]   = EnumCache.EGG_SOURCE[egg_box.EggSource];
				data[DATA_KEY_RARITY_MIN]   = EnumCache.RARITY[egg_box.RarityMin];
				data[DATA_KEY_RARITY_MAX]   = EnumCache.RARITY[egg_box.RarityMax];
				continue;
			}
		}

		return list;
	}

	/// <summary>
	/// Returns null when the habitat has no egg, otherwise a fresh dictionary filled by
	/// append_egg_data.
	/// </summary>
	private static Dictionary<string, string> build_egg_data(HabitatType habitat_type)
	{
		Egg egg = HabitatManager.get_egg(habitat_type);
		if (egg == null)
		{
			return null;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_egg_data(data, egg);
		return data;
	}

	/// <summary>
	/// Lists the Hex of each perk active in the current lineage, in definition order.
	/// </summary>
	private static List<object> build_perks_data()
	{
		PerkDefinition[] definitions = PerkManager.get_definitions(LineageManager.ActiveLineageType);
		List<object> list = new List<object>(definitions.Length);

		for (int i = 0; i < definitions.Length; ++i)
		{
			PerkDefinition definition = definitions[i];

			if (PerkManager.is_active(definition))
			{
				list.Add(definition.Hex);
			}
		}

		return list;
	}

	/// <summary>
	/// Builds a short id for a reward: the currency name for currency rewards, the word Candy for
	/// candy rewards, the class name for any other reward, and an empty string for null.
	/// </summary>
	private static string get_reward_id(RewardBase reward)
	{
		if (reward == null)
		{
			return string.Empty;
		}

		RewardCurrency reward_currency = reward as RewardCurrency;
		if (reward_currency != null)
		{
			return EnumCache.CURRENCY_TYPE[reward_currency.CurrencyType];
		}

		RewardCandy reward_candy = reward as RewardCandy;
		if (reward_candy != null)
		{
			return SUBTYPE_CANDY;
		}

		return reward.ClassName;
	}

	/// <summary>
	/// Pushes all five statistics of one currency to Metrics as global event data. The key maps are
	/// indexed directly, so the currency must have entries in them; setup and the callers supply
	/// Perk and Premium only.
	/// </summary>
	private static void refresh_global_event_data(CurrencyType currency_type)
	{
		Metrics.add_global_event_data(DATA_KEY_CURRENCY_ACQUIRED[currency_type],        StringHelper.to_metric(Statistics.get_num_acquired(currency_type)));
		Metrics.add_global_event_data(DATA_KEY_CURRENCY_ACQUIRED_LEVEL[currency_type],  StringHelper.to_metric(Statistics.get_num_acquired_this_player_level(currency_type)));
		Metrics.add_global_event_data(DATA_KEY_CURRENCY_CURRENT[currency_type],         StringHelper.to_metric(CurrencyManager.get_amount_for_metrics(currency_type)));
		Metrics.add_global_event_data(DATA_KEY_CURRENCY_SPENT[currency_type],           StringHelper.to_metric(Statistics.get_num_spent(currency_type)));
		Metrics.add_global_event_data(DATA_KEY_CURRENCY_SPENT_LEVEL[currency_type],     StringHelper.to_metric(Statistics.get_num_spent_this_player_level(currency_type)));
	}

	/// <summary>
	/// Global flag that is true while the active lineage has a baby coefficient running.
	/// </summary>
	private static void refresh_global_event_data_baby_bonus()
	{
		Metrics.add_global_event_data(DATA_KEY_BABY_BONUS,          BOOL_NAME[HabitatManager.is_baby_coefficient_active(LineageManager.ActiveLineageType)]);
	}

	/// <summary>
	/// Stores the highest animal level reached in the active lineage.
	/// </summary>
	private static void refresh_global_event_data_highest_animal_level_reached()
	{
		Metrics.add_global_event_data(DATA_KEY_HIGHEST_LEVEL_REACHED_ANIMAL,    Statistics.get_max_level_animal(LineageManager.ActiveLineageType).ToString());
	}

	private static void refresh_global_event_data_highest_candy_level_reached()
	{
		Metrics.add_global_event_data(DATA_KEY_HIGHEST_LEVEL_REACHED_CANDY,     CandyManager.CandyLevelReached.ToString());
	}

	/// <summary>
	/// Stores both the highest single IAP amount and the total IAP amount in USD.
	/// </summary>
	private static void refresh_global_event_data_iap()
	{
		Metrics.add_global_event_data(DATA_KEY_HIGHEST_IAP_USD, StringHelper.to_metric(ProductManager.HighestIAPUSD));
		Metrics.add_global_event_data(DATA_KEY_TOTAL_IAP_USD,   StringHelper.to_metric(ProductManager.TotalIAPUSD));
	}

	/// <summary>
	/// Stores the active lineage's MaxProfitSoft statistic.
	/// </summary>
	private static void refresh_global_event_data_max_profit_soft()
	{
		Metrics.add_global_event_data(DATA_KEY_MAX_PROFIT_SOFT, StringHelper.to_metric(Statistics.get_statistic(LineageManager.ActiveLineageType, StatisticType.MaxProfitSoft)));
	}

	private static void refresh_global_event_data_num_animals_acquired()
	{
		Metrics.add_global_event_data(DATA_KEY_NUM_ANIMALS_ACQUIRED,    StringHelper.to_metric(Statistics.get_statistic(StatisticType.AnimalsAcquired)));
	}

	private static void refresh_global_event_data_num_habitats_unlocked()
	{
		Metrics.add_global_event_data(DATA_KEY_NUM_HABITATS_UNLOCKED,   HabitatManager.get_num_habitats_unlocked(LineageManager.ActiveLineageType).ToString());
	}

	private static void refresh_global_event_data_num_perks_active()
	{
		Metrics.add_global_event_data(DATA_KEY_NUM_PERKS_ACTIVE,        PerkManager.get_num_perks_active(LineageManager.ActiveLineageType).ToString());
	}

	/// <summary>
	/// Reads the current level; the string overload lets the level-change listener pass the new
	/// level directly.
	/// </summary>
	private static void refresh_global_event_data_player_level()
	{
		refresh_global_event_data_player_level(PlayerManager.Level.ToString());
	}

	private static void refresh_global_event_data_player_level(string level_string)
	{
		Metrics.add_global_event_data(DATA_KEY_CURRENT_PLAYER_LEVEL,    level_string);
	}

	/// <summary>
	/// Stores the animal type chosen during the tutorial; it is refreshed when a tutorial-sourced
	/// animal is acquired.
	/// </summary>
	private static void refresh_global_event_data_tutorial_animal_type()
	{
		Metrics.add_global_event_data(DATA_KEY_TUTORIAL_ANIMAL_CHOSEN,  EnumCache.ANIMAL_TYPE[Statistics.TutorialAnimalType]);
	}

	/// <summary>
	/// Stores the total number of completed videos and the number completed during the current
	/// player level.
	/// </summary>
	private static void refresh_global_event_data_video()
	{
		Metrics.add_global_event_data(DATA_KEY_NUM_VIDEOS_COMPLETED,    Statistics.NumVideosCompleted.ToString());
		Metrics.add_global_event_data(DATA_KEY_NUM_VIDEOS_THIS_LEVEL,   Statistics.NumVideosCompletedThisPlayerLevel.ToString());
	}

	/// <summary>
	/// Replays buffered events oldest first. After setup each call goes straight to Metrics, so the
	/// loop empties the queue.
	/// </summary>
	private static void send_queued_events()
	{
		if (!s_metrics_initialized)
		{
			return;
		}

		while (s_event_queue.Count > 0)
		{
			track_event(s_event_queue.Dequeue());
		}
	}

	/// <summary>
	/// Sends a milestone event id to AppsFlyer and, when possible, to the TapjoyAdapter. It does
	/// nothing for a null or empty id, without a network connection, or inside the editor.
	/// </summary>
	private static void send_cpe_event(string event_id)
	{
		if (string.IsNullOrEmpty(event_id))
		{
			return;
		}
		if(!NetworkStateManager.isConnected || Application.isEditor)
		{
			return;
		}

		AppsFlyer.track_event(event_id);
		// The TapjoyAdapter step also needs the adapter to be initialized and is skipped when
		// Platforms.IsAmazon is set.
		if (TapjoyAdapter.IsInitialized && !Platforms.IsAmazon)
		{
			TapjoyAdapter.action_complete(event_id);
		}
	}

	/// <summary>
	/// Seeds every global value once at startup. Later, the listeners and track_event refresh each
	/// value when its source changes.
	/// </summary>
	private static void setup_global_data()
	{
		refresh_global_event_data(CurrencyType.Perk);
		refresh_global_event_data(CurrencyType.Premium);
		refresh_global_event_data_baby_bonus();
		refresh_global_event_data_highest_animal_level_reached();
		refresh_global_event_data_highest_candy_level_reached();
		refresh_global_event_data_iap();
		refresh_global_event_data_max_profit_soft();
		refresh_global_event_data_num_animals_acquired();
		refresh_global_event_data_num_habitats_unlocked();
		refresh_global_event_data_num_perks_active();
		refresh_global_event_data_player_level();
		refresh_global_event_data_tutorial_animal_type();
		refresh_global_event_data_video();
	}

	/// <summary>
	/// Sends one habitat-changed event for each pending animal, pairing entries by index, then
	/// clears both lists together so they stay parallel.
	/// </summary>
	private static void track_animal_habitat_changed()
	{
		for (int i = 0, count = s_pending_animals.Count; i < count; ++i)
		{
			track_animal_habitat_changed(s_pending_animals[i], s_pending_habitat_types[i]);
		}
		s_pending_animals.Clear();
		s_pending_habitat_types.Clear();
	}

	/// <summary>
	/// Writes the previous habitat first. append_animal_data then adds the animal's habitat at
	/// flush time, so both old and new appear in one event.
	/// </summary>
	private static void track_animal_habitat_changed(Animal animal, HabitatType habitat_type_previous)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_HABITAT_NUMBER_PREVIOUS]  = LineageManager.get_id_number(habitat_type_previous).ToString();
		data[DATA_KEY_HABITAT_TYPE_PREVIOUS]    = EnumCache.HABITAT_TYPE[habitat_type_previous];
		append_game_snapshot(data);
		append_animal_data(data, animal);
		track_event(new MetricEventData(DATA_KEY_HABITAT_CHANGED, SUBTYPE_GAMEPLAY, SUBTYPE_ANIMAL, data));
	}

	/// <summary>
	/// Sends an incentivized event for IronSource offerwall points with the amount plus festival
	/// and tournament state.
	/// </summary>
	private static void track_iron_source_points_awarded(int points)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_AMOUNT]   = points.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_NUM_IRON_SOURCE_POINTS, SUBTYPE_INCENTIVIZED, data));
	}

	/// <summary>
	/// Entry point for standard products: returns on null arguments, otherwise starts with an empty
	/// dictionary.
	/// </summary>
	private static void track_product_purchased(ProductStandard product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		track_product_purchased(data, product, source);
	}

	/// <summary>
	/// Uses the product's own price; callers with a different price, such as gacha purchase types,
	/// call the full overload directly.
	/// </summary>
	private static void track_product_purchased(Dictionary<string, string> data, ProductStandard product, ValidationBehavior source)
	{
		track_product_purchased(data, product, product.Price, source);
	}

	/// <summary>
	/// Fills the purchase data and sends Spent events. When the product has no premium receipt it
	/// sends one event for the price; otherwise it sends one event per receipt entry. Every event
	/// uses the same dictionary.
	/// </summary>
	private static void track_product_purchased(Dictionary<string, string> data, ProductStandard product, CurrencyDelta price, ValidationBehavior source)
	{
		if (data == null || product == null || price == null || source == null)
		{
			return;
		}

		data[DATA_KEY_PRICE]            = StringHelper.to_metric(price.Amount);
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE[product.ProductType];
		data[DATA_KEY_SOURCE]           = source.ClassName;
		append_game_snapshot(data);
		append_progression_data(data);
		append_ui_data(data);

		List<CurrencyDelta>     rewards = product.CurrencyPremiumReceipt;
		if (ZooHelper.is_null_empty(rewards))
		{
			CurrencyDelta   reward  = price;
			// The event subtype is the currency's cached name, and the amount is the price in that
			// currency.
			track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[reward.CurrencyType], data, reward.Amount));
			return;
		}

		// With several receipt entries, each one becomes its own Spent event under its own
		// currency name and amount.
		for (int i = 0; i < rewards.Count; ++i)
		{
			CurrencyDelta reward = rewards[i];
			track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[reward.CurrencyType], data, reward.Amount));
		}
	}

	/// <summary>
	/// Standard-currency products send exactly one Spent event for their price, tagged with the
	/// active lineage.
	/// </summary>
	private static void track_product_purchased(ProductStandardCurrency product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_LINEAGE_TYPE]     = EnumCache.LINEAGE_TYPE[LineageManager.ActiveLineageType];
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE[product.ProductType];
		data[DATA_KEY_SOURCE]           = source.ClassName;
		append_game_snapshot(data);
		append_progression_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_SPENT, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[product.Price.CurrencyType], data, product.Price.Amount));
	}

	/// <summary>
	/// Sends an incentivized event for Tapjoy offerwall points with the amount plus festival and
	/// tournament state.
	/// </summary>
	private static void track_tapjoy_points_awarded(int points)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_AMOUNT] = points.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_NUM_TAPJOY_POINTS, SUBTYPE_INCENTIVIZED, data));
	}

	/// <summary>
	/// Sends a video-completed event with the points earned and the class name of whichever UI
	/// requested the incentive, or an empty string when none did.
	/// </summary>
	private static void track_video_points_awarded(int points)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_AMOUNT]  = points.ToString();
		data[DATA_KEY_SOURCE]= UIManager.IncentRequester != null ? UIManager.IncentRequester.ClassName : string.Empty;
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_VIDEO_COMPLETED, SUBTYPE_INCENTIVIZED, data));
	}

	//Event Handlers are listed here:
	private static IEnumerator heartbeat_coroutine()
	{
		// Created once and reused by every heartbeat, so keys written by an earlier heartbeat stay
		// in it and same-named keys are overwritten.
		Dictionary<string, string> data             = new Dictionary<string, string>();
		const bool                 is_infinite      = true;

		while (is_infinite)
		{
			yield return WAIT_FOR_HEARTBEAT;

			// Paused polls skip the subtraction, so time spent paused does not count toward the
			// next heartbeat.
			if (Main.IsPaused)
			{
				continue;
			}

			HeartbeatSecondsRemaining -= HEARTBEAT_POLL_RATE;
			if (HeartbeatSecondsRemaining > 0f)
			{
				continue;
			}
			// Reset to the full interval before sending, so the next heartbeat is a whole interval
			// away even if sending takes time.
			HeartbeatSecondsRemaining = HEARTBEAT_RATE;

			append_game_snapshot(data);
			append_progression_data(data);
			track_event(new MetricEventData(DATA_KEY_HEARTBEAT, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, data));

			// Forces a full garbage collection after each heartbeat is sent.
			System.GC.Collect();
		}

		s_coroutine_heartbeat = null;
	}

	/// <summary>
	/// Clears the handle before flushing, so a habitat change raised during the flush schedules a
	/// new delayed call rather than being lost.
	/// </summary>
	private static void on_wait_to_track_animal_habitat_change()
	{
		s_wait_to_track_animal_habitat_change = null;
		track_animal_habitat_changed();
	}

	/// <summary>
	/// Tracks an achievement claim, with the claimed tier passed as the event's numeric value.
	/// </summary>
	private static void on_achievement_claimed_listener(Achievement achievement, int tier)
	{
		if (achievement == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_UNIQUE_ID]    = achievement.UniqueID;

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, SUBTYPE_ACHIEVEMENTS, data, tier));
	}

	/// <summary>
	/// Tracks a completed achievement tier with progression data attached and the tier as the
	/// numeric value.
	/// </summary>
	private static void on_achievement_tier_complete_listener(Achievement achievement, int tier)
	{
		if (achievement == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_UNIQUE_ID]    = achievement.UniqueID;
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_COMPLETED, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, SUBTYPE_ACHIEVEMENTS, data, tier));
	}

	/// <summary>
	/// Reports how many friends were invited. A null or empty friend list sends nothing.
	/// </summary>
	private static void on_app_invite_completed_listener(List<string> friends, string id)
	{
		if (ZooHelper.is_null_empty(friends))
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = friends.Count.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_INVITES_SENT, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Same as the invite listener, but records sent app requests.
	/// </summary>
	private static void on_app_request_completed_listener(List<string> friends, string id)
	{
		if (ZooHelper.is_null_empty(friends))
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = friends.Count.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_REQUEST_SENT, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Refreshes the animal-related globals, then tracks the acquisition with the running total as
	/// the event value. It also fires a milestone when that total is 3, 4, 5, 20 or 30.
	/// </summary>
	private static void on_animal_acquired_listener(Animal animal)
	{
		if (animal == null)
		{
			return;
		}

		refresh_global_event_data_highest_animal_level_reached();
		refresh_global_event_data_num_animals_acquired();
		// Only an animal from the tutorial updates the tutorial-animal global value.
		if (animal.AnimalSource == AnimalSource.Tutorial)
		{
			refresh_global_event_data_tutorial_animal_type();
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_animal_data(data, animal);
		append_game_snapshot(data);

		int num_animals_acquired = Statistics.get_num_animals_acquired();
		switch (num_animals_acquired)
		{
		case 3:
		case 4:
		case 5:
		case 20:
		case 30:
			// The count is padded to two digits, so the third animal produces AnimalsAcquired_03.
			send_cpe_event(string.Format(CPE_EVENT_ANIMALS_ACQUIRED, num_animals_acquired.ToString("00")));
			break;
		}
		track_event(new MetricEventData(DATA_KEY_ACQUIRED, SUBTYPE_GAMEPLAY, SUBTYPE_ANIMAL, data, num_animals_acquired));
	}

	/// <summary>
	/// Tracks an animal donation, recording the Perk currency received under the Perk currency's
	/// cached name.
	/// </summary>
	private static void on_animal_donation_listener(Animal animal, CurrencyDelta currency_delta)
	{
		if (animal == null)
		{
			return;
		}

		double amount = 0.0;
		// Only a delta in Perk currency counts; a missing or other-currency delta is reported as
		// 0.
		if (currency_delta != null &&
			currency_delta.CurrencyType == CurrencyType.Perk)
		{
			amount = currency_delta.Amount;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[EnumCache.CURRENCY_TYPE[CurrencyType.Perk]]    = amount.ToString();
		append_game_snapshot(data);
		append_animal_data(data, animal);
		track_event(new MetricEventData(DATA_KEY_DONATED, SUBTYPE_GAMEPLAY, SUBTYPE_ANIMAL, data));
	}

	/// <summary>
	/// Tracks marking an animal as favorite, with the animal's current details.
	/// </summary>
	private static void on_animal_favorite_listener(Animal animal)
	{
		if (animal == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_animal_data(data, animal);
		track_event(new MetricEventData(DATA_KEY_FAVORITE_ANIMAL, SUBTYPE_GAMEPLAY, SUBTYPE_COLLECTION, data));
	}

	/// <summary>
	/// Buffers habitat changes and sends them after a short delay. An animal already pending is
	/// ignored, so if it moves twice before the flush, the event shows the first previous habitat
	/// and the habitat at flush time.
	/// </summary>
	private static void on_animal_habitat_changed_listener(Animal animal, HabitatType habitat_type_previous, HabitatType habitat_type_new)
	{
		if (animal == null)
		{
			return;
		}

		if (s_pending_animals.Contains(animal))
		{
			return;
		}

		s_pending_animals.Add(animal);
		s_pending_habitat_types.Add(habitat_type_previous);
		// Schedules the flush through wait_to_call with a delay of 1f, using the shared handle.
		wait_to_call(on_wait_to_track_animal_habitat_change, ref s_wait_to_track_animal_habitat_change, 1f);
	}

	/// <summary>
	/// Tracks an animal level-up caused by a candy; nothing is sent unless both the animal and the
	/// candy are present.
	/// </summary>
	private static void on_animal_level_changed_listener(AnimalLevelDelta animal_level_data)
	{
		if (animal_level_data == null)
		{
			return;
		}

		Animal animal   = animal_level_data.Animal;
		Candy  candy    = animal_level_data.Candy;
		int    level_new = animal_level_data.LevelNew;
		int    level_previous = animal_level_data.LevelPrevious;

		if (animal == null ||
			candy == null)
		{
			return;
		}

		refresh_global_event_data_highest_animal_level_reached();

		Dictionary<string, string> data = new Dictionary<string, string>();
		// Value is the number of levels gained, so going from level 4 to 6 records 2.
		data[DATA_KEY_VALUE]  = (level_new - level_previous).ToString();
		append_animal_data(data, animal);
		append_candy_data(data, candy);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_ANIMAL_LEVEL_UP, SUBTYPE_GAMEPLAY, SUBTYPE_ANIMAL, data));
	}

	/// <summary>
	/// Tracks a rename with the old name, the new name and the animal's total rename count.
	/// </summary>
	private static void on_animal_name_changed_listener(Animal animal, string name_previous, string name_new)
	{
		if (animal == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_NUM_NAME_CHANGES]   = animal.NumNameChanges.ToString();
		data[DATA_KEY_VALUE_NEW]          = name_new;
		data[DATA_KEY_VALUE_PREVIOUS]     = name_previous;

		append_animal_data(data, animal);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_NAME_CHANGED, SUBTYPE_GAMEPLAY, SUBTYPE_ANIMAL, data));
	}

	/// <summary>
	/// Tracks opening a candy box on the board, with how it was opened, the resulting candy and the
	/// quick-buy level.
	/// </summary>
	private static void on_candy_box_opened_listener(BoardSocket socket, CandyBox candy_box, Candy candy, OpenType open_type)
	{
		if (socket == null || candy_box == null || candy == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_OPEN_TYPE] = EnumCache.OPEN_TYPE[open_type];
		append_candy_data(data, candy);
		append_quick_buy_data(data);
		track_event(new MetricEventData(DATA_KEY_OPENED, SUBTYPE_GAMEPLAY, SUBTYPE_CANDY, data));
	}

	/// <summary>
	/// Only merges that reach a new highest candy level are tracked; all other merges are ignored.
	/// </summary>
	private static void on_candy_merged_listener(CandyMergeData event_data)
	{
		if (!event_data.IsNewLevelReached)
		{
			return;
		}

		refresh_global_event_data_highest_candy_level_reached();

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_candy_data(data, event_data.CandyNew);
		append_game_snapshot(data);
		append_merge_combo_bonus(data);
		append_quick_buy_data(data);
		track_event(new MetricEventData(DATA_KEY_HIGHEST_LEVEL_REACHED_CANDY, SUBTYPE_GAMEPLAY, SUBTYPE_CANDY, data));
	}

	/// <summary>
	/// Tracks opening an egg box, with how it was opened, the resulting egg and the quick-buy
	/// level.
	/// </summary>
	private static void on_egg_box_opened_listener(BoardSocket socket, EggBox egg_box, Egg egg, OpenType open_type)
	{
		if (socket == null || egg_box == null || egg == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_OPEN_TYPE] = EnumCache.OPEN_TYPE[open_type];
		append_egg_data(data, egg);
		append_quick_buy_data(data);
		track_event(new MetricEventData(DATA_KEY_OPENED, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks the end of a merge combo with its length, highest level, bonus, the level of the last
	/// merged candy and the quick-buy level.
	/// </summary>
	private static void on_merge_combo_ended_listener(BoardSocket socket, int length, double bonus, int highest_level)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_MERGE_COMBO_LENGTH]     = length.ToString();
		data[DATA_KEY_MERGE_COMBO_HIGHEST_LEVEL]   = highest_level.ToString();
		append_candy_data(data, BoardManager.CandyLevelLastMerge);
		append_merge_combo_bonus(data, bonus);
		append_quick_buy_data(data);
		track_event(new MetricEventData(DATA_KEY_MERGE_COMBO_COMPLETED, SUBTYPE_GAMEPLAY, SUBTYPE_CANDY, data));
	}

	/// <summary>
	/// Tracks currency earned from any real source; the Debug and UnitTest sources and a null
	/// currency are ignored.
	/// </summary>
	private static void on_currency_added_listener(Currency currency, double delta, CurrencySource source)
	{
		if (currency == null ||
				source == CurrencySource.Debug ||
				source == CurrencySource.UnitTest)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]                           = EnumCache.CURRENCY_SOURCE[source];
		// While the premium cheater flag is set, each premium gain also sends that flag as a user
		// attribute to ABTestManager.
		if (currency.IsCurrencyPremium && CurrencyManager.IsCurrencyPremiumCheater)
		{
			Dictionary<string, object> user_attributes = new Dictionary<string, object> { { DATA_KEY_CURRENCY_PREMIUM_CHEATER, BOOL_NAME[CurrencyManager.IsCurrencyPremiumCheater] } };
			Singleton<ABTestManager>.Instance.set_user_attributes(user_attributes);
		}
		if (currency.IsQuest)
		{
			data[DATA_KEY_QUEST_TIER_RARE]  = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		}
		if (currency.CurrencyType == CurrencyType.VIP)
		{
			data[DATA_KEY_SECONDS_REMAINING]     = StringHelper.to_metric(VIPManager.SecondsRemaining);
			data[DATA_KEY_VIP_LEVEL]      = VIPManager.Level.ToString();
		}
		append_game_snapshot(data);
		append_progression_data(data);
		append_ui_data(data);

		// The amount is the absolute value of the delta, so a delta of -50 is reported as 50.
		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[currency.CurrencyType], data, Math.Abs(delta)));
	}

	/// <summary>
	/// Refreshes the global values of Perk and Premium only, since setup_global_data seeds globals
	/// for just these two currencies.
	/// </summary>
	private static void on_currency_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		CurrencyType    currency_type   = currency.CurrencyType;
		switch (currency_type)
		{
		case CurrencyType.Perk:
		case CurrencyType.Premium:
			refresh_global_event_data(currency_type);
			break;
		default:
			// Do Nothing.
			break;
		}
	}

	/// <summary>
	/// Tracks a collected daily gift, with the streak length, the calendar day, the reward id and
	/// the reward tier.
	/// </summary>
	private static void on_daily_gift_collected_listener(RewardBase reward)
	{
		if (reward == null)
		{
			return;
		}

		// The streak count is one-based and the day lookups are zero-based, so the third gift
		// reads day index 2.
		int    day = Statistics.NumRewardCratesDailyGift - 1;

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_CONSECUTIVE_DAYS] = Statistics.NumRewardCratesDailyGift.ToString();
		data[DATA_KEY_DAY_NUMBER]       = DailyGiftManager.get_day(day).ToString();
		data[DATA_KEY_REWARD_ID]        = get_reward_id(reward);
		data[DATA_KEY_REWARD_TIER_TYPE]   = EnumCache.TIER_TYPE[DailyGiftManager.get_tier_type(day)];

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_DAILY_GIFT, data));
	}

	/// <summary>
	/// Tracks an egg being accelerated, with egg details and the game snapshot.
	/// </summary>
	private static void on_egg_accelerated_listener(Egg egg)
	{
		if (egg == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_egg_data(data, egg);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_ACCELERATED, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks an egg donation, with egg details and the game snapshot.
	/// </summary>
	private static void on_egg_donation_listener(Egg egg)
	{
		if (egg == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_game_snapshot(data);
		append_egg_data(data, egg);
		track_event(new MetricEventData(DATA_KEY_DONATED, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks an egg moved to another habitat; the egg data shows the habitat the egg is in now.
	/// </summary>
	private static void on_egg_habitat_changed_listener(Egg egg)
	{
		if (egg == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_egg_data(data, egg);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_HABITAT_CHANGED, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks an egg starting incubation, with egg details and the game snapshot.
	/// </summary>
	private static void on_egg_incubation_listener(Egg egg)
	{
		if (egg == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_egg_data(data, egg);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_INCUBATION, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks a hatch with both egg and animal. The animal goes under its own key as nested JSON,
	/// so its fields do not overwrite the egg's animal type, habitat and source.
	/// </summary>
	private static void on_egg_hatched_listener(Egg egg, Animal animal)
	{
		if (egg == null || animal == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_ACCELERATION_TYPE]= EnumCache.ACCELERATION_TYPE[egg.AccelerationType];
		data[DATA_KEY_ANIMAL]           = Metrics.object_to_formatted_json_string(build_animal_data(animal), string.Empty);
		append_egg_data(data, egg);
		append_game_snapshot(data);

		track_event(new MetricEventData(DATA_KEY_HATCHED, SUBTYPE_GAMEPLAY, SUBTYPE_EGG, data));
	}

	/// <summary>
	/// Tracks a completed Facebook login with an empty detail dictionary.
	/// </summary>
	private static void on_facebook_login_complete_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		track_event(new MetricEventData(DATA_KEY_LOGIN_COMPLETE, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Tracks a completed Facebook logout with an empty detail dictionary.
	/// </summary>
	private static void on_facebook_logout_complete_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		track_event(new MetricEventData(DATA_KEY_LOGOUT_COMPLETE, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// Tracks how many Facebook requests were accepted, with festival and tournament state.
	/// </summary>
	private static void on_facebook_requests_accepted_listener(int count)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_AMOUNT] = count.ToString();
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_REQUEST_ACCEPTED, SUBTYPE_FACEBOOK, data));
	}

	/// <summary>
	/// The subtype is Game Center on iOS and Google Play Games on every other platform.
	/// </summary>
	private static void on_game_social_login_complete_listener()
	{
		track_event(new MetricEventData(DATA_KEY_SIGNED_IN, SUBTYPE_GAMEPLAY, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES));
	}

	private static void on_game_social_logout_complete_listener()
	{
		track_event(new MetricEventData(DATA_KEY_SIGNED_OUT, SUBTYPE_GAMEPLAY, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES));
	}

	/// <summary>
	/// Tracks a batch of local notifications as one event whose Name is a comma-separated list of
	/// their types in order. A null or empty list sends nothing.
	/// </summary>
	private static void on_game_notifications_processed_listener(List<NotificationBase> notifications)
	{
		if (notifications == null || notifications.Count < 1)
		{
			return;
		}

		StringBuilder sb = new StringBuilder(128);
		sb.Append(EnumCache.NOTIFICATION_TYPE[notifications[0].NotificationType]);
		for (int i = 1; i < notifications.Count; ++i)
		{
			sb.Append(',')
			  .Append(EnumCache.NOTIFICATION_TYPE[notifications[i].NotificationType]);
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_NAME] = sb.ToString();

		track_event(new MetricEventData(DATA_KEY_SENT, SUBTYPE_NOTIFICATION, SUBTYPE_LOCAL, data));
	}

	/// <summary>
	/// Refreshes the unlocked-habitat count and fires a milestone whose id holds the habitat's
	/// number without padding.
	/// </summary>
	private static void on_habitat_unlocked_listener(HabitatType habitat_type)
	{
		refresh_global_event_data_num_habitats_unlocked();

		send_cpe_event(string.Format(CPE_EVENT_HABITAT_UNLOCKED, LineageManager.get_id_number(habitat_type)));
	}

	/// <summary>
	/// Handles granted ad rewards. A zero or negative amount is ignored. Offerwall rewards are
	/// routed by provider name, and any other reward counts as a video.
	/// </summary>
	private static void on_incentivized_award_points_listener(ref RewardInfo info)
	{
		if (info.m_reward_amount > 0)
		{
			refresh_global_event_data_video();
			if (info.m_is_offerwall)
			{
				// Substring match on the provider name: names containing Tapjoy or IronSource are
				// tracked, and offerwall rewards from any other provider send nothing.
				if (info.m_provider_name.Contains(SUBTYPE_TAPJOY))
				{
					track_tapjoy_points_awarded(info.m_reward_amount);
				}
				else if (info.m_provider_name.Contains(SUBTYPE_IRON_SOURCE))
				{
					track_iron_source_points_awarded(info.m_reward_amount);
				}
			}
			else
			{
				track_video_points_awarded(info.m_reward_amount);
			}
		}
	}

	/// <summary>
	/// Tracks an incentivized ad being dismissed, with the subtype taken from the last incentive
	/// type; an unlisted type leaves the subtype empty.
	/// </summary>
	private static void on_incentivized_dismissed_listener(string placement_alias, string placement_id)
	{
		string subtype_name = string.Empty;
		switch (IncentivizeManager.LastIncentType)
		{
		case IncentType.IronSource:
			subtype_name = SUBTYPE_IRON_SOURCE;
			break;
		case IncentType.Tapjoy:
			subtype_name = SUBTYPE_TAPJOY;
			break;
		case IncentType.Video:
			subtype_name = SUBTYPE_VIDEO;
			break;
		}
		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, subtype_name));
	}

	/// <summary>
	/// Tracks an internal interstitial being shown, then advances the A/B test state to the
	/// interstitial's identifier.
	/// </summary>
	private static void on_internal_interstitial_show_listener(InternalInterstitial interstitial)
	{
		if (interstitial == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_IDENTIFIER]       = interstitial.Identifier;
		data[DATA_KEY_PLACEMENT]        = interstitial.PlacementID;
		data[DATA_KEY_QUEST_TIER_RARE]    = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];

		// Starter pack interstitials also report which IAP product they offered.
		if (interstitial is InternalInterstitialStarterPack)
		{
			data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE_IAP[StarterPack.ProductType];
		}

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, data));

		Singleton<ABTestManager>.Instance.advance_to_state(interstitial.Identifier);
	}

	/// <summary>
	/// Tracks an IronSource entry point being shown, with the UI class that showed it.
	/// </summary>
	private static void on_iron_source_clicked_listener(UIBase ui_base)
	{
		if (ui_base == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_QUEST_TIER_RARE]    = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		data[DATA_KEY_SOURCE]           = ui_base.ClassName;
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_IRON_SOURCE, data));
	}

	/// <summary>
	/// Tracks an accepted lucky event with its type, tier and whether it was doubled.
	/// </summary>
	private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		if (lucky_event == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_IS_VIDEO]         = BOOL_NAME[lucky_event.IsDoubled];
		data[DATA_KEY_LUCKY_EVENT_TYPE] = EnumCache.LUCKY_EVENT_TYPE[lucky_event.LuckyEventType];
		data[DATA_KEY_TIER_TYPE]        = EnumCache.TIER_TYPE[lucky_event.TierType];

		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_UI, SUBTYPE_LUCKY_EVENT, data));
	}

	/// <summary>
	/// Tracks notifications being switched on or off.
	/// </summary>
	private static void on_main_notifications_changed_listener(bool is_active)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_IS_ACTIVE]    = BOOL_NAME[is_active];
		track_event(new MetricEventData(DATA_KEY_TOGGLED, SUBTYPE_NOTIFICATION, data));
	}

	/// <summary>
	/// Any perk activation or reset only refreshes the global active-perk count; no event is sent.
	/// </summary>
	private static void on_perk_activated_listener(PerkDefinition perk_definition)
	{
		refresh_global_event_data_num_perks_active();
	}

	private static void on_perks_reset_listener()
	{
		refresh_global_event_data_num_perks_active();
	}

	/// <summary>
	/// Updates the global level and the A/B user attribute, tracks the level-up, and fires a
	/// milestone at levels 3, 4, 5, 10 and 25.
	/// </summary>
	private static void on_player_level_changed_listener(int level_previous, int level_new)
	{
		string    level_string = level_new.ToString();
		refresh_global_event_data_player_level(level_string);
		Dictionary<string, object> user_attributes = new Dictionary<string, object> { { DATA_KEY_CURRENT_PLAYER_LEVEL, level_string } };
		Singleton<ABTestManager>.Instance.set_user_attributes(user_attributes);

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_VALUE_PREVIOUS]    = level_previous.ToString();
		data[DATA_KEY_PLAYER_LEVEL]      = level_new.ToString();
		append_game_snapshot(data);
		append_progression_data(data);

		switch (level_new)
		{
		case 3:
		case 4:
		case 5:
		case 10:
		case 25:
			// The level is padded to two digits, so level 10 gives PlayerLevel_10 and level 3
			// gives PlayerLevel_03.
			send_cpe_event(string.Format(CPE_EVENT_PLAYER_LEVEL, level_new.ToString("00")));
			break;
		}

		track_event(new MetricEventData(DATA_KEY_LEVEL_UP, SUBTYPE_GAMEPLAY, SUBTYPE_PROGRESSION, data));
	}

	/// <summary>
	/// Tracks a popup dismissal with show and dismiss sources, time shown and popup-specific
	/// results, then resets the A/B test state with null.
	/// </summary>
	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		if (popup == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_DISMISS_SOURCE]   = EnumCache.UI_SOURCE[popup.DismissSource];
		data[DATA_KEY_POPUP_NAME]       = popup.ClassName;
		data[DATA_KEY_SECONDS_SHOWN]    = StringHelper.to_metric(popup.SecondsShown);
		data[DATA_KEY_SHOW_SOURCE]      = EnumCache.UI_SOURCE[popup.ShowSource];
		data[DATA_KEY_TIME]             = StringHelper.to_metric(popup.TimeDismissed);

		append_popup_dismiss_data(data, popup);

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_POPUP, data));

		// Runs after the event, so the dismissal is tracked before the A/B state changes.
		Singleton<ABTestManager>.Instance.advance_to_state(null);
	}

	/// <summary>
	/// Tracks a tap on the achievements button for the platform's game service, with no detail
	/// data.
	/// </summary>
	private static void on_popup_game_social_achievements_listener()
	{
		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, SUBTYPE_ACHIEVEMENTS, null));
	}

	/// <summary>
	/// Tracks a tap on the leaderboards button for the platform's game service, with no detail
	/// data.
	/// </summary>
	private static void on_popup_game_social_leaderboards_listener()
	{
		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, Platforms.IsiOS ? SUBTYPE_GAME_CENTER : SUBTYPE_GOOGLE_PLAY_GAMES, SUBTYPE_LEADERBOARDS, null));
	}

	/// <summary>
	/// Each rate-us choice sends progression data, and the last rate-us placement alias is passed
	/// as an extra subtype.
	/// </summary>
	private static void on_pupup_rate_us_decline_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_RATE_US_DECLINE, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	private static void on_popup_rate_us_feedback_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_RATE_US_FEEDBACK, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	private static void on_popup_rate_us_rate_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_RATE_US_RATE, SUBTYPE_UI, SUBTYPE_RATE_US, InternalInterstitialRateUs.LastPlacementAlias, data));
	}

	/// <summary>
	/// Tracks a popup being shown, then sets the A/B test state to the popup's class name.
	/// </summary>
	private static void on_popup_show_listener(PopupBase popup)
	{
		if (popup == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_POPUP_NAME]     = popup.ClassName;
		// Seconds since this popup was last dismissed, as reported by the popup.
		data[DATA_KEY_SECONDS_SINCE_LAST] = StringHelper.to_metric(popup.SecondsSinceLastDismissed);
		data[DATA_KEY_SHOW_SOURCE]    = EnumCache.UI_SOURCE[popup.ShowSource];
		data[DATA_KEY_TIME]           = StringHelper.to_metric(popup.TimeShown);

		append_popup_show_data(data, popup);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_POPUP, data));

		Singleton<ABTestManager>.Instance.advance_to_state(popup.ClassName);
	}

	/// <summary>
	/// These product listeners pass straight to the generic purchase tracking, which ignores null
	/// arguments.
	/// </summary>
	private static void on_product_animal_purchased_listener(ProductAnimal product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	private static void on_product_animal_collection_purchased_listener(ProductAnimalCollection product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Tracks a claimed coupon with its type, the IAP product and where the coupon came from.
	/// </summary>
	private static void on_product_coupon_claimed_listener(ProductCurrencyPremium product)
	{
		if (product == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_COUPON_TYPE]      = EnumCache.COUPON_TYPE[ProductCoupon.CouponType];
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE_IAP[product.ProductTypeIAP];
		data[DATA_KEY_SOURCE]           = EnumCache.COUPON_SOURCE[ProductCoupon.CouponSource];
		append_progression_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_COUPON, data));
	}

	private static void on_product_currency_perk_exchange_purchased_listener(ProductCurrencyPerkExchange product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	private static void on_product_currency_perk_purchased_listener(ProductCurrencyPerk product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Tracks a premium IAP as earned PremiumIAP currency. The value is the premium amount that
	/// get_amount returns with both of its flags set to true.
	/// </summary>
	private static void on_product_currency_premium_purchased_listener(ProductCurrencyPremium product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]           = source.ClassName;
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE_IAP[product.ProductTypeIAP];
		data[DATA_KEY_IS_SALE]          = BOOL_NAME[CurrencyPremiumSale.IsAvailable];
		double premium_amount = product.get_amount(CurrencyType.Premium, true, true);

		append_festival_data(data);
		append_game_snapshot(data);
		append_progression_data(data);
		append_tournament_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[CurrencyType.PremiumIAP], data, premium_amount));
	}

	private static void on_product_currency_soft_purchased_listener(ProductCurrencySoft product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	private static void on_product_currency_soft_exchange_purchased_listener(ProductCurrencySoftExchange product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Adds the accelerated egg's details before the generic purchase data is filled in.
	/// </summary>
	private static void on_product_egg_accelerate_purchased_listener(ProductEggAccelerate product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_egg_data(data, product.Egg);
		track_product_purchased(data, product, source);
	}

	/// <summary>
	/// Seeds the dictionary with the crate's tier before handing it to the generic purchase
	/// tracking.
	/// </summary>
	private static void on_product_festival_crate_purchased_listener(ProductFestivalCrate product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		track_product_purchased(new Dictionary<string, string>{ { DATA_KEY_TIER_TYPE, EnumCache.TIER_TYPE[product.TierType] } }, product, source);
	}

	private static void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Tracks a gacha spin. Paid spins also send Spent events priced for the chosen purchase type;
	/// free spins skip them.
	/// </summary>
	private static void on_product_gacha_purchased_listener(ProductGacha product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_PURCHASE_TYPE]    = EnumCache.PURCHASE_TYPE[product.PurchaseType];
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE[product.ProductType];

		if (product.PurchaseType != PurchaseType.Free)
		{
			track_product_purchased(data, product, product.get_price(product.PurchaseType), source);
		}
		// The Spin event reuses the same dictionary, so for paid spins it also carries the
		// purchase, snapshot and UI fields. append_animal_data replaces Source with the awarded
		// animal's source.
		append_animal_data(data, AnimalGachaManager.AwardedAnimal);
		track_event(new MetricEventData(DATA_KEY_SPIN, SUBTYPE_GAMEPLAY, SUBTYPE_GACHA, data));
	}

	/// <summary>
	/// Seeds the dictionary with the purchased habitat's number and type.
	/// </summary>
	private static void on_product_habitat_purchased_listener(ProductHabitat product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		HabitatType habitat_type = product.HabitatType;
		track_product_purchased(new Dictionary<string, string>{ { DATA_KEY_HABITAT_NUMBER, LineageManager.get_id_number(habitat_type).ToString() }, { DATA_KEY_HABITAT_TYPE, EnumCache.HABITAT_TYPE[habitat_type]} }, product, source);
	}

	/// <summary>
	/// Seeds the dictionary with the habitat whose socket was bought.
	/// </summary>
	private static void on_product_habitat_socket_purchased_listener(ProductHabitatSocket product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		HabitatType habitat_type = product.HabitatType;
		track_product_purchased(new Dictionary<string, string>{ { DATA_KEY_HABITAT_NUMBER, LineageManager.get_id_number(habitat_type).ToString() }, { DATA_KEY_HABITAT_TYPE, EnumCache.HABITAT_TYPE[habitat_type] } }, product, source);
	}

	/// <summary>
	/// Seeds the dictionary with the purchased perk's type.
	/// </summary>
	private static void on_product_perk_purchased_listener(ProductPerk product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		track_product_purchased(new Dictionary<string, string>{ { DATA_KEY_PERK_TYPE, EnumCache.PERK_TYPE[product.PerkType] } }, product, source);
	}

	private static void on_product_profit_multiplier_purchased_listener(ProductProfitMultiplier product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Seeds the dictionary with the crate's tier type.
	/// </summary>
	private static void on_product_reward_crate_purchased_listener(ProductRewardCrate product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}
		track_product_purchased(new Dictionary<string, string>{ { DATA_KEY_TIER_TYPE, EnumCache.TIER_TYPE[product.TierType] } }, product, source);
	}

	/// <summary>
	/// Handled like a premium IAP: tracked as earned PremiumIAP currency with the product's premium
	/// amount.
	/// </summary>
	private static void on_product_subscription_purchased_listener(ProductSubscription product, ValidationBehavior source)
	{
		if (product == null || source == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]           = source.ClassName;
		data[DATA_KEY_PRODUCT_TYPE]     = EnumCache.PRODUCT_TYPE_IAP[product.ProductTypeIAP];
		data[DATA_KEY_IS_SALE]          = BOOL_NAME[CurrencyPremiumSale.IsAvailable];
		double premium_amount = product.get_amount(CurrencyType.Premium, true, true);

		append_festival_data(data);
		append_game_snapshot(data);
		append_progression_data(data);
		append_tournament_data(data);
		append_ui_data(data);

		track_event(new MetricEventData(DATA_KEY_EARNED, SUBTYPE_CURRENCY, EnumCache.CURRENCY_TYPE[CurrencyType.PremiumIAP], data, premium_amount));
	}

	private static void on_product_token_gacha_purchased_listener(ProductTokenGacha product, ValidationBehavior source)
	{
		track_product_purchased(product, source);
	}

	/// <summary>
	/// Tracks activation of a profit boost and its source. Nothing is sent when the profit boost
	/// statistic equals exactly 1.
	/// </summary>
	private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
	{
		if (Statistics.get_num_profit_boost() == 1)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]           = EnumCache.PROFIT_BOOST_SOURCE[source];
		track_event(new MetricEventData(DATA_KEY_ACTIVATED, SUBTYPE_GAMEPLAY, SUBTYPE_PROFIT_BOOST, data));
	}

	/// <summary>
	/// Tracks a received push notification by type; the churn incentive type also records the
	/// Premium currency as its reward.
	/// </summary>
	private static void on_push_notification_processed_listener(PushNotificationType push_notification_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_NAME]     = EnumCache.PUSH_NOTIFICATION_TYPE[push_notification_type];
		switch (push_notification_type)
		{
		case PushNotificationType.ChurnIncentivized:
			data[DATA_KEY_REWARD_ID]    = EnumCache.CURRENCY_TYPE[CurrencyType.Premium];
			break;
		default:
			break;
		}
		track_event(new MetricEventData(DATA_KEY_RECEIVED, SUBTYPE_NOTIFICATION, SUBTYPE_PUSH, data));
	}

	/// <summary>
	/// Tracks a completed quest with its category, completion type, tiers, definition id and how
	/// far the quest point bar has filled.
	/// </summary>
	private static void on_quest_complete_listener(Quest quest)
	{
		if (quest == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_CATEGORY]                 = EnumCache.QUEST_CATEGORY[quest.QuestCategory];
		data[DATA_KEY_COMPLETION_TYPE]          = EnumCache.QUEST_COMPLETION_TYPE[quest.QuestCompletionType];
		data[DATA_KEY_QUEST_TIER_RARE]          = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		data[DATA_KEY_QUEST_TYPE]               = EnumCache.QUEST_TYPE[quest.QuestType];
		data[DATA_KEY_REWARD_TIER_TYPE]           = EnumCache.TIER_TYPE[QuestManager.TierTypeReward];
		data[DATA_KEY_UNIQUE_ID]                = quest.DefinitionID;

		// The divisor is at least 1, so a requirement of zero cannot divide by zero; 30 points of
		// 120 required gives 0.25.
		double quest_percent                    = CurrencyManager.get_amount_for_metrics(CurrencyType.QuestPoint) / Math.Max(1, QuestManager.get_quest_points_required());
		// Formats the ratio as a percentage with zero decimal places.
		data[DATA_KEY_STATUS]                   = StringHelper.build_percent(quest_percent, 0);

		track_event(new MetricEventData(DATA_KEY_QUEST_COMPLETED, SUBTYPE_GAMEPLAY, SUBTYPE_QUEST, data));
	}

	/// <summary>
	/// Tracks a sold candy, with the sale amount as the event value and the current combo bonus
	/// attached.
	/// </summary>
	private static void on_candy_sold_listener(Candy candy, CurrencyDelta delta)
	{
		if (candy == null || delta == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		append_candy_data(data, candy);
		append_merge_combo_bonus(data);
		track_event(new MetricEventData(DATA_KEY_SOLD, SUBTYPE_GAMEPLAY, SUBTYPE_CANDY, data, delta.Amount));
	}

	/// <summary>
	/// Tracks a change of the quick-buy level, recording only the selected definition's level.
	/// </summary>
	private static void on_quick_buy_selected_level_changed_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		append_candy_data(data, CandyManager.QuickBuySelectedDefinition);
		append_game_snapshot(data);
		track_event(new MetricEventData(DATA_KEY_SET_QUICK_BUY, SUBTYPE_GAMEPLAY, SUBTYPE_CANDY, data));
	}

	/// <summary>
	/// Tracks a claimed reward with its tier and id. Festival, fortune wheel, currency and candy
	/// rewards add their own fields, and the subtype is the reward source's name.
	/// </summary>
	private static void on_reward_claim_listener(RewardBase reward)
	{
		if (reward == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_REWARD_TIER_TYPE]      = EnumCache.TIER_TYPE[reward.TierType];
		data[DATA_KEY_REWARD_ID]        = get_reward_id(reward);

		if (EnumHelper.is_festival(reward.RewardSource))
		{
			float   objective   = -1f;
			double  requirement = FestivalManager.get_currency_festival_required(reward, out objective);
			// -1 is a sentinel for no objective; festival fields are written only when
			// get_currency_festival_required sets a real value.
			if (objective != -1f)
			{
				data[DATA_KEY_REQUIREMENT]    = StringHelper.to_metric(requirement);
				// The #.0 format drops a leading zero and keeps one decimal, so 0.5 becomes .5 and
				// 3 becomes 3.0.
				data[DATA_KEY_OBJECTIVE]     = objective.ToString("#.0");
			}
		}

		if (reward.RewardSource == RewardSource.FortuneWheel)
		{
			data[DATA_KEY_SECTION]   = FortuneWheelManager.IndexOfReward.ToString();
		}

		// A currency reward and a candy reward each write Amount; any other reward type leaves it
		// unset.
		RewardCurrency reward_currency = reward as RewardCurrency;
		if (reward_currency != null)
		{
			data[DATA_KEY_CURRENCY_TYPE] = EnumCache.CURRENCY_TYPE[reward_currency.CurrencyType];
			data[DATA_KEY_AMOUNT] = StringHelper.to_metric(reward_currency.CurrencyDelta.Amount);
		}

		RewardCandy reward_candy = reward as RewardCandy;
		if (reward_candy != null)
		{
			append_candy_data(data, reward_candy.Definition);
			data[DATA_KEY_AMOUNT] = reward_candy.Amount.ToString();
		}

		track_event(new MetricEventData(DATA_KEY_REWARD_CLAIMED, SUBTYPE_GAMEPLAY, EnumCache.REWARD_SOURCE[reward.RewardSource], data));
	}

	/// <summary>
	/// Tracks a tap on the watch-video button for a reward.
	/// </summary>
	private static void on_watch_video_click_listener(RewardBase reward)
	{
		if (reward == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_REWARD_ID]    = get_reward_id(reward);
		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, SUBTYPE_REWARD, data));
	}

	/// <summary>
	/// Tracks a screen dismissal with sources, time shown and shop details, then resets the A/B
	/// test state with null.
	/// </summary>
	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (screen == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_DISMISS_SOURCE]   = EnumCache.UI_SOURCE[screen.DismissSource];
		data[DATA_KEY_SECONDS_SHOWN]    = StringHelper.to_metric(screen.SecondsShown);
		data[DATA_KEY_SCREEN_NAME]      = screen.ClassName;
		data[DATA_KEY_SHOW_SOURCE]      = EnumCache.UI_SOURCE[screen.ShowSource];
		data[DATA_KEY_TIME]             = StringHelper.to_metric(screen.TimeDismissed);

		append_screen_dismiss_data(data, screen);

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_SCREEN, data));

		Singleton<ABTestManager>.Instance.advance_to_state(null);
	}

	/// <summary>
	/// Tracks a tap on the fortune wheel's spin button.
	/// </summary>
	private static void on_screen_fortune_wheel_spin_click_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_SPIN]         = BOOL_NAME[true];

		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, SUBTYPE_FORTUNE_WHEEL, data));
	}

	/// <summary>
	/// Tracks a shop hyperlink tap, storing the link's variant name under the product type key.
	/// </summary>
	private static void on_screen_shop_hyperlink_listener(string variant_name)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_PRODUCT_TYPE]     = variant_name;

		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, SUBTYPE_SHOP, data));
	}

	/// <summary>
	/// Tracks a change of the animal collection's sort order.
	/// </summary>
	private static void on_screen_animal_collection_sort_listener(AnimalSortType animal_sort_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_ANIMAL_SORT_TYPE]    = EnumCache.ANIMAL_SORT_TYPE[animal_sort_type];
		track_event(new MetricEventData(DATA_KEY_SORT, SUBTYPE_GAMEPLAY, SUBTYPE_COLLECTION, data));
	}

	/// <summary>
	/// Tracks a collection search with the text exactly as the player entered it.
	/// </summary>
	private static void on_screen_animal_collection_search_listener(string text)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SEARCH_TEXT]    = text;
		track_event(new MetricEventData(DATA_KEY_SEARCH, SUBTYPE_GAMEPLAY, SUBTYPE_COLLECTION, data));
	}

	/// <summary>
	/// Tracks a screen being shown with screen-specific context, then sets the A/B test state to
	/// the screen's class name.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SCREEN_NAME]    = screen.ClassName;
		data[DATA_KEY_SECONDS_SINCE_LAST] = StringHelper.to_metric(screen.SecondsSinceLastDismissed);
		data[DATA_KEY_SHOW_SOURCE]    = EnumCache.UI_SOURCE[screen.ShowSource];
		data[DATA_KEY_TIME]           = StringHelper.to_metric(screen.TimeShown);

		append_screen_show_data(data, screen);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_SCREEN, data));

		Singleton<ABTestManager>.Instance.advance_to_state(screen.ClassName);
	}

	/// <summary>
	/// Tracks a Tapjoy entry point being shown, with the UI class that showed it.
	/// </summary>
	private static void on_tapjoy_clicked_listener(UIBase ui_base)
	{
		if (ui_base == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]           = ui_base.ClassName;
		data[DATA_KEY_QUEST_TIER_RARE]    = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_TAPJOY, data));
	}

	/// <summary>
	/// Starts from an empty dictionary; the shared toast handler fills the rest.
	/// </summary>
	private static void on_toast_tweens_show_listener(ToastBase toast)
	{
		if (toast == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		on_toast_listener(data, toast, DATA_KEY_DISPLAYED);
	}

	/// <summary>
	/// Seeds the dismiss source before handing off to the shared toast handler.
	/// </summary>
	private static void on_toast_tweens_dismiss_listener(ToastBase toast)
	{
		if (toast == null)
		{
			return;
		}

		on_toast_listener(new Dictionary<string, string> { { DATA_KEY_DISMISS_SOURCE, EnumCache.UI_SOURCE[toast.DismissSource] } }, toast, DATA_KEY_DISMISSED);
	}

	/// <summary>
	/// Shared toast tracking: records class and priority, and adds festival or tournament state for
	/// their timer and reward toasts. Shop offer, pack status and cross-promo toasts use the Promo
	/// subtype; all others use Gameplay.
	/// </summary>
	private static void on_toast_listener(Dictionary<string, string> data, ToastBase toast, string event_name)
	{
		data[DATA_KEY_SOURCE]   = toast.ClassName;
		data[DATA_KEY_PRIORITY] = toast.Priority.ToString();

		if (toast is ToastFestivalReward ||
			toast is ToastFestivalTimer)
		{
			append_festival_data(data);
		}
		else if (toast is ToastTournamentTimer)
		{
			append_tournament_data(data);
		}

		string subtype_name = toast is ToastShopOffer ||
								toast is ToastShopPackStatus ||
								toast is ToastCrossPromo ? SUBTYPE_PROMO : SUBTYPE_GAMEPLAY;
		track_event(new MetricEventData(event_name, SUBTYPE_UI, SUBTYPE_TOAST, subtype_name, data));
	}

	/// <summary>
	/// Tracks tournament enrollment with the current league's id, the reward count and the
	/// tournament state.
	/// </summary>
	private static void on_tournament_enroll_listener()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_LEAGUE]   = TournamentManager.CurrentLeague.UniqueID;
		data[DATA_KEY_NUM_TOURNAMENT_REWARDS]   = Statistics.NumTournamentRewards.ToString();
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_ENROLLED, SUBTYPE_GAMEPLAY, SUBTYPE_TOURNAMENT, data));
	}

	/// <summary>
	/// Tracks a claimed tournament reward with the current league id and percentile.
	/// </summary>
	private static void on_tournament_reward_claim_listener(TournamentReward tournament_reward)
	{
		if (tournament_reward == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();

		data[DATA_KEY_LEAGUE]   = TournamentManager.CurrentLeague.UniqueID;
		data[DATA_KEY_PERCENTILE]   = EnumCache.PERCENTILE[TournamentManager.CurrentPercentile];

		track_event(new MetricEventData(DATA_KEY_CLAIMED, SUBTYPE_GAMEPLAY, SUBTYPE_TOURNAMENT, data));
	}

	/// <summary>
	/// Tracks a tap on a tutorial step. Time holds the seconds in game, and Step holds the index of
	/// the text step.
	/// </summary>
	private static void on_tutorial_click_listener(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SECONDS_CHAIN]    = StringHelper.to_metric(tutorial.SecondsChain);
		data[DATA_KEY_SECONDS_SHOWN]    = StringHelper.to_metric(tutorial.SecondsShown);
		data[DATA_KEY_STEP]             = tutorial.IndexTextStep.ToString();
		data[DATA_KEY_TIME]             = StringHelper.to_metric(Main.SecondsInGame);
		data[DATA_KEY_TUTORIAL_CHAIN]   = tutorial.ChainName;
		data[DATA_KEY_TUTORIAL_NAME]    = tutorial.ClassName;

		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, SUBTYPE_TUTORIAL, data));
	}

	/// <summary>
	/// Tracks a completed tutorial. The tutorial can be null, in which case chain and name are
	/// looked up from its Type instead of read from the instance.
	/// </summary>
	private static void on_tutorial_complete_listener(TutorialBase tutorial, System.Type type, CompletionType completion_type)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_COMPLETION_TYPE]  = EnumCache.COMPLETION_TYPE[completion_type];
		data[DATA_KEY_TIME]             = StringHelper.to_metric(Main.SecondsInGame);

		if (tutorial != null)
		{
			data[DATA_KEY_SECONDS_CHAIN] = StringHelper.to_metric(tutorial.SecondsChain);
			data[DATA_KEY_SECONDS_SHOWN] = StringHelper.to_metric(tutorial.SecondsShown);
			data[DATA_KEY_TUTORIAL_CHAIN] = tutorial.ChainName;
			data[DATA_KEY_TUTORIAL_NAME] = tutorial.ClassName;
		}
		else
		{
			data[DATA_KEY_TUTORIAL_CHAIN] = TutorialManager.get_chain_name(type);
			data[DATA_KEY_TUTORIAL_NAME] = StringCache.get_string(type);
		}

		append_progression_data(data);
		append_game_snapshot(data);

		track_event(new MetricEventData(DATA_KEY_COMPLETED, SUBTYPE_UI, SUBTYPE_TUTORIAL, data));
	}

	/// <summary>
	/// Tracks a dismissed tutorial with its sources, timings, chain and name.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_DISMISS_SOURCE]   = EnumCache.UI_SOURCE[tutorial.DismissSource];
		data[DATA_KEY_SECONDS_CHAIN]    = StringHelper.to_metric(tutorial.SecondsChain);
		data[DATA_KEY_SECONDS_SHOWN]    = StringHelper.to_metric(tutorial.SecondsShown);
		data[DATA_KEY_SHOW_SOURCE]      = EnumCache.UI_SOURCE[tutorial.ShowSource];
		data[DATA_KEY_TIME]             = StringHelper.to_metric(tutorial.TimeDismissed);
		data[DATA_KEY_TUTORIAL_CHAIN]   = tutorial.ChainName;
		data[DATA_KEY_TUTORIAL_NAME]    = tutorial.ClassName;

		append_game_snapshot(data);
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_TUTORIAL, data));
	}

	/// <summary>
	/// Tracks a tutorial being shown with its source, chain timing, chain and name.
	/// </summary>
	private static void on_tutorial_show_listener(TutorialBase tutorial)
	{
		if (tutorial == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SHOW_SOURCE]      = EnumCache.UI_SOURCE[tutorial.ShowSource];
		data[DATA_KEY_SECONDS_CHAIN]    = StringHelper.to_metric(tutorial.SecondsChain);
		data[DATA_KEY_TIME]             = StringHelper.to_metric(tutorial.TimeDismissed);
		data[DATA_KEY_TUTORIAL_CHAIN]   = tutorial.ChainName;
		data[DATA_KEY_TUTORIAL_NAME]    = tutorial.ClassName;

		append_game_snapshot(data);
		append_progression_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_TUTORIAL, data));
	}

	/// <summary>
	/// Detaches every listener attached by add_listeners.
	/// </summary>
	private static void on_unit_test_start_listener()
	{
		remove_listeners();
	}

	/// <summary>
	/// Tracks a watch-video entry point being shown, with the UI class that showed it.
	/// </summary>
	private static void on_watch_video_clicked_listener(UIBase ui_base)
	{
		if (ui_base == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SOURCE]           = ui_base.ClassName;
		data[DATA_KEY_QUEST_TIER_RARE]    = EnumCache.TIER_TYPE[QuestManager.TierTypeRare];
		append_festival_data(data);
		append_tournament_data(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_VIDEO, data));
	}

	/// <summary>
	/// Tracks a dismissed feature info widget and records whether its parent UI is a popup or a
	/// screen.
	/// </summary>
	private static void on_widget_feature_info_dismiss_listener(WidgetFeatureInfo widget)
	{
		if (widget == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_FEATURE_INFO_TYPE]    = EnumCache.FEATURE_INFO_TYPE[widget.FeatureInfoType];
		data[DATA_KEY_TIME]                 = StringHelper.to_metric(widget.SecondsShown);
		data[DATA_KEY_WIDGET_NAME]          = widget.ClassName;

		UIBase  ui_base = widget.get_ui_base();
		if (ui_base is PopupBase)
		{
			data[DATA_KEY_POPUP_NAME]   = ui_base.ClassName;
		}
		else if (ui_base is ScreenBase)
		{
			data[DATA_KEY_SCREEN_NAME]  = ui_base.ClassName;
		}

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a dismissed hint widget by class name.
	/// </summary>
	private static void on_widget_hint_dismiss_listener(WidgetHint widget)
	{
		if (widget == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_WIDGET_NAME]  = widget.ClassName;

		track_event(new MetricEventData(DATA_KEY_DISMISSED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a shown hint widget by class name.
	/// </summary>
	private static void on_widget_hint_show_listener(WidgetHint widget)
	{
		if (widget == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_WIDGET_NAME]  = widget.ClassName;

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a shown animal radial widget with the animal's details and the snapshot.
	/// </summary>
	private static void on_widget_map_animal_radial_show_listener(WidgetMapAnimalRadial widget)
	{
		if (widget == null)
		{
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_WIDGET_NAME]          = widget.ClassName;
		append_animal_data(data, widget.Animal);
		append_game_snapshot(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a shown egg widget with the egg's details and the snapshot.
	/// </summary>
	private static void on_widget_map_egg_show_listener(WidgetMapEgg widget)
	{
		if (widget == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_WIDGET_NAME]          = widget.ClassName;

		append_egg_data(data, widget.Egg);
		append_game_snapshot(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a shown perk info widget with the perk's details and the snapshot.
	/// </summary>
	private static void on_widget_perk_info_show_listener(WidgetPerkInfo widget)
	{
		if (widget == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_WIDGET_NAME]          = widget.ClassName;
		append_perk_data(data, widget.Definition);
		append_game_snapshot(data);

		track_event(new MetricEventData(DATA_KEY_DISPLAYED, SUBTYPE_UI, SUBTYPE_WIDGET, data));
	}

	/// <summary>
	/// Tracks a tap on an IAP product widget, using the product's premium amount as the event
	/// value. A widget with no product sends nothing.
	/// </summary>
	private static void on_widget_product_iap_purchase_listener(WidgetProductIAP widget)
	{
		ProductIAP  product = widget.Product;
		if (product == null)
		{
			return;
		}

		Dictionary<string, string> data = new Dictionary<string, string>();
		data[DATA_KEY_SHOW_SOURCE]      = EnumCache.UI_SOURCE[widget.UISource];
		data[DATA_KEY_IS_SALE]          = BOOL_NAME[CurrencyPremiumSale.IsAvailable];

		// Only premium currency products report their IAP product type.
		if (product is ProductCurrencyPremium)
		{
			data[DATA_KEY_PRODUCT_TYPE] = EnumCache.PRODUCT_TYPE_IAP[(product as ProductCurrencyPremium).ProductTypeIAP];
		}

		append_festival_data(data);
		append_tournament_data(data);

		double premium_amount = product.get_amount(CurrencyType.Premium, true, true);

		track_event(new MetricEventData(DATA_KEY_CLICKED, SUBTYPE_UI, SUBTYPE_SHOP, data, premium_amount));
	}
}
