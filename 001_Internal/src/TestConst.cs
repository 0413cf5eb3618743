using System;
using System.Collections.Generic;

/// <summary>
/// The constants below form a schema shared by three maps: EVENT_PARAMS lists the argument keys for
/// each event name, FUNCTION_CALLS gives the return type for each call name, and OBJECT_TYPES gives
/// the type behind each argument key. Any key that EVENT_PARAMS uses is expected to have an entry
/// in OBJECT_TYPES, so adding an argument to an event means adding its type there too.
/// ON_SCREEN_DISMISS is matched by its string value, so the value must stay exactly as it is
/// written here.
/// </summary>
public static class TestConst
{
    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string ANIMAL = "animal";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string GET_FUNCTIONAL_TEST_STATE = "get_ft_state";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string GET_FUNCTIONAL_TEST_TIME = "get_ft_time";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string FUNCTIONAL_TEST = "functional_test";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string DELTA = "delta";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string IS_ACTIVE = "is_active";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string IS_NEW_LEVEL = "is_new_level";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string IS_NEW_UNLOCK = "is_new_unlock";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string IS_RESET = "is_reset";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string LUCKY_EVENT = "lucky_event";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string OFFER = "offer";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string OFFER_ID = "offer_id";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string CURRENCY = "currency";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string POPUP = "popup";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string PRICE = "price";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string PRICE_DEFAULT = "price_default";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string PRICE_SALE = "price_sale";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string PRODUCT = "product";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string SCREEN = "screen";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string SOURCE = "source";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string TUTORIAL = "tutorial";

    /// <summary>
    /// A string key used by the unit tests.
    /// </summary>
    public const string UPGRADE_INFO = "upgrade_info";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_ANIMAL_COUNT_CHANGED = "on_animal_count_changed";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_ANIMAL_PURCHASE = "on_animal_purchase";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_FUNCTIONAL_TEST_COMPLETE = "on_functional_test_complete";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_LUCKY_EVENT_AVAILABLE = "on_lucky_event_available";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_CURRENCY_CHANGED = "on_currency_changed";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_POPUP_DISMISS = "on_popup_dismiss";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_POPUP_SHOW = "on_popup_show";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_PRODUCT_PURCHASED = "on_product_purchased";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_PURCHASE_FAILED = "on_purchase_failed";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_PURCHASE_INITIATED = "on_purchase_initiated";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_PURCHASE_SUCCESSFUL = "on_purchase_successful";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_SCREEN_DISMISS = "on_screen_dimiss";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_SCREEN_SHOW = "on_screen_show";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_TUTORIAL_DISMISS = "on_tutorial_dismiss";

    /// <summary>
    /// An event name used by the unit tests.
    /// </summary>
    public const string ON_TUTORIAL_SHOW = "on_tutorial_show";

    /// <summary>
    /// Returns a list of all <see cref="Enum"/> that need to be tested.
    /// </summary>
    public static readonly Type[] ENUM_LIST =
    {
        typeof(Rarity), typeof(AnimalSource), typeof(AnimalUnlockType), typeof(AssetBundleType),
        typeof(CouponSource), typeof(CouponType), typeof(FeatureState), typeof(FestivalType),
        typeof(AnimalCategory), typeof(AnimalType), typeof(InterstitialPlacement), typeof(HabitatType),
        typeof(LineageType), typeof(LuckyEventType), typeof(NotificationType), typeof(Percentile),
        typeof(PerkType), typeof(CurrencyType), typeof(CurrencySource), typeof(PriceTier),
        typeof(ProductType), typeof(ProductTypeIAP), typeof(QuestType), typeof(RewardSource),
        typeof(SubTier), typeof(TierType)
    };

