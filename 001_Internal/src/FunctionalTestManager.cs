/*
 * Loads functional tests from a CSV file on the device, groups them under the name of the game
 * event that triggers them, and runs each group when that event fires while the manager is active.
 * compile parses the file and counts errors that ErrorManager reports while it runs. start
 * subscribes to the game events, compiles if needed, and stops again if any error was counted.
 * Each listener packs the event's arguments into a data dictionary and hands that event's pending
 * list to exec. exec records tests that finish as failed or passed, drops them from pending, and
 * rewrites the results file through export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class FunctionalTestManager : ManagerSingleton<FunctionalTestManager> {
    #region Enum
    /// <summary>
    /// Member order is the CSV column index, and the member count (5) is the number of fields every
    /// row must have.
    /// </summary>
    private enum Column {
        ID,
        Event,
        Expression,
        Requirements,
        FailFirstExec
    }
    #endregion

    #region Constants
    private const string FILENAME_IMPORT = "ZooFunctionalTests.csv";
    private const string FILENAME_EXPORT = "ZooFunctionalTestResults.csv";
    private const string BOOL_SELECTED = "X";
    #endregion

    #region Static Attributes
    /// <summary>
    /// Set to true by start and back to false by stop.
    /// </summary>
    public static bool IsActive { get; private set; }
    /// <summary>
    /// True only when the last compile finished with no counted errors; start skips recompiling
    /// while it is true.
    /// </summary>
    public static bool IsCompiled { get; private set; }
    /// <summary>
    /// Reset at the start of compile and incremented by on_error_enqueue_listener, which is
    /// subscribed only while compile runs.
    /// </summary>
    public static int NumErrors {
        get;
        private set;
    }

    /// <summary>
    /// The keys are the only event names accepted in the Event column. Each list holds the tests
    /// for that event that have not yet finished; exec removes a test once it leaves Pending.
    /// </summary>
    private static Dictionary<string, List<FunctionalTest>> s_tests_pending = new Dictionary<string, List<FunctionalTest>>() {
        { "on_animal_count_changed", new List<FunctionalTest>() },
        { "on_animal_purchase", new List<FunctionalTest>() },
        { "on_functional_test_complete", new List<FunctionalTest>() },
        { "on_lucky_event_available", new List<FunctionalTest>() },
        { "on_currency_changed", new List<FunctionalTest>() },
        { "on_popup_dismiss", new List<FunctionalTest>() },
        { "on_popup_show", new List<FunctionalTest>() },
        { "on_product_purchased", new List<FunctionalTest>() },
        { "on_purchase_failed", new List<FunctionalTest>() },
        { "on_purchase_initiated", new List<FunctionalTest>() },
        { "on_purchase_successful", new List<FunctionalTest>() },
        { "on_screen_dimiss", new List<FunctionalTest>() },
        { "on_screen_show", new List<FunctionalTest>() },
        { "on_tutorial_dismiss", new List<FunctionalTest>() },
        { "on_tutorial_show", new List<FunctionalTest>() }
    };
    /// <summary>
    /// Tests are appended in the order they finish, and get_tests re-sorts them by ID in place.
    /// </summary>
    private static List<FunctionalTest> s_tests_failed = new List<FunctionalTest>();
    private static List<FunctionalTest> s_tests_passed = new List<FunctionalTest>();
    #endregion

    #region Static Interface
    /// <summary>
    /// Errors raised while rows are parsed (for example inside the FunctionalTest constructor) are
    /// counted through the listener. A bad row ends parsing but keeps the tests already added; the
    /// break itself adds no error, so IsCompiled depends only on NumErrors.
    /// </summary>
    public static void compile() {
        ErrorManager.on_error_enqueue_event += on_error_enqueue_listener;
        ErrorManager.ErrorsViewed.Clear();

        NumErrors = 0;
        IsCompiled = false;
        s_tests_failed.Clear();
        s_tests_passed.Clear();

        //Initial i at 0 is already 1 before our next iteration.
        int i = 0;
        int num_columns = Enum.GetValues(typeof(Column)).Length;

        StreamReader stream = null;
        string path = FunctionalTestManager.get_file_path(FILENAME_IMPORT);
        // If the file is missing, stream stays null and the loop never runs, so compile ends with
        // no tests and IsCompiled true unless an error was counted.
        if (File.Exists(path)) {
            stream = new StreamReader(path);
        } else {
        }
        while (stream != null && !stream.EndOfStream) {
            string line = stream.ReadLine();

            i++;
            // This is a plain comma split with no quoting, so a comma inside a field changes the
            // field count. For example, "3,on_popup_show,a,b,c,X" yields 6 fields instead of 5 and
            // ends parsing.
            string[] delimited_line = line.Split(new char[] { ',' });


            if (delimited_line.Length != num_columns) {
                break;
            } else if (i == 1) {
                continue;
            }

            int id = 0;

            if (!int.TryParse(delimited_line[(int)Column.ID], out id)) {
                break;
            }

            string e = delimited_line[(int)Column.Event];
            List<FunctionalTest> tests = null;
            if (!s_tests_pending.TryGetValue(e, out tests)) {
                break;
            }

            // An empty field means false and "X" means true. The comparison is case-sensitive, so
            // "x" or any other text ends parsing.
            string b1 = delimited_line[(int)Column.FailFirstExec];
            if (b1.Length > 0 && b1 != BOOL_SELECTED) {
                break;
            }

            FunctionalTest test = null;
            try {
                test = new FunctionalTest(id, e, delimited_line[(int)Column.Expression], delimited_line[(int)Column.Requirements], b1 == BOOL_SELECTED);
            } catch (Exception) {
                break;
            }

            if (test == null || test.TestState == TestState.Invalid) {
                break;
            }
            tests.Add(test);
        }

        IsCompiled = NumErrors == 0;
        // Unsubscribing here means errors raised after compile no longer change NumErrors.
        ErrorManager.on_error_enqueue_event -= on_error_enqueue_listener;
    }

    /// <summary>
    /// For Failed and Passed, this returns the shared lists themselves, sorted by ID in place. For
    /// Pending, it returns a new list merged from every event. Any other state gives null.
    /// </summary>
    public static List<FunctionalTest> get_tests(TestState test_state) {
        if (test_state == TestState.Failed) {
            s_tests_failed.Sort(delegate (FunctionalTest x, FunctionalTest y) { return x.ID.CompareTo(y.ID); });
            return s_tests_failed;
        } else if (test_state == TestState.Passed) {
            s_tests_passed.Sort(delegate (FunctionalTest x, FunctionalTest y) { return x.ID.CompareTo(y.ID); });
            return s_tests_passed;
        } else if (test_state == TestState.Pending) {
            List<FunctionalTest> tests = new List<FunctionalTest>();
            foreach (KeyValuePair<string, List<FunctionalTest>> pair in s_tests_pending) {
                tests.AddRange(pair.Value);
            }
            tests.Sort(delegate (FunctionalTest x, FunctionalTest y) { return x.ID.CompareTo(y.ID); });
            return tests;
        }

        return null;
    }

    /// <summary>
    /// Returns true only when function_call is listed in TestConst.FUNCTION_CALLS with a bool
    /// return type and is also handled by the switch. Otherwise return_value stays false.
    /// </summary>
    public static bool exec_function_call(string function_call, string param, out bool return_value) {
        return_value = false;

        Type return_type = null;
        if (!TestConst.FUNCTION_CALLS.TryGetValue(function_call, out return_type)) {
            return false;
        } else if (return_type != typeof(bool)) {
            return false;
        }

        switch (function_call) {
            case "is_active": {
                return_value = exec_is_active(param);
                return true;
            }
            default: {
                return false;
            }
        }
    }

    /// <summary>
    /// param is resolved with Type.GetType. A name that does not resolve, or a type not derived
    /// from UIBase, gives false.
    /// </summary>
    private static bool exec_is_active(string param) {
        Type type = Type.GetType(param);
        if (type == null) {
            return false;
        }

        if (type.IsSubclassOf(typeof(UIBase))) {
            return UIManager.is_active(type);
        }

        return false;
    }

    /// <summary>
    /// Listeners are added before compiling. If compile counts any error, stop runs at once, which
    /// turns the manager off and removes the listeners again.
    /// </summary>
    public static void start() {
        add_listeners();
        FunctionalTestManager.IsActive = true;
        ManagerSingleton<FunctionalTestManager>.Data.gameObject.SetActive(true);
        if (!IsCompiled) {
            FunctionalTestManager.compile();
        }
        if (NumErrors > 0) {
            FunctionalTestManager.stop();
        }
    }

    /// <summary>
    /// Deactivates the singleton's GameObject and unsubscribes from every game event that
    /// add_listeners hooked up.
    /// </summary>
    public static void stop() {
        FunctionalTestManager.IsActive = false;
        ManagerSingleton<FunctionalTestManager>.Data.gameObject.SetActive(false);
        remove_listeners();
    }

    /// <summary>
    /// Nothing is written while errors are counted. Otherwise every test (failed, passed and still
    /// pending) is sorted by ID and written as one "ID,state" row, with no header, overwriting the
    /// file. For example, a passed test 7 becomes "7," followed by the EnumCache.TEST_STATE text
    /// for Passed.
    /// </summary>
    public static void export() {
        if (s_tests_failed == null || s_tests_passed == null || NumErrors > 0) {
            return;
        }

        List<FunctionalTest> all_tests = new List<FunctionalTest>(s_tests_failed.Count + s_tests_passed.Count);
        all_tests.AddRange(s_tests_failed);
        all_tests.AddRange(s_tests_passed);

        foreach (KeyValuePair<string, List<FunctionalTest>> pair in s_tests_pending) {
            all_tests.AddRange(pair.Value);
        }
        all_tests.Sort(delegate (FunctionalTest x, FunctionalTest y) { return x.ID.CompareTo(y.ID); });

        // The initial capacity assumes about 10 characters per row; the builder grows if rows are
        // longer.
        StringBuilder sb = new StringBuilder(all_tests.Count * 10);
        for (int i = 0; i < all_tests.Count; i++) {
            FunctionalTest test = all_tests[i];

            string content = string.Format("{0},{1}", test.ID, EnumCache.TEST_STATE[test.TestState]);
            sb.AppendLine(content);
        }

        string path = get_file_path(FILENAME_EXPORT);
        File.WriteAllText(path, sb.ToString());
    }

    private static void add_listeners() {
        // Removing first is harmless when nothing is subscribed, because removing an absent
        // delegate does nothing. This keeps each handler subscribed once even if start runs
        // repeatedly.
        remove_listeners();

        FunctionalTest.on_functional_test_complete_event += on_functional_test_complete_listener;
        IAPHelper.on_iap_purchase_failed_event += on_iap_purchase_failed_listener;
        IAPHelper.on_iap_purchase_initiated_event += on_iap_purchase_initiated_listener;
        IAPHelper.on_iap_purchase_successful_event += on_iap_purchase_successful_listener;
        LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
        TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
    }

    private static void remove_listeners() {
        FunctionalTest.on_functional_test_complete_event -= on_functional_test_complete_listener;
        IAPHelper.on_iap_purchase_failed_event -= on_iap_purchase_failed_listener;
        IAPHelper.on_iap_purchase_initiated_event -= on_iap_purchase_initiated_listener;
        IAPHelper.on_iap_purchase_successful_event -= on_iap_purchase_successful_listener;
        LuckyEventManager.on_lucky_event_available_event -= on_lucky_event_available_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialBase.on_tutorial_show_event -= on_tutorial_show_listener;
    }

    private static void append_animal_data(Animal animal, Dictionary<string, object> data) {
        if (animal == null || data == null) {
            return;
        }
        // The animal is stored under "animal" only when both arguments are non-null.
        data["animal"] = animal;
    }

    private static void exec(List<FunctionalTest> tests, Dictionary<string, object> data = null) {
        if (tests == null) {
            return;
        }

        int i = 0;
        // Count is read on every pass, and indexes stay valid because finished tests are removed
        // only after the loop.
        while (i < tests.Count) {
            FunctionalTest test = tests[i];
            // Only a test that this exec finishes is recorded: a nested run over the same list
            // (a completion raised by one of its tests) has already recorded the ones it finished.
            bool was_pending = test.TestState == TestState.Pending;
            test.exec(data);
            if (was_pending && test.TestState == TestState.Failed) {
                s_tests_failed.Add(test);
            } else if (was_pending && test.TestState == TestState.Passed) {
                s_tests_passed.Add(test);
            }
            i++;
        }

        // Tests still pending stay in the list and run again the next time this event fires.
        tests.RemoveAll(x => x.TestState != TestState.Pending);
        // The results file is written again with every test's state once the event's tests have run.
        export();
    }

    /// <summary>
    /// Both the test file and the results file live directly under the fixed "/sdcard" directory.
    /// </summary>
    private static string get_file_path(string filename) {
        return string.Format("{0}/{1}", "/sdcard", filename);
    }
    #endregion

    #region Listener
    private static void on_animal_upgrade_listener(Animal animal) {
        Dictionary<string, object> data = new Dictionary<string, object>();
        append_animal_data(animal, data);
        exec(s_tests_pending["on_animal_purchase"], data);
    }

    private static void on_functional_test_complete_listener(FunctionalTest functional_test) {
        // The finished test is passed as "functional_test", so tests in this list can react to
        // another test's completion. A test here that completes raises the event again and
        // re-enters exec on this same list.
        Dictionary<string, object> data = new Dictionary<string, object>() { { "functional_test", functional_test } };
        exec(s_tests_pending["on_functional_test_complete"], data);
    }

    private static void on_error_enqueue_listener(ErrorManager.Error error) {
        // Errors are ignored outside play mode and while a unit test suite is running, so they do
        // not fail compilation.
        if (!Application.isPlaying || UnitTestManager.IsSuiteRunning) {
            return;
        }

        NumErrors++;
    }

    private static void on_lucky_event_available_listener(LuckyEvent lucky_event) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "lucky_event", lucky_event } };
        exec(s_tests_pending["on_lucky_event_available"], data);
    }

    private static void on_currency_changed_listener(Currency currency, double delta, CurrencySource source) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "currency", currency }, { "delta", delta }, { "source", source } };
        exec(s_tests_pending["on_currency_changed"], data);
    }

    private static void on_iap_purchase_failed_listener(string offer_id) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "offer_id", offer_id } };
        exec(s_tests_pending["on_purchase_failed"], data);
    }

    private static void on_iap_purchase_initiated_listener(string offer_id) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "offer_id", offer_id } };
        exec(s_tests_pending["on_purchase_initiated"], data);
    }

    private static void on_iap_purchase_successful_listener(IAPOffer offer) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "offer", offer } };
        exec(s_tests_pending["on_purchase_successful"], data);
    }

    private static void on_popup_dismiss_listener(PopupBase popup) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "popup", popup } };
        exec(s_tests_pending["on_popup_dismiss"], data);
    }

    private static void on_popup_show_listener(PopupBase popup) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "popup", popup } };
        exec(s_tests_pending["on_popup_show"], data);
    }

    private static void on_product_purchased_listener(ProductBase product, ValidationBehavior source) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "product", product }, { "source", source } };

        // The price keys are added only when the product is a ProductStandard; other products
        // carry just "product" and "source".
        ProductStandard product_standard = product as ProductStandard;
        if (product_standard != null) {
            data["price"] = product_standard.Price;
            data["price_default"] = product_standard.PriceDefault;
            data["price_sale"] = product_standard.PriceDefault;
        }
        exec(s_tests_pending["on_product_purchased"], data);
    }

    private static void on_screen_dismiss_listener(ScreenBase screen) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "screen", screen } };
        // The key text must match the dictionary key and the Event column exactly as written.
        exec(s_tests_pending["on_screen_dimiss"], data);
    }

    private static void on_screen_show_listener(ScreenBase screen) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "screen", screen } };
        exec(s_tests_pending["on_screen_show"], data);
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "tutorial", tutorial } };
        exec(s_tests_pending["on_tutorial_dismiss"], data);
    }

    private static void on_tutorial_show_listener(TutorialBase tutorial) {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "tutorial", tutorial } };
        exec(s_tests_pending["on_tutorial_show"], data);
    }
    #endregion
}
