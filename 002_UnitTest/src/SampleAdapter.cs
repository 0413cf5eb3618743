/*
 * Implements the interstitial and banner interfaces with no ad behaviour: every method either does
 * nothing or returns a fixed value. initialize keeps no state, so nothing here depends on the
 * order of calls. Callers always see a banner that enables successfully and an interstitial that
 * is never cached.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class SampleAdapter : AdWrapperBase, IInterstitial, IBanner
{

    public SampleAdapter()
    {

    }


    public override string get_identity()
    {
        return "SampleAdapter";
    }


    public override void initialize(string callback_handler)
    {

    }


    public override void shutdown()
    {

    }


    public override void enable_test_mode()
    {

    }


    public override void create_platform_banner(Dictionary<string, object> value_table)
    {

    }


    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    {

    }


    void IInterstitial.show(string placement_alias, string placement_id)
    {

    }


    void IInterstitial.cache(string placement_alias, string placement_id)
    {

    }


    bool IInterstitial.has_cached(string placement_id)
    {
        // Always false, so callers that check this before showing never reach show.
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


    /// <summary>
    /// Always reports success and ignores all arguments, while disable, show, hide and next do
    /// nothing.
    /// </summary>
    bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
    {
        return true;
    }


    void IBanner.disable()
    {

    }


    void IBanner.show()
    {

    }


    void IBanner.hide()
    {

    }


    void IBanner.next()
    {

    }
}