    /// <summary>
    /// A <see cref="Dictionary{TKey, TValue}"/> of event names and their arguments.
    /// </summary>
    public static readonly Dictionary<string, List<string>> EVENT_PARAMS = new()
    {
        {
            ON_ANIMAL_COUNT_CHANGED, new List<string> { ANIMAL, IS_NEW_LEVEL, IS_NEW_UNLOCK, SOURCE }
        },
        {
            ON_ANIMAL_PURCHASE, new List<string> { ANIMAL }
        },
        {
            ON_FUNCTIONAL_TEST_COMPLETE, new List<string> { FUNCTIONAL_TEST }
        },
        {
            ON_LUCKY_EVENT_AVAILABLE, new List<string> { LUCKY_EVENT }
        },
        {
            ON_CURRENCY_CHANGED, new List<string> { CURRENCY, DELTA, SOURCE }
        },
        {
            ON_POPUP_DISMISS, new List<string> { POPUP }
        },
        {
            ON_POPUP_SHOW, new List<string> { POPUP }
        },
        {
            ON_PRODUCT_PURCHASED, new List<string> { PRODUCT, SOURCE, PRICE, PRICE_DEFAULT, PRICE_SALE }
        },
        {
            ON_PURCHASE_FAILED, new List<string> { OFFER_ID }
        },
        {
            ON_PURCHASE_INITIATED, new List<string> { OFFER_ID }
        },
        {
            ON_PURCHASE_SUCCESSFUL, new List<string> { OFFER }
        },
        {
            ON_SCREEN_DISMISS, new List<string> { SCREEN }
        },
        {
            ON_SCREEN_SHOW, new List<string> { SCREEN }
        },
        {
            ON_TUTORIAL_DISMISS, new List<string> { TUTORIAL }
        },
        {
            ON_TUTORIAL_SHOW, new List<string> { TUTORIAL }
        }
    };

    /// <summary>
    /// A <see cref="Dictionary{TKey, TValue}"/> of function names and their return <see cref="Type"/>.
    /// </summary>
    public static readonly Dictionary<string, Type> FUNCTION_CALLS = new()
    {
        { GET_FUNCTIONAL_TEST_STATE, typeof(TestState) },
        { GET_FUNCTIONAL_TEST_TIME, typeof(double) },
        { IS_ACTIVE, typeof(bool) }
    };

    /// <summary>
    /// A <see cref="Dictionary{TKey, TValue}"/> of argument names and their <see cref="Type"/>.
    /// </summary>
    public static readonly Dictionary<string, Type> OBJECT_TYPES = new()
    {
        { ANIMAL, typeof(Animal) },
        { DELTA, typeof(double) },
        { FUNCTIONAL_TEST, typeof(FunctionalTest) },
        { IS_NEW_LEVEL, typeof(bool) },
        { IS_NEW_UNLOCK, typeof(bool) },
        { IS_RESET, typeof(bool) },
        { LUCKY_EVENT, typeof(LuckyEvent) },
        { OFFER, typeof(IAPOffer) },
        { OFFER_ID, typeof(string) },
        { CURRENCY, typeof(Currency) },
        { PRICE, typeof(CurrencyDelta) },
        { PRICE_DEFAULT, typeof(CurrencyDelta) },
        { PRICE_SALE, typeof(CurrencyDelta) },
        { POPUP, typeof(PopupBase) },
        { PRODUCT, typeof(ProductBase) },
        { SCREEN, typeof(ScreenBase) },
        { SOURCE, typeof(string) },
        { TUTORIAL, typeof(TutorialBase) }
    };

    /// <summary>
    /// A <see cref="String"/> used to identify <see cref="Color"/> strings.
    /// </summary>
    public const string HEX = "00000000";

    /// <summary>
    /// A <see cref="Double"/> used to identify the tolerance used when comparing <see cref="Double"/> values.
    /// </summary>
    public const double TOLERANCE_DOUBLE = 0.001;

    /// <summary>
    /// A <see cref="Double"/> used to identify the tolerance used when comparing <see cref="Time"/> values.
    /// </summary>
    public const double TOLERANCE_TIME = 0.15;
}
