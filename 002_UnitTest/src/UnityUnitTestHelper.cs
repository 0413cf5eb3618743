/*
 * Builds MonoBehaviour instances for tests and injects values into their SerializeField fields by
 * reflection.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

public sealed class UnityUnitTestHelper
{
  public static T create_unit_test_object<T>(GameObject parent_object = null,
    Dictionary<string, object> serialized_fields = null) where T : MonoBehaviour
  {
    // A fresh parent is left inactive, so Unity defers Awake and OnEnable of the added component
    // until activation, letting the injected fields be set first.
    if (null == parent_object)
    {
      parent_object = new GameObject();
      parent_object.SetActive(false);
    }

    T instance_object = parent_object.AddComponent<T>();

    if (null != serialized_fields)
    {
      foreach (KeyValuePair<string, object> kvp in serialized_fields)
        set_serialized_field(instance_object, kvp.Key, kvp.Value);
    }

    return instance_object;
  }

  private static void set_serialized_field(MonoBehaviour instance_object, string fieldname, object value)
  {
    FieldInfo instance_field = null;
    // Walks up the base types because GetField on a derived type does not return private fields
    // declared in a base class.
    for (System.Type type = instance_object.GetType(); null != type; type = type.BaseType)
    {
      instance_field = type.GetField(fieldname, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
      if (null != instance_field)
        break;
    }

    if (null == instance_field)
    {
      LoggerUtilities.log_raw(
        string.Format("A private, instance field of {0} was not found in {1}, or any base types.", fieldname,
          instance_object.GetType().Name), string.Empty, LogLevel.LogVerbose);
      return;
    }

    // Only fields marked SerializeField are written; a missing field, or an unmarked one even if
    // public, is just logged at verbose level and skipped.
    object[] customAttributes = instance_field.GetCustomAttributes(true);

    bool hasAttribute = false;
    for (int i = 0; i < customAttributes.Length; ++i)
    {
      object serializeAttribute = customAttributes[i] as SerializeField;

      if (null == serializeAttribute)
        continue;

      hasAttribute = true;
      break;
    }

    if (hasAttribute)
      instance_field.SetValue(instance_object, value);
    else
      LoggerUtilities.log_raw(
        string.Format("The field {0} did not have the SerializeField attribute in {1}", fieldname,
          instance_object.GetType().Name), string.Empty, LogLevel.LogVerbose);
  }
}
