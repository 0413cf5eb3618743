/*
 * Detail panel for one perk. populate copies a WidgetPerk's definition, moves the display to that
 * widget's screen position, and fills its own perk and product widgets before calling refresh.
 * refresh sets the name and description and shows the active marker, the unavailable marker or the
 * purchase product. Starting a show or a dismiss raises a static event with this panel.
 */
using System;
using UnityEngine;

public class WidgetPerkInfo : WidgetBase
{
    #region Events

    public static event Action<WidgetPerkInfo> on_widget_perk_info_dismiss_event;
    public static event Action<WidgetPerkInfo> on_widget_perk_info_show_event;

    #endregion

    #region State

    public PerkDefinition Definition { get; private set; }

    #endregion

    #region Fields

    // Editor

    [SerializeField] private UILabel m_label_name;
    [SerializeField] private UILabel m_label_description;

    [SerializeField] private GameObject m_display;
    [SerializeField] private GameObject m_display_active;
    [SerializeField] private GameObject m_display_unavailable;

    [SerializeField] private WidgetPerk m_widget_perk;
    [SerializeField] private WidgetProductPerk m_widget_product;

    [SerializeField] private UITweener[] m_tweens_available;

    #endregion

    #region WidgetPerkInfo

    public WidgetPerk WidgetPerk
    {
        get { return m_widget_perk; }
    }

    public WidgetProductPerk WidgetProduct
    {
        get { return m_widget_product; }
    }

    #endregion

    #region EventHandling

    public void on_dismiss_click()
    {
        dismiss(false);
    }

    #endregion

    #region Methods

    public void populate(WidgetPerk widget_perk)
    {
        Definition = widget_perk != null ? widget_perk.Definition : null;
        // A null widget or definition hides the panel; a valid one leaves its active state
        // unchanged here.
        if (Definition == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        UIHelper.match_screen_position(m_display, widget_perk);

        m_widget_product.populate(Definition);
        m_widget_perk.populate(Definition);

        refresh();
    }

    public override void refresh()
    {
        if (Definition == null)
        {
            return;
        }

        {
            UIHelper.set_value(m_label_name, Definition.DisplayName);
            UIHelper.set_value(m_label_description, Definition.Description);
        }

        m_widget_product.refresh();

        bool is_active    = PerkManager.is_active(Definition);
        bool is_available = Definition.IsAvailable;

        NGUITools.SetActive(m_display_active, is_active);
        NGUITools.SetActive(m_display_unavailable, !is_active && !is_available);
        // The product widget is shown only for a perk that is not active and is available.
        NGUITools.SetActive(m_widget_product, !is_active && is_available);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Listeners are notified after the base dismiss work runs.
        if (on_widget_perk_info_dismiss_event != null)
        {
            on_widget_perk_info_dismiss_event(this);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // Available perks loop the tweens when shown; otherwise the tweens are reset.
        if (Definition != null && Definition.IsAvailable)
        {
            UIHelper.play(m_tweens_available, true, true);
        }
        else
        {
            UIHelper.reset(m_tweens_available, false);
        }

        if (on_widget_perk_info_show_event != null)
        {
            on_widget_perk_info_show_event(this);
        }
    }

    #endregion
}
