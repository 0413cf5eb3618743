/*
 * Builds an integer-to-float lookup table from inspector data on Awake. Hand-entered index values
 * go in first, then multiplier ranges extend earlier values one step at a time. get_value returns
 * 0 for any index that is not in the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IndexBasedFloat : MonoBehaviour
{
  [SerializeField]
  private IndexBasedFloat.DefinitionManual[] m_manual_definitions;
  [SerializeField]
  private IndexBasedFloat.DefinitionMultiplier[] m_multiplier_definitions;
  private Dictionary<int, float> m_table;

  /// <summary>
  /// m_table stays null until setup runs, so calling this method before Awake throws.
  /// </summary>
  public float get_value(int index)
  {
    float num = 0.0f;
    this.m_table.TryGetValue(index, out num);
    return num;
  }

  public void setup()
  {
    // Ranges are processed in ascending Start order, so a range can build on values an earlier
    // range produced. For example, manual index 1 = 10 plus a range 2..4 with multiplier 1.5 gives
    // 2 = 15, 3 = 22.5 and 4 = 33.75.
    Array.Sort<IndexBasedFloat.DefinitionMultiplier>(this.m_multiplier_definitions, (x, y) => x.Start.CompareTo(y.Start));
    this.m_table = new Dictionary<int, float>();
    foreach (IndexBasedFloat.DefinitionManual manualDefinition in this.m_manual_definitions)
    {
      // When manual indexes repeat, the first entry wins. Ranges never overwrite a manual value.
      if (!this.m_table.ContainsKey(manualDefinition.Index))
        this.m_table[manualDefinition.Index] = manualDefinition.Value;
    }
    foreach (IndexBasedFloat.DefinitionMultiplier multiplierDefinition in this.m_multiplier_definitions)
    {
      for (int key = multiplierDefinition.Start; key <= multiplierDefinition.End; ++key)
      {
        if (!this.m_table.ContainsKey(key))
        {
          float num;
          // If the previous key has no value, this key stays empty too, and so does the rest of
          // the range unless a key already has a value.
          if (this.m_table.TryGetValue(key - 1, out num))
            this.m_table[key] = num * multiplierDefinition.Multiplier;
        }
      }
    }
  }

  private void Awake()
  {
    this.setup();
  }

  [Serializable]
  private class DefinitionManual
  {
    [SerializeField]
    private int m_index;
    [SerializeField]
    private float m_value;

    public int Index
    {
      get
      {
        return this.m_index;
      }
    }

    public float Value
    {
      get
      {
        return this.m_value;
      }
    }
  }

  [Serializable]
  private class DefinitionMultiplier
  {
    [SerializeField]
    private int m_start;
    [SerializeField]
    private int m_end;
    [SerializeField]
    private float m_multiplier;

    public int Start
    {
      get
      {
        return this.m_start;
      }
    }

    public int End
    {
      get
      {
        return this.m_end;
      }
    }

    public float Multiplier
    {
      get
      {
        return this.m_multiplier;
      }
    }
  }
}
