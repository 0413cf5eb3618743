/*
 * Abstract base for interstitial providers that keeps one showing flag for all of them and reports
 * lifecycle steps through static events. show records the placement and sets IsShowingAny.
 * dismiss, on_click and on_fail clear it, and each raises its event with the instance as sender.
 */
using System;

public abstract class InternalInterstitial
{
	/// <summary>
	/// These events are static, so one subscription receives events from every subclass instance.
	/// </summary>
	public static event Action<InternalInterstitial> on_show_event;

    public static event Action<InternalInterstitial, string> on_click_event;

    public static event Action<InternalInterstitial> on_dismiss_event;

    public static event Action<InternalInterstitial> on_fail_event;

    public string PlacementAlias { get; protected set; }

    public string PlacementID { get; protected set; }

    public static bool IsShowingAny { get; protected set; }

    public abstract string Identifier { get; }

    protected string m_current_placement_id = string.Empty;

    protected InternalInterstitial()
	{
	}

    public abstract bool can_show();

    public virtual void show(string placement_alias, string placement_id)
    {
        IsShowingAny = true;
        PlacementAlias = placement_alias;
        PlacementID = placement_id;
        // The null check is needed because an event with no subscribers is null.
        if (InternalInterstitial.on_show_event != null)
        {
            InternalInterstitial.on_show_event(this);
        }
    }

    public virtual void dismiss()
    {
        IsShowingAny = false;
        if (InternalInterstitial.on_dismiss_event != null)
        {
            InternalInterstitial.on_dismiss_event(this);
        }
    }

    /// <summary>
    /// A click also clears IsShowingAny, the same as a dismiss.
    /// </summary>
    protected virtual void on_click(string button_identifier)
    {
        IsShowingAny = false;
        if (InternalInterstitial.on_click_event != null)
        {
            InternalInterstitial.on_click_event(this, button_identifier);
        }
    }

    /// <summary>
    /// Failure overwrites the placement fields with the values passed in, so handlers read the
    /// failed placement's alias and id.
    /// </summary>
    protected virtual void on_fail(string placement_alias, string placement_id)
    {
        IsShowingAny = false;
        PlacementAlias = placement_alias;
        PlacementID = placement_id;
        if (InternalInterstitial.on_fail_event != null)
        {
            InternalInterstitial.on_fail_event(this);
        }
    }
}
