/*
 * A singleton that spawns visual effects from configured resource IDs, tracks them while alive and
 * returns them to the resource pool when they report completion. Each public spawn path resolves a
 * type or lineage to a ResourceID. It then goes through the private spawn, which creates the
 * object under the temp container, positions it and calls on_spawned. Completion events route to
 * return_to_pool, which queues effects parented elsewhere for one shared deferred reparent. setup
 * subscribes to completion events, and shutdown unsubscribes and pools whatever is still tracked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VisualEffectsManager : ManagerSingleton<VisualEffectsManager>
{
    [SerializeField] private Transform m_temp_object_container;
    [SerializeField] private VisualEffectResourceID[] m_resource_ids;
    [SerializeField] private VisualEffectMaturationResourceID[] m_resource_ids_maturation;

    /// <summary>
    /// Effects disabled while under another parent, waiting for the deferred move back under the
    /// temp container.
    /// </summary>
    private static List<VisualEffect> s_pending_visual_effects = new List<VisualEffect>(100);
    /// <summary>
    /// Effects spawned and not yet returned. Membership decides whether return_to_pool pools an
    /// effect or destroys it.
    /// </summary>
    private static List<VisualEffect> s_spawned_visual_effects = new List<VisualEffect>(100);
    private static Coroutine s_wait_to_reset_parent = null;
    //------------------------------------------------------
    public static Transform TempObjContainer { get { return Data.m_temp_object_container; } }
    //------------------------------------------------------
    public static void setup()
    {
        add_listeners();
    }
    //------------------------------------------------------
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // The stopped coroutine can no longer clear this handle itself, so it is reset here.
        s_wait_to_reset_parent = null;
    }
    //------------------------------------------------------
    public static void shutdown()
    {
        remove_listeners();
        pool_all_visual_effects();
    }
    //------------------------------------------------------    
    public static VisualEffect spawn(VisualEffectType visual_effect_type, Transform parent, float duration_override = 0)
    {
        // Spawns at the parent's world position and then reparents the effect.
        if (parent == null || visual_effect_type == VisualEffectType.Invalid)
            return null;
        var effect = spawn(visual_effect_type, parent.position, duration_override);
        if (effect == null)
            return null;
        UIHelper.set_parent(effect, parent);
        return effect;
    }
    //------------------------------------------------------
    public static VisualEffect spawn(VisualEffectType visual_effect_type, Vector3 position, float duration_override = 0)
    {
        if (visual_effect_type == VisualEffectType.Invalid)
            return null;
        // Searches only the plain resource list. Maturation entries are reached through
        // spawn_maturation.
        var resouce_id = Data.m_resource_ids.find(x => x.VisualEffectType == visual_effect_type);
        if (resouce_id == null)
            return null;
        return spawn(resouce_id.ResourceID, position, duration_override);
    }
    //------------------------------------------------------
    public static VisualEffect spawn_maturation(VisualEffectType visual_effect_type, Transform t, float duration_override = 0)
    {
        if (visual_effect_type == VisualEffectType.Invalid)
            return null;
        var resouce_id = Data.m_resource_ids_maturation.find(x => x.VisualEffectType == visual_effect_type);
        if (resouce_id == null)
            return null;
        // Goes through the private overload, which also copies the target's layer and zeroes local
        // rotation.
        return spawn(resouce_id, t, duration_override);
    }
    //------------------------------------------------------
    public static VisualEffect spawn_maturation(LineageType lineage_type, double maturation_time, Transform t)
    {
        if (lineage_type == LineageType.Invalid)
            return null;
        // Matches the lineage and any entry whose threshold is at or below maturation_time. A null
        // match makes the private spawn return null.
        var resource_id = Data.m_resource_ids_maturation.find(x => x.LineageType == lineage_type && maturation_time >= x.MaturationThreshold);
        return spawn(resource_id, t);
    }
    //------------------------------------------------------
    private static void add_listeners()
    {
        // Removing first keeps repeated setup calls from subscribing the listener twice.
        remove_listeners();
        VisualEffect.on_visual_effect_complete_event += on_visual_effect_complete_listener;
    }
    //------------------------------------------------------
    private static void remove_listeners()
    {
        VisualEffect.on_visual_effect_complete_event -= on_visual_effect_complete_listener;
    }
    //------------------------------------------------------
    private static void on_wait_to_reset_parent()
    {
        s_wait_to_reset_parent = null;
        for (var i = 0; i < s_pending_visual_effects.Count; i++)
        {
            reset_parent(s_pending_visual_effects[i]);
        }
        s_pending_visual_effects.Clear();
    }
    //------------------------------------------------------
    private static void pool_all_visual_effects()
    {
        // Destroyed effects compare as null, and return_to_pool ignores them without removing
        // them, so they are purged here to keep the loop finite.
        s_spawned_visual_effects.RemoveAll(x => x == null);
        while (s_spawned_visual_effects.Count > 0)
        {
            // Index 0 is in the tracked list, so return_to_pool reaches its Remove and the count
            // drops on every pass.
            return_to_pool(s_spawned_visual_effects[0]);
        }
    }
    //------------------------------------------------------
    private static void reset_parent(VisualEffect visual_effect)
    {
        if (visual_effect == null)
            return;
        visual_effect.Parent = Data.m_temp_object_container;
    }
    //------------------------------------------------------
    private static void return_to_pool(VisualEffect visual_effect)
    {
        if (visual_effect == null)
            return;
        visual_effect.gameObject.SetActive(false);
        // Reparenting is queued and flushed later by one scheduled call for all pending effects.
        if (visual_effect.Parent != Data.m_temp_object_container)
        {
            s_pending_visual_effects.Add(visual_effect);
            wait_to_call(on_wait_to_reset_parent, ref s_wait_to_reset_parent);
        }
        // An effect that was never tracked here and is not already pooled is destroyed instead of
        // pooled.
        if (!s_spawned_visual_effects.Contains(visual_effect) && !ResourceManager.is_in_pool(visual_effect))
        {
            visual_effect.destroy_object();
            return;
        }
        s_spawned_visual_effects.Remove(visual_effect);
        ResourceManager.return_to_pool(visual_effect);
    }
    //--------------------------------------------------------------------------
    private static VisualEffect spawn(VisualEffectMaturationResourceID resource_id, Transform t, float duration_override = 0)
    {
        if (resource_id == null || t == null)
            return null;
        var visual_effect = spawn(resource_id.ResourceID, t.position, duration_override);
        if (visual_effect != null)
        {
            // Takes the layer ZooHelper reports for the target, so the effect renders on the same
            // layer as it.
            NGUITools.SetLayer(visual_effect.gameObject, ZooHelper.get_layer(t));
            visual_effect.Parent = t;
            visual_effect.transform.localRotation = Quaternion.identity;
        }
        return visual_effect;
    }
    //--------------------------------------------------------------------------
    private static VisualEffect spawn(ResourceID resouce_id, Vector3 position, float duration_override = 0)
    {
        if (resouce_id == null)
            return null;
        // Always created under the temp container; callers reparent afterwards.
        var visual_effect = ResourceManager.create<VisualEffect>(resouce_id, Data.m_temp_object_container);
        if (visual_effect == null)
            return null;
        // A reused instance still queued for reparenting is dropped from the queue, so the
        // deferred call does not pull it away from its new parent.
        s_pending_visual_effects.Remove(visual_effect);
        visual_effect.gameObject.SetActive(true);
        visual_effect.Position = position;
        // If on_spawned returns false, null is returned and the effect is never added to the
        // tracked list.
        if (!visual_effect.on_spawned(duration_override))
            return null;
        s_spawned_visual_effects.Add(visual_effect);
        return visual_effect;
    }
    //--------------------------------------------------------------------------
    private static void on_visual_effect_complete_listener(VisualEffect visual_effect)
    {
        return_to_pool(visual_effect);
    }
    //--------------------------------------------------------------------------
}
