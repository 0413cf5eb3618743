/*
 * Starts a full test run: it scans every loaded assembly for classes deriving directly from
 * TestCase that have a parameterless constructor, feeds one instance of each to a new TestSuite
 * and runs it. The completion listener logs through the given reporter or a DefaultTestReporter,
 * clears IsUnitTestingActive and unsubscribes itself, so in play mode the flag stays set until the
 * coroutine finishes.
 */
using System;
using UnityEngine;

namespace UnitTest
{
  public class UnitTestManager
  {
    private static bool m_are_unit_tests_in_progress = false;

    public static bool IsUnitTestingActive
    {
      get { return m_are_unit_tests_in_progress; }
      private set { m_are_unit_tests_in_progress = value; }
    }

    public static void execute_unit_tests(TestReporter reporter = null, Type[] specific_test_types = null)
    {
      IsUnitTestingActive = true;
      TestSuite.on_suite_run_complete_event += on_suite_run_complete_listener;
      // Logging is switched to verbose for the run and is not restored here.
      DebugManager.LogLevel = LogLevel.LogVerbose;

      var suite = new TestSuite(specific_test_types);

      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        foreach (var type in assembly.GetTypes())
        {
          // NOTE: Must test for zero-parameter constructor BEFORE trying to invoking it.
          if (type.BaseType != typeof(TestCase) || null == type.GetConstructor(Type.EmptyTypes))
            continue;

          var test = (TestCase)Activator.CreateInstance(type);

          if (null == test)
            continue;
        
          suite.add_all_tests_from_case(test);
        }
      }

      suite.run(reporter, null);
    }

    private static void on_suite_run_complete_listener(TestReporter reporter, TestResult result)
    {
      if (null == reporter)
        reporter = new DefaultTestReporter();
      reporter.log_results(result);
      m_are_unit_tests_in_progress = false;
      TestSuite.on_suite_run_complete_event -= on_suite_run_complete_listener;
    }
  }
}
