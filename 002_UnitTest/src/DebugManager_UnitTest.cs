/*
 * Tests for the static DebugManager logger, run by the UnitTest framework through methods marked
 * with UnitTestMethod. Most tests attach a private listener to the static OnLogEvent event, call
 * log_debug, detach the listener and then assert on a field that the listener set. The fields are
 * shared by all tests, so each test resets the one it reads before logging. Logging state such as
 * the level and the disabled systems lives on DebugManager, which is static, so a test that
 * changes it restores or re-enables it before it returns.
 */
using UnityEngine;
using System;
using System.Reflection;

public class DebugManager_UnitTest : UnitTest.TestCase
{   
	/// <summary>
	/// Number of times on_debug_log_activation_count_listener has run since
	/// test_multiple_log_events reset it.
	/// </summary>
	private int m_log_activation_count;
	/// <summary>
	/// Set to true by on_debug_log_event_check_listener; the tests clear it before each logging
	/// call that they check.
	/// </summary>
	private bool m_activated = false;
	/// <summary>
	/// Last message passed to the contents or format listeners.
	/// </summary>
	private string m_received_log = string.Empty;
	
	[UnitTest.UnitTestMethod]
	public void test_log_level_set()
	{
		// The level is global, so it is saved here and put back after the loop.
		LogLevel original_log_level = DebugManager.LogLevel;

		// Enum.GetValues yields every defined LogLevel, so the setter and getter are checked for
		// each value.
		foreach (LogLevel log_level in Enum.GetValues(typeof(LogLevel)))
		{
			DebugManager.LogLevel = log_level;
			UnitTest.Assert.isTrue(DebugManager.LogLevel == log_level);
		}

		DebugManager.LogLevel = original_log_level;
	}

