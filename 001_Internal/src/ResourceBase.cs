/*
 * Base for pooled components exposing their ResourceID; returning deactivates the object through
 * NGUI, then passes it to ResourceManager's pool.
 */
using UnityEngine;

public abstract class ResourceBase : ValidationBehavior
{
  [SerializeField]
  protected ResourceID m_resource_id;

  public string ResourceFilePath
  {
    get
    {
      return this.m_resource_id.FilePath;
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

  public virtual void return_to_pool(bool send_to_recycling = true)
  {
    NGUITools.SetActive(this, false);
    ResourceManager.return_to_pool(this, send_to_recycling);
  }
}
