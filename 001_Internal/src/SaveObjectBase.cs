/*
 * Base for objects saved through SaveSystem under keys that begin with SaveKeyBase followed by the
 * object's Hex. cache_save_keys must set Hex before destroy does anything. destroy then unhooks
 * listeners, deletes every matching saved key, and raises a static event that other save objects
 * handle in on_save_object_destroy_listener.
 */
using System;

public abstract class SaveObjectBase
{
    public static event Action<SaveObjectBase> on_save_object_destroy_event;

    private Type m_type;

    public string Hex { get; private set; }

    public string ClassName
    {
        get
        {
            if (m_type == null)
            {
                m_type = GetType();
            }

            // The type is looked up once and cached; the name itself comes from StringCache.
            return StringCache.get_string(m_type);
        }
    }

    protected abstract string SaveKeyBase { get; }

    public virtual void destroy()
    {
        if (string.IsNullOrEmpty(Hex))
        {
            return;
        }

        // Listeners are removed before the event fires, so the destroyed object is not notified of
        // its own destruction.
        remove_listeners();
        SaveSystem.delete_matching_keys(SaveKeyBase + Hex);

        if (on_save_object_destroy_event != null)
        {
            on_save_object_destroy_event(this);
        }
    }

    protected virtual void add_listeners()
    {
        // Removing first means repeated calls keep a single subscription.
        remove_listeners();
        on_save_object_destroy_event += on_save_object_destroy_listener;
    }

    protected virtual void remove_listeners()
    {
        on_save_object_destroy_event -= on_save_object_destroy_listener;
    }

    protected virtual void cache_save_keys(string hex)
    {
        Hex = hex;
    }

    protected virtual void on_save_object_destroy_listener(SaveObjectBase obj)
    {
    }
}
