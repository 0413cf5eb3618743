/*
 * Base for persisted queue entries; it turns an integer priority into a hex string for their save
 * keys.
 */
using UnityEngine;

public abstract class QueuedObject : SaveObjectBase
{
    public abstract void cache_values();
    public abstract void set_priority(int priority);

    protected QueuedObject() : base()
    {
        
    }

    protected virtual void cache_save_keys(int priority)
    {
        base.cache_save_keys(StringHelper.to_hex(priority));
    }
}
