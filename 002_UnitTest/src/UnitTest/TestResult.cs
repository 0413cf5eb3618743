/*
 * Accumulates the outcome of a test run: successful method names and failure records are grouped
 * per test class type, while the run count is kept separately by record_test_started, so
 * NumTestsRun need not equal succeeded plus failed. The succeeded and failed totals are recomputed
 * by summing the lists on each read, and the summary methods format the same dictionaries as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnitTest
{
  public class TestResult
  {
    /// <summary>
    /// One failure: the exception raised and the name of the test method that raised it.
    /// </summary>
    public class FailedTestInfo
    {
      public Exception Exception;
      public string MethodName;
    }

    public TestResult()
    {
      NumTestsRun = 0;

      SuccessfulTests = new Dictionary<Type, List<string>>();
      FailedTests = new Dictionary<Type, List<FailedTestInfo>>();
    }

    public Dictionary<Type, List<string>> SuccessfulTests { get; private set; }

    public Dictionary<Type, List<FailedTestInfo>> FailedTests { get; private set; }

    public int NumTestsRun { get; private set; }

    public int NumTestsSucceeded
    {
      get
      {
        int num = 0;
        foreach (KeyValuePair<Type, List<string>> successfulTest in SuccessfulTests)
          num += successfulTest.Value.Count;
        return num;
      }
    }

    public int NumTestsFailed
    {
      get
      {
        int num = 0;
        foreach (KeyValuePair<Type, List<FailedTestInfo>> failedTest in FailedTests)
          num += failedTest.Value.Count;
        return num;
      }
    }

    /// <summary>
    /// Called once per test start, independently of the success or failure calls.
    /// </summary>
    public void record_test_started() { ++NumTestsRun; }

    public void record_test_succeeded(Type test_class_type, string method_name)
    {
      List<string> stringList;
      if (!SuccessfulTests.TryGetValue(test_class_type, out stringList))
      {
        stringList = new List<string>();
        SuccessfulTests[test_class_type] = stringList;
      }
      stringList.Add(method_name);
    }

    /// <summary>
    /// A null error is rejected with an exception, so every FailedTestInfo stored here has a
    /// non-null Exception.
    /// </summary>
    public void record_test_failed(Type test_class_type, Exception error, string method_name)
    {
      if (error == null)
        throw new Exception("Encountered invalid exception.");
      List<FailedTestInfo> failedTestInfoList;
      if (!FailedTests.TryGetValue(test_class_type, out failedTestInfoList))
      {
        failedTestInfoList = new List<FailedTestInfo>();
        FailedTests[test_class_type] = failedTestInfoList;
      }
      failedTestInfoList.Add(new FailedTestInfo() {
        Exception = error,
        MethodName = method_name
      });
    }

    public string get_short_summary()
    {
      return string.Format("Ran {0} tests, {1} succeeded, {2} failed.", NumTestsRun, NumTestsSucceeded,
        NumTestsFailed);
    }

    /// <summary>
    /// Lists each class type, then its methods indented by four spaces, with a blank line between
    /// classes, e.g. "Successful tests:" then "MyTests:" then "    test_a"; class order follows
    /// dictionary enumeration.
    /// </summary>
    public string get_successful_tests_summary()
    {
      return "Successful tests:\n" + string.Join("\n\n", SuccessfulTests.Select(delegate(KeyValuePair<Type, List<string>> kvp) {
        return string.Format("{0}:\n{1}", kvp.Key, string.Join("\n", kvp.Value.Select(delegate(string method_name) { return "    " + method_name; }).ToArray()));
      }).ToArray());
    }

    public string get_failed_tests_summary()
    {
      return "Failed tests:\n" + string.Join("\n\n", FailedTests.Select(delegate(KeyValuePair<Type, List<FailedTestInfo>> kvp) {
        return string.Format("{0}:\n{1}", kvp.Key, string.Join("\n", kvp.Value.Select(delegate(FailedTestInfo info) { return "    " + info.MethodName; }).ToArray()));
      }).ToArray());
    }
  }
}
