/*
 * Tracks objects created while unit testing is active, and destroys the GameObjects among them
 * when a test suite run completes. The static constructor subscribes to that completion event the
 * first time the class is used. The cleanup is therefore wired only after an add or remove call
 * has run.
 */
using System;
using System.Collections.Generic;
using UnitTest;
using UnityEngine;

public sealed class SingletonUnitTestMode
{
  private static List<object> s_unit_test_instance_objects = new List<object>();
    
  static SingletonUnitTestMode()
  {
    TestSuite.on_suite_run_complete_event += on_suite_run_complete_listener;
  }
  
  //Use this method to add any unit test objects that were instanced into the scene  
  public static void add_test_instance_object(object unit_test_object)
  {
    // Outside unit testing the call is ignored, so no object is tracked.
    if (UnitTestManager.IsUnitTestingActive == false)
      return;
    
    if (unit_test_object != null && s_unit_test_instance_objects.Contains(unit_test_object) == false)
      s_unit_test_instance_objects.Add(unit_test_object);
  }

  //Use this method to remove any unit test objects that were instanced into the scene
  public static void remove_test_instance_object(object unit_test_object)
  {
    if (UnitTestManager.IsUnitTestingActive == false)
      return;
    
    if (unit_test_object != null && s_unit_test_instance_objects.Contains(unit_test_object) == true)
      s_unit_test_instance_objects.Remove(unit_test_object);
  }
  
  private static void destroy_unit_test_objects()
  {
    // Non-GameObject entries are only dropped from the list; GameObject.Destroy defers the actual
    // destruction until the end of the frame.
    for (int i = 0; i < s_unit_test_instance_objects.Count; ++i)
    {
      object unit_object = s_unit_test_instance_objects[i];
      if (unit_object != null && unit_object is GameObject)
        GameObject.Destroy((GameObject)(unit_object));
      
      unit_object = null;
    }
    
    s_unit_test_instance_objects.Clear();
  }
  
  private static void on_suite_run_complete_listener(TestReporter reporter, TestResult result)
  {
    destroy_unit_test_objects();
  }
}
