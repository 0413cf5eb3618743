/*
 * Replaces TestReporter's console output: log_summary checks for a result and log_failure reads a
 * TestException's description by exact type, but neither writes anything.
 */
using System;
using CyleBex;

public class DefaultTestReporter : UnitTest.TestReporter
{
  public DefaultTestReporter() : base()
  {
  }
  
  protected override void log_summary()
  {
    if (Result != null)
    {
    }
  }
  
  protected override void log_failure(Exception error)
  {
    if (error != null)
    {
      string description = string.Empty;
      
      if (typeof(UnitTest.TestException) == error.GetType())
      {
        UnitTest.TestException test_exception = error as UnitTest.TestException;
        description = test_exception.Description;
      }
    }
  }
}
