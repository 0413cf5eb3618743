/*
 * Marker attributes read by TestSuite to select test methods; the three environment attributes
 * allow repeats on one method, and each repeat makes the suite create another test instance.
 */
using System;

namespace UnitTest
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public class EditorUnitTestMethod : Attribute { }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public class EditorPlayUnitTestMethod : Attribute { }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public class DeviceUnitTestMethod : Attribute { }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  public class UnitTestMethod : Attribute { }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  public class UnitTestDisableLogging : Attribute { }
}
