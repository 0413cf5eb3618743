/*
 * A console reporter for a TestResult. log_results keeps the result, prints its short summary,
 * then passes each failed test's exception to log_failure. Subclasses override those two protected
 * steps to change the output.
 */
using System;

namespace UnitTest
{
	public class TestReporter
	{
		protected TestResult m_result;
		
		public TestReporter()
      : base()
		{
		}
    
    protected TestResult Result
    {
      get { return m_result; }
    }

    #region TestReporter Virtual Methods

		public virtual void log_results(TestResult result)
		{
      m_result = result;
      
			log_summary();

      if (m_result != null)
      {
        // FailedTests is walked as key and list pairs, and every entry in each list is reported.
        foreach (var failed_test_list in m_result.FailedTests)
        {
          foreach (var failed_test_info in failed_test_list.Value)
          {
            log_failure(failed_test_info.Exception);
          }
        }
      }
		}
    #endregion
    
    #region Virtual Protected Methods
    protected virtual void log_summary()
    {
			if (m_result == null)
			{
        System.Console.WriteLine("No test results to report, did you add test cases to the test suite?");
				return;
			}
      
      System.Console.WriteLine(m_result.get_short_summary() + "\n");
    }
    
    protected virtual void log_failure(Exception error)
    {
      if (error != null)
      {
        // For an exact TestException the description set by TestCase is printed first; the
        // exception text follows for every failure.
        if (typeof(TestException) == error.GetType())
        {
          TestException test_exception = error as TestException;
          System.Console.WriteLine(test_exception.Description);
        }
        
        System.Console.WriteLine(error + "\n");
      }
    }
    #endregion
	}
}
