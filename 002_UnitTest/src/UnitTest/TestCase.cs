/*
 * Runs one named test method on a TestCase subclass by reflection and records the outcome in a
 * TestResult. A test may return a TestCasePhase naming the next method and a wait in seconds, and
 * the caller passes that name back in. run calls setup only for the first phase and shutdown only
 * once no further phase is returned. Methods marked UnitTestDisableLogging run with DebugManager's
 * log level at LogNone, and the level is restored afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;
using CyleBex;

namespace UnitTest
{
	public class TestCasePhase
	{
		public float SecondsToWait
		{
			get;
			private set;
		}
		
		public string TestPhaseMethodName
		{
			get;
			private set;
		}
		
		public TestCasePhase(string method_name, float seconds_to_wait)
		{
			TestPhaseMethodName = method_name;
			SecondsToWait = seconds_to_wait;
		}
	}
	
	public class TestCase
	{
		private string m_test_method;
		private Exception m_caught_exception;
		
		public TestCase()
		{
		}
    
		public virtual float PostClassSetupWaitSeconds
		{
			get
			{
				return 0f;
			}
		}
    
		public virtual float PostClassShutdownWaitSeconds
		{
			get
			{
				return 0f;
			}
		}
    
		public virtual void class_setup()
		{
		}
		
		public virtual void class_shutdown()
		{
		}

		public virtual void setup()
		{
		}
		
		public virtual void shutdown()
		{
		}
		
		public void set_test_method(string method)
		{
			m_test_method = method;
		}
        
		/// <summary>
		/// Each phase call records one start and one success or failure. A failing phase leaves
		/// next_phase null, so shutdown runs and the test ends there.
		/// </summary>
		public TestResult run(TestResult result, out TestCasePhase next_phase, string current_phase_method_name = null)
		{
			next_phase = null;
			if (m_test_method == null)
			{
				throw new Exception("Invalid test method encountered, be sure to call TestCase::SetTestMethod()");
			}
            
			Type type = this.GetType();
            
			bool first_phase = true;
			MethodInfo method;
			if (string.IsNullOrEmpty(current_phase_method_name) == true)
			{
				// Type.GetMethod(string) finds public methods only, so test and phase methods must
				// be public.
				method = type.GetMethod(m_test_method);
			}
			else
			{
				method = type.GetMethod(current_phase_method_name);
				first_phase = false;
			}
			
			if (method == null)
			{
				throw new Exception("Test method: " + m_test_method + " does not exist in class: " + type);
			}

			if (result == null)
			{
				result = new TestResult();
			}

			if (first_phase == true)
			{
				setup();
			}
			
			result.record_test_started();
			
			object[] all_attribs = method.GetCustomAttributes(false);
			object[] disable_logging_arr = Array.FindAll(all_attribs, x => x is UnitTestDisableLogging);
			bool disable_logging = (disable_logging_arr.Length != 0);
      LogLevel current_log_level = DebugManager.LogLevel;
			
			try
			{
      try
				{
          if (disable_logging == true)
            DebugManager.LogLevel = LogLevel.LogNone;
          
					object phase_result = method.Invoke(this, null);
          DebugManager.LogLevel = current_log_level;
					if (phase_result != null && phase_result is TestCasePhase)
						next_phase = (TestCasePhase)phase_result;
				}
	    	catch (System.Reflection.TargetInvocationException ex)
				{
          DebugManager.LogLevel = current_log_level;
					m_caught_exception = ex;
					
					// The type must match exactly: a subclass of TestException does not get the
					// file and line description.
					if (ex.InnerException != null && typeof(TestException) == ex.InnerException.GetType())
					{
						TestException test_exception = ex.InnerException as TestException;
            
						test_exception.Description = "Failed: " + GetType() + "." + m_test_method + "()";
						if (test_exception.StackFrame != null)
						{
							test_exception.Description += " in File: " + Path.GetFileName(test_exception.StackFrame.GetFileName());
							test_exception.Description += " on Line: " + test_exception.StackFrame.GetFileLineNumber();
						}
					}
          
					// Rethrowing the inner exception lets the outer catch record the test's own
					// exception rather than the reflection wrapper.
					throw m_caught_exception.InnerException;
				}

				result.record_test_succeeded(type, m_test_method);
			}
			catch (Exception e)
			{
				result.record_test_failed(type, e, m_test_method);
			}

			if (next_phase == null || string.IsNullOrEmpty(next_phase.TestPhaseMethodName) == true)
				shutdown();
      
			return result;
		}
	}
}
