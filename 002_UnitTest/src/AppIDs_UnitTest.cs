/*
 * Tests the AppIDs lookup against a dedicated test asset that class_setup loads and installs as
 * the AppIDs instance, and that class_shutdown unloads and clears again. Each test reads a value
 * by enumerated key or by custom string key, once with no platform and once with TEST_PLATFORM,
 * and compares it with the constants below, so those constants must match the asset's contents.
 * The last test checks the empty results for keys or platforms that have no entry.
 */
using UnitTest;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppIDs_UnitTest : TestCase 
{
    public const string SPREADSHEET_NAME = "CyleBex AppIDs Unit Test";

    /// <summary>
    /// Public alias of the private TEST_PLATFORM; C# constants may refer to one declared later in
    /// the class.
    /// </summary>
    public const string PLATFORM_NAME = TEST_PLATFORM;

    public const string ACTUAL_ASSET_FILE_NAME = "AppIDs";

    // This will generate "AppIDs_UnitTest.asset" in the Resources folder
    public const string ASSET_FILE_NAME = ACTUAL_ASSET_FILE_NAME + "_UnitTest";
    /// <summary>
    /// Built from ASSET_FILE_NAME, so the path stays in step with the name that class_setup passes
    /// to load_asset.
    /// </summary>
    public const string ASSET_FILE_PATH = "Assets/Resources/" + ASSET_FILE_NAME + ".asset";

    /// <summary>
    /// The loaded test asset; class_setup loads it only while it is null and hands it to
    /// AppIDs.set_instance, and class_shutdown unloads it.
    /// </summary>
    private AppIDs m_unit_test_ids;

    private const string TEST_PLATFORM = "TestPlatform";
    private const string CUSTOM_ID_STRING_KEY = "custom_id_string";
    private const string CUSTOM_ID_STRING_LIST_KEY = "custom_id_string_list";
    private const string CUSTOM_ID_STRING_VALUE = "8d62e724-933f-4128-9dc9-89ea1240ab74";
    /// <summary>
    /// Expected list for the custom list key; it is compared with SequenceEqual, so both the order
    /// and each 'key:item' string must match the asset.
    /// </summary>
    private static readonly List<string> CUSTOM_ID_STRING_LIST_VALUE = new List<string> { "key1:item1", "key2:item2" };
    
    /// <summary>
    /// Expected achievement entries in the same 'name:id' form, also compared in order, so adding,
    /// removing or reordering a row in the asset breaks the list test.
    /// </summary>
    private static readonly List<string> GOOGLE_PLAY_GAMES_ACHIEVEMENTS = new List<string>()
    {
        "Power Overwhelming:ACHIEVEMENT_ID_PLACEHOLDER_01",
        "Game Mechanic:ACHIEVEMENT_ID_PLACEHOLDER_02",
        "Prismatic Grab:ACHIEVEMENT_ID_PLACEHOLDER_03",
        "Legitimate Research:ACHIEVEMENT_ID_PLACEHOLDER_04",
        "Robotics:ACHIEVEMENT_ID_PLACEHOLDER_05",
        "Legendary Artifact:ACHIEVEMENT_ID_PLACEHOLDER_06",
        "Deep Pockets:ACHIEVEMENT_ID_PLACEHOLDER_07",
        "Free Play:ACHIEVEMENT_ID_PLACEHOLDER_08",
        "Carnival Master:ACHIEVEMENT_ID_PLACEHOLDER_09",
        "Resolute:ACHIEVEMENT_ID_PLACEHOLDER_10",
        "Full Inventory:ACHIEVEMENT_ID_PLACEHOLDER_11",
        "Speed Run:ACHIEVEMENT_ID_PLACEHOLDER_12",
        "Capsule Mountain:ACHIEVEMENT_ID_PLACEHOLDER_13",
        "Archaeology:ACHIEVEMENT_ID_PLACEHOLDER_14",
        "Prized Possessions:ACHIEVEMENT_ID_PLACEHOLDER_15",
        "Secret Agent:ACHIEVEMENT_ID_PLACEHOLDER_16",
        "Rising Star:ACHIEVEMENT_ID_PLACEHOLDER_17",
        "Twinado:ACHIEVEMENT_ID_PLACEHOLDER_18",
        "Perfection:ACHIEVEMENT_ID_PLACEHOLDER_19",
        "Collector:ACHIEVEMENT_ID_PLACEHOLDER_20",
        "Grand Prize:ACHIEVEMENT_ID_PLACEHOLDER_21",
        "Elite Gamer:ACHIEVEMENT_ID_PLACEHOLDER_22",
        "Tourist:ACHIEVEMENT_ID_PLACEHOLDER_23",
        "Aquanaut:ACHIEVEMENT_ID_PLACEHOLDER_24",
        "Explorer:ACHIEVEMENT_ID_PLACEHOLDER_25",
        "Champion:ACHIEVEMENT_ID_PLACEHOLDER_26",
        "Pharaoh:ACHIEVEMENT_ID_PLACEHOLDER_27",
    };

    private const string MARKETPLACE_URL = "http://itunes.apple.com/us/app/paplinko/idAPP_STORE_ID_PLACEHOLDER?ls=1&mt=8";

    public override void class_setup() {
        if (m_unit_test_ids == null) {
            m_unit_test_ids = AppIDs.load_asset(ASSET_FILE_NAME);
        }
        // Runs on every setup, even when the asset is already cached, so the static AppIDs getters
        // read from the test data.
        AppIDs.set_instance(m_unit_test_ids);
    }

    public override void class_shutdown() {
        Resources.UnloadAsset(m_unit_test_ids);
        // Clearing the instance keeps later code from reading the unloaded test asset through
        // AppIDs.
        AppIDs.set_instance(null);
    }

    [DeviceUnitTestMethod]
    public void validate_enumerated_string_id() {
        string value = AppIDs.get_string_id(ValidAppIDs.MarketplaceURL); 
        Assert.isEqual(MARKETPLACE_URL, value);
        // Both calls must give the same value, so the form without a platform is expected to
        // resolve to the test platform's entry here.
        value = AppIDs.get_string_id(ValidAppIDs.MarketplaceURL, TEST_PLATFORM);
        Assert.isEqual(MARKETPLACE_URL, value);
    }

    [DeviceUnitTestMethod]
    public void validate_enumerated_string_id_list() {
        List<string> values = AppIDs.get_string_id_list(ValidAppIDs.GooglePlayGamesAchievements); 
        Assert.isNotNull(values);
        Assert.isTrue(values.Count > 0);
        Assert.isTrue(values.SequenceEqual(GOOGLE_PLAY_GAMES_ACHIEVEMENTS));
        // try with the default test platform
        values = AppIDs.get_string_id_list(ValidAppIDs.GooglePlayGamesAchievements, TEST_PLATFORM);
        Assert.isNotNull(values);
        Assert.isTrue(values.Count > 0);
        Assert.isTrue(values.SequenceEqual(GOOGLE_PLAY_GAMES_ACHIEVEMENTS));
    }

    [DeviceUnitTestMethod]
    public void validate_custom_string_id() {
        // Same check through the string-keyed overload, for a key that has no enumerated value.
        string value = AppIDs.get_string_id(CUSTOM_ID_STRING_KEY); 
        Assert.isEqual(CUSTOM_ID_STRING_VALUE, value);
        value = AppIDs.get_string_id(CUSTOM_ID_STRING_KEY, TEST_PLATFORM);
        Assert.isEqual(CUSTOM_ID_STRING_VALUE, value);
    }

    [DeviceUnitTestMethod]
    public void validate_custom_string_id_list() {
        List<string> values = AppIDs.get_string_id_list(CUSTOM_ID_STRING_LIST_KEY); 
        Assert.isNotNull(values);
        Assert.isTrue(values.Count > 0);
        Assert.isTrue(values.SequenceEqual(CUSTOM_ID_STRING_LIST_VALUE));
        values = AppIDs.get_string_id_list(CUSTOM_ID_STRING_LIST_KEY, TEST_PLATFORM);
        Assert.isNotNull(values);
        Assert.isTrue(values.Count > 0);
        Assert.isTrue(values.SequenceEqual(CUSTOM_ID_STRING_LIST_VALUE));
    }

    [DeviceUnitTestMethod]
    public void test_non_existent_ids() {
        // should not be present on the test spreadsheet
        string value = AppIDs.get_string_id(ValidAppIDs.InternalGameID); 
        // A missing value may come back as null or as empty; either passes.
        Assert.isTrue(string.IsNullOrEmpty(value));
        // there should never be an entry for a key that doesn't exist
        value = AppIDs.get_string_id("non-existent-key"); 
        Assert.isTrue(string.IsNullOrEmpty(value));
        // we should never find a value if the platform is non-existent
        value = AppIDs.get_string_id(ValidAppIDs.MarketplaceURL, "non-existent-platform");
        Assert.isTrue(string.IsNullOrEmpty(value));

        // any list should have 0 elements if there's no entries on the test platform
        List<string> values = AppIDs.get_string_id_list(ValidAppIDs.TapjoyPayPerActionIDs); 
        // Reading Count here also requires the list getters to return an empty list rather than
        // null for missing keys or platforms.
        Assert.isTrue(values.Count == 0);
        values = AppIDs.get_string_id_list("non-existent-key"); 
        Assert.isTrue(values.Count == 0);
        values = AppIDs.get_string_id_list(ValidAppIDs.GooglePlayGamesAchievements, "non-existent-platform");
        Assert.isTrue(values.Count == 0);

    }
}
