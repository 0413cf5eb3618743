/*
 * Abstract serializable base for definitions that carry a sort weight, an editor display name, a
 * unique id and a class name.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class DefinitionBase : ISortable
{
  public const    string      DELETE_ME           = "DELETE_ME";

  private         Type        m_type              = null;
  [HideInInspector]
  [SerializeField]
  protected       string      m_editor_display_name = string.Empty;
  [HideInInspector]
  [SerializeField]
  protected       string      m_unique_id         = string.Empty;

  public virtual int           SortWeight        { get; set; }
  /// <summary>
  /// Looks up GetType() on first use, keeps it, and returns StringCache's string for that type.
  /// </summary>
  public string ClassName
  {
    get
    {
      if ( m_type == null )
      {
        m_type = GetType();
      }
      return StringCache.get_string(m_type);
    }
  }

  public virtual string DisplayName
  {
    get
    {
      return "TODO";
    }
  }

  public string EditorDisplayName
  {
    get
    {
      return m_editor_display_name;  
    }
  }

  public virtual string UniqueID
  {
    get
    {
      return m_unique_id;
    }
  }
}
