/*
 * Collects test-case instances, one per test method carrying an accepted attribute, grouped by
 * class, and runs them class by class, with class_setup before and class_shutdown after each
 * group. In play mode the run is a coroutine that waits the configured seconds after setup,
 * between phases and after shutdown; outside play mode the same sequence runs synchronously with
 * no waits. A test's run may return a TestCasePhase naming a follow-up method, which is run in
 * turn until no phase remains. When everything finishes, the static completion event receives the
 * reporter and the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnitTest
{
  public class TestSuite
  {
    private Dictionary<Type, List<TestCase>> m_class_tests;
    private List<Type> m_test_types;

    /// <summary>
    /// A null or empty type list selects the defaults: UnitTestMethod plus one attribute for the
    /// environment, which is DeviceUnitTestMethod in a player build, EditorPlayUnitTestMethod in
    /// editor play mode, and EditorUnitTestMethod otherwise.
    /// </summary>
    public TestSuite(Type[] specific_test_types = null)
    {
      m_class_tests = new Dictionary<Type, List<TestCase>>();
      if (specific_test_types == null)
        m_test_types = new List<Type>();
      else
        m_test_types = new List<Type>(specific_test_types);

      if (m_test_types.Count != 0)
        return;

      m_test_types.Add(typeof(UnitTestMethod));
      if (!Application.isEditor)
        m_test_types.Add(typeof(DeviceUnitTestMethod));
      else if (Application.isPlaying)
        m_test_types.Add(typeof(EditorPlayUnitTestMethod));
      else
        m_test_types.Add(typeof(EditorUnitTestMethod));
    }

    ~TestSuite()
    {
      m_class_tests = null;
      m_test_types = null;
    }

    public static event Action<TestReporter, TestResult> on_suite_run_complete_event;

    /// <summary>
    /// The given instance only supplies the type; for every public method and every accepted
    /// attribute instance on it, a fresh TestCase is built from the type's first public constructor
    /// with no arguments and bound to that method. A method carrying two accepted attributes, e.g.
    /// UnitTestMethod and DeviceUnitTestMethod, therefore yields two test instances.
    /// </summary>
    public void add_all_tests_from_case(TestCase test)
    {
      if (test == null)
        throw new Exception("Invalid test case encountered.");
      List<TestCase> testCaseList = null;
      Type type = test.GetType();

      if (!m_class_tests.TryGetValue(type, out testCaseList))
      {
        testCaseList = new List<TestCase>();
        m_class_tests[type] = testCaseList;
      }

      foreach (MethodInfo method in type.GetMethods())
      {
        foreach (Type testType in m_test_types)
        {
          object[] allAttributes = method.GetCustomAttributes(testType, false);
          foreach (object attribute in allAttributes)
          {
            Attribute methodAttribute = attribute as Attribute;

            if (methodAttribute == null)
              continue;

            ConstructorInfo[] constructors = type.GetConstructors();

            if (0 >= constructors.Length)
              continue;

            TestCase new_test = constructors[0].Invoke(null) as TestCase;
            new_test.set_test_method(method.Name);

            testCaseList.Add(new_test);
          }
        }
      }
    }

    public void run(TestReporter reporter, TestResult result)
    {
      if (Application.isPlaying)
        CoroutineManager.Instance.start_coroutine(new object(), "TestSuite.run_coroutine",
          run_coroutine(reporter, result));
      else
        run_editor_mode_tests(reporter, result);
    }

    private void run_editor_mode_tests(TestReporter reporter, TestResult result)
    {
      foreach (KeyValuePair<Type, List<TestCase>> kvp in m_class_tests)
      {
        List<TestCase> tests = kvp.Value;
        
        if (tests.Count == 0)
          continue;

        // Setup and shutdown are invoked on the first instance only, once per class group.
        tests[0].class_setup();

        foreach (TestCase test in tests)
        {
          TestCasePhase phase;
          result = test.run(result, out phase);

          // A phase whose method lacks UnitTestMethod runs that method and yields the next phase;
          // a missing method, an empty name, or a method marked UnitTestMethod ends the chain.
          while (phase != null)
          {
            if (!string.IsNullOrEmpty(phase.TestPhaseMethodName))
            {
              MethodInfo phaseMethod = test.GetType().GetMethod(phase.TestPhaseMethodName);

              if (phaseMethod == null)
                break;

              object[] attributes = phaseMethod.GetCustomAttributes(typeof(UnitTestMethod), false);

              if (0 == attributes.Length)
              {
                result = test.run(result, out phase, phase.TestPhaseMethodName);
                continue;
              }
            }

            phase = null;
          }
        }

        tests[0].class_shutdown();
      }

      // A null result is replaced with an empty TestResult before listeners receive it.
      if (on_suite_run_complete_event != null)
        on_suite_run_complete_event(reporter, result ?? new TestResult());
    }

    private IEnumerator run_coroutine(TestReporter reporter, TestResult result)
    {
      foreach (KeyValuePair<Type, List<TestCase>> kvp in m_class_tests)
      {
        List<TestCase> tests = kvp.Value;

        if (tests.Count == 0)
          continue;

        tests[0].class_setup();

        yield return new WaitForSeconds(tests[0].PostClassSetupWaitSeconds);

        foreach (TestCase test in tests)
        {
          TestCasePhase phase;
          result = test.run(result, out phase);

          while (phase != null)
          {
            yield return new WaitForSeconds(phase.SecondsToWait);

            if (!string.IsNullOrEmpty(phase.TestPhaseMethodName))
            {
              MethodInfo phaseMethod = test.GetType().GetMethod(phase.TestPhaseMethodName);
              if (phaseMethod == null)
                break;

              object[] attributes = phaseMethod.GetCustomAttributes(typeof(UnitTestMethod), false);
              if (0 == attributes.Length)
              {
                result = test.run(result, out phase, phase.TestPhaseMethodName);
                continue;
              }
            }

            phase = null;
          }
        }

        tests[0].class_shutdown();

        yield return new WaitForSeconds(tests[0].PostClassShutdownWaitSeconds);
      }

      if (on_suite_run_complete_event != null)
        on_suite_run_complete_event(reporter, result ?? new TestResult());
    }
  }
}
