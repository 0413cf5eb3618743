/*
 * Serves interstitials from InternalInterstitial subclasses found by reflection, through the
 * IInterstitial interface and the AdWrapperBase lifecycle. add_placement builds, on first use, one
 * instance of every concrete subclass in the loaded assemblies, keyed by Identifier, and maps a
 * placement id to an ordered waterfall of those instances. show, cache and has_cached walk a
 * placement's waterfall and act on the first instance whose can_show is true. After initialize
 * subscribes, the static InternalInterstitial events are relayed to the callback object as pairs
 * of SendMessage calls. Both maps are static and shared by all adapter instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

public class InternalInterstitialAdapter : AdWrapperBase, IInterstitial
{
    /// <summary>
    /// Keyed by placement id. Each value is the waterfall, in the order the ids were given to
    /// add_placement.
    /// </summary>
    private static Dictionary<string, IEnumerable<InternalInterstitial>> s_placement_to_waterfall_map = new Dictionary<string, IEnumerable<InternalInterstitial>>();
    /// <summary>
    /// Null means the instances have not been built. The first add_placement builds them, and
    /// shutdown sets this back to null so the next add_placement creates fresh instances.
    /// </summary>
    private static Dictionary<string, InternalInterstitial> s_id_to_instantiated_interstitial_map = null;

    /// <summary>
    /// Every send_message_* call dereferences this field. initialize must therefore run first and
    /// must find an object by that name; otherwise any event or failed show throws.
    /// </summary>
    private GameObject m_ad_system_object;

    public override string get_identity()
    {
        return "InternalInterstitial";
    }

    public override void initialize(string callback_handler)
    {
        m_ad_system_object = GameObject.Find(callback_handler);

        // The events are static, so calling initialize twice without shutdown subscribes twice and
        // every event is relayed twice.
        InternalInterstitial.on_show_event += on_internal_interstitial_show_listener;
        InternalInterstitial.on_click_event += on_internal_interstitial_click_listener;
        InternalInterstitial.on_dismiss_event += on_internal_interstitial_dismiss_listener;
        InternalInterstitial.on_fail_event += on_internal_interstitial_fail_listener;
    }

    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    { 
    }

    public override void shutdown()
    {
        InternalInterstitial.on_show_event -= on_internal_interstitial_show_listener;
        InternalInterstitial.on_click_event -= on_internal_interstitial_click_listener;
        InternalInterstitial.on_dismiss_event -= on_internal_interstitial_dismiss_listener;
        InternalInterstitial.on_fail_event -= on_internal_interstitial_fail_listener;

        // Clears the placements as well, so placements must be added again after a later
        // initialize.
        s_placement_to_waterfall_map.Clear();
        s_id_to_instantiated_interstitial_map = null;
    }
    
    /// <summary>
    /// For example, add_placement("p1", ["a", "", "x", "b"]), where only a and b are known
    /// identifiers, maps p1 to [a, b]. Empty and unknown ids are dropped silently. Adding the same
    /// placement again replaces its waterfall. A null or empty placement id, or an empty waterfall,
    /// leaves the maps unchanged.
    /// </summary>
    public static void add_placement(string placement_id, IEnumerable<string> interstitial_waterfall)
    {
        if (string.IsNullOrEmpty(placement_id))
            return;

        if (interstitial_waterfall == null || !interstitial_waterfall.Any())
            return;

        if (s_id_to_instantiated_interstitial_map == null)
            setup_internal_interstitials();

        List<InternalInterstitial> interstitials = new List<InternalInterstitial>();
        foreach (string id in interstitial_waterfall)
        {
            if (string.IsNullOrEmpty(id))
                continue;

            InternalInterstitial instantiated_interstitial = null;
            if (!s_id_to_instantiated_interstitial_map.TryGetValue(id, out instantiated_interstitial))
                continue;

            interstitials.Add(instantiated_interstitial);
        }

        // If no id resolves, the placement maps to an empty list, and show and cache then report a
        // failed load instead of an unknown placement.
        s_placement_to_waterfall_map[placement_id] = interstitials;
    }

    public static Dictionary<string, InternalInterstitial> get_all_interstitials()
    {
        // Returns the live shared map, or null before the first add_placement.
        return s_id_to_instantiated_interstitial_map;
    }

    public static IEnumerable<InternalInterstitial> get_interstitials_for_placement(string placement)
    {
        IEnumerable<InternalInterstitial> interstitials;
        // Returns an empty sequence for an unknown placement, so callers never get null. A null
        // placement makes TryGetValue throw.
        s_placement_to_waterfall_map.TryGetValue(placement, out interstitials);

        return interstitials != null ? interstitials : Enumerable.Empty<InternalInterstitial>();
    }

    private static void setup_internal_interstitials()
    {
        s_id_to_instantiated_interstitial_map = new Dictionary<string, InternalInterstitial>();

        IEnumerable<InternalInterstitial> interstitials = instantiate_internal_interstitials();
        foreach (var interstitial in interstitials)
        {
            // The lazy query runs here, exactly once. If two types share an Identifier, the one
            // enumerated later wins.
            s_id_to_instantiated_interstitial_map[interstitial.Identifier] = interstitial;
        }
    }

    // Find all classes in the current AppDomain's assemblies that are non-abstract subclasses of InternalInterstitial.
    // For each class type found, create a new instance.
    // Return all the instances as an ienumerable.
    private static IEnumerable<InternalInterstitial> instantiate_internal_interstitials()
    {
        // LINQ is deferred, so instances are created only when this sequence is enumerated. Every
        // enumeration would create new objects, which is why setup enumerates it once into the
        // map. Types that fail to construct are filtered out.
        IEnumerable<InternalInterstitial> interstitials =
            find_internal_interstitial_types().Select((t) => new { t = t, interstitial = create_internal_interstitial(t) })
                                              .Where((a) => a.interstitial != null)
                                              .Select((a) => a.interstitial);

        return interstitials;
    }

    private static IEnumerable<Type> find_internal_interstitial_types()
    {
        // IsAssignableFrom also matches InternalInterstitial itself, so it is instantiated too
        // unless it is abstract. GetTypes throws ReflectionTypeLoadException if an assembly's
        // types cannot be loaded.
        IEnumerable<Type> types = from assembly in AppDomain.CurrentDomain.GetAssemblies()
                                  from t in assembly.GetTypes()
                                  where typeof(InternalInterstitial).IsAssignableFrom(t) && !t.IsAbstract
                                  select t;

        return types;
    }
    
    private static InternalInterstitial create_internal_interstitial(Type type)
    {
        try
        {
            // A type without a public parameterless constructor, or one whose constructor throws,
            // yields null and is skipped.
            return (InternalInterstitial)Activator.CreateInstance(type);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private void on_internal_interstitial_show_listener(InternalInterstitial interstitial)
    {
        // The alias sent comes from the interstitial's PlacementAlias property, not from the alias
        // passed to show.
        send_message_interstitial_displayed(interstitial.PlacementAlias);
    }

    private void on_internal_interstitial_click_listener(InternalInterstitial interstitial, string button_identifier)
    {
        send_message_interstitial_clicked(interstitial.PlacementAlias);
    }

    private void on_internal_interstitial_dismiss_listener(InternalInterstitial interstitial)
    {
        send_message_interstitial_dismissed(interstitial.PlacementAlias);
    }

    private void on_internal_interstitial_fail_listener(InternalInterstitial interstitial)
    {
        send_message_interstitial_failed_to_load(interstitial.PlacementAlias);
    }

    private string get_provider_and_placement(string placement_alias)
    {
        // For example, the alias "menu" produces "InternalInterstitial_menu".
        return get_identity() + "_" + placement_alias;
    }

    /// <summary>
    /// placement_id selects the waterfall, and placement_alias is used only for messages. On
    /// success nothing is sent here; the displayed message arrives later through on_show_event. An
    /// unknown id, or a waterfall with no showable entry, reports a failed load.
    /// </summary>
    void IInterstitial.show(string placement_alias, string placement_id)
    {
        IEnumerable<InternalInterstitial> waterfall = null;

        if (!s_placement_to_waterfall_map.TryGetValue(placement_id, out waterfall))
        {
            send_message_interstitial_failed_to_load(placement_alias);
            return;
        }

        foreach (InternalInterstitial interstitial in waterfall)
        {
            if (interstitial.can_show())
            {
                interstitial.show(placement_alias, placement_id);
                return;
            }
        }

        send_message_interstitial_failed_to_load(placement_alias);
    }

    /// <summary>
    /// Nothing is loaded. Caching succeeds exactly when show would currently find a showable entry,
    /// and then reports loaded.
    /// </summary>
    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        IEnumerable<InternalInterstitial> waterfall = null;
        if (!s_placement_to_waterfall_map.TryGetValue(placement_id, out waterfall))
        {
            send_message_interstitial_failed_to_load(placement_alias);
            return;
        }

        foreach (InternalInterstitial interstitial in waterfall)
        {
            if (interstitial.can_show())
            {
                send_message_interstitial_loaded(placement_alias);
                return;
            }
        }

        send_message_interstitial_failed_to_load(placement_alias);
    }

    /// <summary>
    /// Performs the same can_show walk as show and cache, but sends no messages.
    /// </summary>
    bool IInterstitial.has_cached(string placement_id)
    {
        IEnumerable<InternalInterstitial> waterfall = null;
        if (!s_placement_to_waterfall_map.TryGetValue(placement_id, out waterfall))
        {
            return false;
        }

        foreach (InternalInterstitial interstitial in waterfall)
        {
            if (interstitial.can_show())
            {
                return true;
            }
        }

        return false;
    }

    void IInterstitial.on_pause()
    {
    }

    void IInterstitial.on_unpause()
    {
    }

    void IInterstitial.on_quit()
    {
    }

    // Interstitial events.
    private void send_message_interstitial_failed_to_load(string placement_alias)
    {
        // Every event goes to two receivers in turn, the listener and its track_ counterpart, with
        // the same provider-and-placement string.
        string provider_and_placement = get_provider_and_placement(placement_alias);
        m_ad_system_object.SendMessage("interstitial_failed_to_load_listener", provider_and_placement);
        m_ad_system_object.SendMessage("track_interstitial_failed_to_load_listener", provider_and_placement);
    }

    private void send_message_interstitial_loaded(string placement_alias)
    {
        string provider_and_placement = get_provider_and_placement(placement_alias);
        m_ad_system_object.SendMessage("interstitial_loaded_listener", provider_and_placement);
        m_ad_system_object.SendMessage("track_interstitial_loaded_listener", provider_and_placement);
    }

    private void send_message_interstitial_displayed(string placement_alias)
    {
        string provider_and_placement = get_provider_and_placement(placement_alias);
        m_ad_system_object.SendMessage("interstitial_displayed_listener", provider_and_placement);
        m_ad_system_object.SendMessage("track_interstitial_displayed_listener", provider_and_placement);
    }

    private void send_message_interstitial_clicked(string placement_alias)
    {
        string provider_and_placement = get_provider_and_placement(placement_alias);
        m_ad_system_object.SendMessage("interstitial_clicked_listener", provider_and_placement);
        m_ad_system_object.SendMessage("track_interstitial_clicked_listener", provider_and_placement);
    }

    private void send_message_interstitial_dismissed(string placement_alias)
    {
        string provider_and_placement = get_provider_and_placement(placement_alias);
        m_ad_system_object.SendMessage("interstitial_dismissed_listener", provider_and_placement);
        m_ad_system_object.SendMessage("track_interstitial_dismissed_listener", provider_and_placement);
    }
}
