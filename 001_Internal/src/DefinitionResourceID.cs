/*
 * Serializable definition holding one inspector-set ResourceID; its sort weight is always 0 and
 * ignores assignment.
 */
using System;
using UnityEngine;

[Serializable]
public class DefinitionResourceID : DefinitionBase
{
  [SerializeField]
  private ResourceID m_resource_id;

  public override int SortWeight
  {
    get
    {
      return 0;
    }
    set
    {
    }
  }

  public ResourceID ResourceID
  {
    get
    {
      return this.m_resource_id;
    }
  }
}
