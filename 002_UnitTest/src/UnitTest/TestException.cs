/*
 * An exception for test failures that keeps a stack frame with file and line details, which
 * TestCase adds to the failure description.
 */
using System;
using System.Diagnostics;
using CyleBex;

namespace UnitTest
{
	public class TestException : Exception
	{
		private string m_description;
		private StackFrame m_frame;
		
		public string Description
		{
			set
			{
				m_description = value;
			}
			get
			{
				return m_description;
			}
		}
		
		public StackFrame StackFrame
		{
			get
			{
				return m_frame;
			}
		}
		
		public TestException(string msg) : base(msg)
		{
      // Frame 0 is this constructor and frame 1 the method creating the exception, so frame 2 is
      // that method's caller; with fewer frames m_frame stays null.
      int stack_depth = 2;
			StackTrace st = new StackTrace(true);
			if (st == null)
				return;
      
      StackFrame this_frame = null;
      for (int i = 0; i < st.FrameCount; ++i)
      {
        if (i != stack_depth)
          continue;

				this_frame = st.GetFrame(i);
        if (this_frame != null)
        {
          m_frame = this_frame;
          break;
        }
      }
		}
	}
}