	[UnitTest.UnitTestMethod]
	public void test_log_event_sent()
	{
		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		// The listener is detached before the assertion, so it does not stay attached to the
		// static event if the check fails.
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);
	}

	[UnitTest.UnitTestMethod]
	public void test_disabled_system_unusual_values()
	{
		m_activated = false;
		// Called with no names, disable_system_logging is expected to leave DebugManagerUnitTest
		// logging.
		DebugManager.disable_system_logging();
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);

		m_activated = false;
		DebugManager.disable_system_logging("DebugManagerUnitTest", "DebugManagerUnitTest1", "DebugManagerUnitTest2");
		// Called with no names after three systems were disabled, enable_system_logging is
		// expected to re-enable all three.
		DebugManager.enable_system_logging();
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest2", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;

		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		m_activated = false;

		// The first detach happened above, so only one copy of the listener is attached from here
		// on.
		DebugManager.disable_system_logging("DebugManagerUnitTest");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;
		// An empty string among the names is expected to be ignored while the named system is
		// still disabled.
		DebugManager.disable_system_logging("DebugManagerUnitTest1", string.Empty);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;
		// A null element in the names array is expected to be tolerated in the same way.
		DebugManager.disable_system_logging("DebugManagerUnitTest2", null);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest2", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;
		// Passing null as the whole array is expected to change nothing, so DebugManagerUnitTest
		// is still disabled from the call above.
		DebugManager.disable_system_logging(null);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		// A null array given to enable_system_logging is expected to re-enable every system, as
		// the call with no names does.
		DebugManager.enable_system_logging(null);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest2", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;

		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		m_activated = false;

		DebugManager.disable_system_logging("DebugManagerUnitTest", "DebugManagerUnitTest1", "DebugManagerUnitTest2");
		// A name paired with an empty string re-enables only that name, so DebugManagerUnitTest1
		// stays disabled below.
		DebugManager.enable_system_logging("DebugManagerUnitTest", string.Empty);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;

		DebugManager.disable_system_logging("DebugManagerUnitTest", "DebugManagerUnitTest1", "DebugManagerUnitTest2");
		// A lone empty string, unlike the pair above, is expected to re-enable all three systems.
		DebugManager.enable_system_logging(string.Empty);
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		DebugManager.log_debug("DebugManagerUnitTest2", "DebugManager log event check");
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;

		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
	}

	[UnitTest.UnitTestMethod]
	public void test_log_event_sent_disabled_system()
	{
		m_activated = false;
		DebugManager.disable_system_logging("DebugManagerUnitTest");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		// ensure value doesn't remain false
		m_activated = false;
		// Re-enabling the same name is checked so that a test which never logs cannot pass the
		// disable check.
		DebugManager.enable_system_logging("DebugManagerUnitTest");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);

		// A trailing '*' is a prefix match: it covers DebugManagerUnitTest1 and the bare name, but
		// not "UnitTest.DebugManagerUnitTest1", which does not start with the prefix.
		DebugManager.disable_system_logging("DebugManagerUnitTest*");
		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("UnitTest.DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);

		// Enabling with the exact pattern string that was disabled clears it; the leading '*'
		// pattern then matches names ending in DebugManagerUnitTest, so only the bare name is
		// suppressed below.
		DebugManager.enable_system_logging("DebugManagerUnitTest*");
		DebugManager.disable_system_logging("*DebugManagerUnitTest");
		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("UnitTest.DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);

		DebugManager.enable_system_logging("*DebugManagerUnitTest");
		// With '*' on both sides the pattern matches any name containing DebugManagerUnitTest, so
		// all three calls below are suppressed.
		DebugManager.disable_system_logging("*DebugManagerUnitTest*");
		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		m_activated = false;
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("UnitTest.DebugManagerUnitTest1", "DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);

		DebugManager.enable_system_logging("*DebugManagerUnitTest*");
		m_activated = false;
		// log_debug called with only a message is expected to log under the system named
		// "Default".
		DebugManager.disable_system_logging("Default");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;
		DebugManager.enable_system_logging("Default");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);
		m_activated = false;
		// Disabling the same name three times and then enabling it twice is expected to leave it
		// enabled, so repeated names are not counted.
		DebugManager.disable_system_logging("Default", "Default", "Default");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isFalse(m_activated);
		m_activated = false;
		DebugManager.enable_system_logging("Default", "Default");
		DebugManager.OnLogEvent += on_debug_log_event_check_listener;
		DebugManager.log_debug("DebugManager log event check");
		DebugManager.OnLogEvent -= on_debug_log_event_check_listener;
		UnitTest.Assert.isTrue(m_activated);
	}

	/// <summary>
	/// Ignores the level and the text; it only records that the event fired.
	/// </summary>
	void on_debug_log_event_check_listener(LogLevel log_level, string message)
	{
		m_activated = true;
	}

	[UnitTest.UnitTestMethod]
	public void test_message_sent_to_native()
	{
		m_received_log = string.Empty;

		DebugManager.OnLogEvent += on_debug_log_contents_listener;
		
		string expected_log = "DebugManager logging is working!";
		DebugManager.log_debug(expected_log);

		DebugManager.OnLogEvent -= on_debug_log_contents_listener;

		// Contains, not equality, is used because log_debug may add text around the message.
		UnitTest.Assert.isTrue(m_received_log.Contains(expected_log));
	}
	
	void on_debug_log_contents_listener(LogLevel log_level, string message)
	{
		m_received_log = message;
	}
	
	[UnitTest.UnitTestMethod]
	public void test_multiple_log_events()
	{
		m_log_activation_count = 0;

		DebugManager.OnLogEvent += on_debug_log_activation_count_listener;
		DebugManager.log_debug("DebugManagerUnitTest", "DebugManager log event count check");
		DebugManager.OnLogEvent -= on_debug_log_activation_count_listener;

		// A count of exactly one means one log_debug call raised the event once, not once per
		// subscriber or per sink.
		UnitTest.Assert.isTrue(m_log_activation_count == 1);
	}
	
	void on_debug_log_activation_count_listener(LogLevel log_level, string message)
	{
		m_log_activation_count++;
	}

	[UnitTest.UnitTestMethod]
	public void test_log_message_format()
	{
		m_received_log = string.Empty;

		DebugManager.OnLogEvent += on_debug_log_format_check_listener;
		
		string expected_log_start = "DebugManager log format check!";
		// The expected format puts the message first and ends with the name of the calling method.
		DebugManager.log_debug(expected_log_start);

		DebugManager.OnLogEvent -= on_debug_log_format_check_listener;

		UnitTest.Assert.isTrue(m_received_log.StartsWith(expected_log_start));

		// GetCurrentMethod here returns this test method, so the check below needs the log to end
		// with "test_log_message_format".
		MethodBase callingMethod = MethodBase.GetCurrentMethod();
		UnitTest.Assert.isTrue(m_received_log.EndsWith(callingMethod.Name));
	}
	
	void on_debug_log_format_check_listener(LogLevel log_level, string message)
	{
		m_received_log = message;
	}

	[UnitTest.UnitTestMethod]
	public void test_get_current_stack_trace()
	{
		// With a depth of 1, the first line of the trace is expected to name this test in
		// Class::method form together with its source file, and the trace as a whole is expected
		// to reach the UnitTestManager frames that run the test.
		string trace = DebugManager.get_current_stack_trace(1);

		// Splitting on both "\r\n" and "\n" copes with either line ending.
		string[] lines = trace.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.None);
		
		UnitTest.Assert.isTrue(lines != null && lines.Length > 0);
		UnitTest.Assert.isTrue(lines[0].Contains("DebugManager_UnitTest::test_get_current_stack_trace"));
		UnitTest.Assert.isTrue(lines[0].Contains("DebugManager_UnitTest.cs"));
		UnitTest.Assert.isTrue(trace.Contains("UnitTestManager"));

		// make sure invalid big depth doesn't fail
		string invalid_trace = DebugManager.get_current_stack_trace(1000);
		UnitTest.Assert.isTrue(string.IsNullOrEmpty(invalid_trace));
	}
}
