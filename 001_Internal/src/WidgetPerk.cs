/*
 * Draws one perk node in one of three looks: active, available or unavailable. populate binds a
 * PerkDefinition, shows or hides the widget, then calls refresh. refresh derives the look from
 * PerkManager.is_active and Definition.IsAvailable, with active taking precedence, and then
 * updates the display groups, icon sprite and tint, affordable tweens, highlight and price.
 * set_unavailable forces the unavailable look until the next refresh. on_show_info_click raises a
 * static event that carries this widget.
 */
using System;
using UnityEngine;

public class WidgetPerk : WidgetBase
{
    #region Events

    public static event Action<WidgetPerk> on_widget_perk_show_info_click_event;

    #endregion

    #region State

    public PerkDefinition Definition { get; private set; }

    #endregion

    #region Fields

    // Statics

    public static readonly Color COLOR_ACTIVE   = new Color(0.7058824f, 0.7058824f, 0.7058824f);
    /// <summary>
    /// COLOR_ACTIVE is a grey tint for active icons; COLOR_INACTIVE leaves all other icons at full
    /// white.
    /// </summary>
    public static readonly Color COLOR_INACTIVE = new Color(1.0000000f, 1.0000000f, 1.0000000f);

    // Editor

    [SerializeField] private Transform m_attach_point_split_left;
    [SerializeField] private Transform m_attach_point_split_right;
    [SerializeField] private Transform m_attach_point_vertical;

    [SerializeField] private WidgetIcon2D m_icon;
    [SerializeField] private WidgetIcon2D m_icon_highlight;

    [SerializeField] private UILabel m_label_price;

    [SerializeField] private UITweener[] m_tweens_affordable;

    [SerializeField] private GameObject[] m_display_active;
    [SerializeField] private GameObject[] m_display_available;
    [SerializeField] private GameObject[] m_display_unavailable;

    #endregion

    #region WidgetPerk

    public Transform AttachPointSplitLeft
    {
        get { return m_attach_point_split_left; }
    }

    public Transform AttachPointSplitRight
    {
        get { return m_attach_point_split_right; }
    }

    public Transform AttachPointVertical
    {
        get { return m_attach_point_vertical; }
    }

    #endregion

    #region EventHandling

    public void on_show_info_click()
    {
        if (on_widget_perk_show_info_click_event != null)
        {
            on_widget_perk_show_info_click_event(this);
        }
    }

    #endregion

    #region Methods

    public void populate(PerkDefinition definition)
    {
        Definition = definition;
        if (Definition == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);

        refresh();
    }

    public override void refresh()
    {
        if (Definition == null)
        {
            return;
        }

        bool is_active    = PerkManager.is_active(Definition);
        bool is_available = Definition.IsAvailable;

        // At most one of the three display groups is shown. An active perk that is also available
        // shows only the active group.
        bool is_show_available   = !is_active &&  is_available;
        bool is_show_unavailable = !is_active && !is_available;

        NGUITools.SetActive(m_display_active, is_active);
        NGUITools.SetActive(m_display_available, is_show_available);
        NGUITools.SetActive(m_display_unavailable, is_show_unavailable);

        // Affordable tweens loop only for an available perk that can be bought; in every other
        // case they are stopped.
        if (is_show_available && ProductPerk.can_afford(Definition))
            UIHelper.play(m_tweens_affordable, true, true);
        else
            UIHelper.stop(m_tweens_affordable);

        if (is_show_unavailable)
        {
            m_icon.set_sprite(SpriteHelper.get_sprite_name_unavailable(Definition.PerkCategory));
        }
        else
        {
            m_icon.set_sprite(SpriteHelper.get_sprite_name(Definition.PerkCategory));
        }

        m_icon.set_color(is_active ? COLOR_ACTIVE : COLOR_INACTIVE);

        if (is_show_available)
        {
            m_icon_highlight.set_sprite(SpriteHelper.get_sprite_name_highlight(Definition.PerkCategory));
            // The price is written first and then replaced by the free label for a root perk, so
            // this order matters.
            UIHelper.set_value(m_label_price, ProductPerk.get_price(Definition));

            if (Definition.IsRoot)
            {
                UIHelper.set_loc(m_label_price, "LABEL_FREE");
            }
        }
    }

    /// <summary>
    /// Changes only the display groups and the icon sprite. Tweens, tint, highlight and price keep
    /// their last values until refresh runs again.
    /// </summary>
    public void set_unavailable()
    {
        if (Definition == null)
        {
            return;
        }

        NGUITools.SetActive(m_display_active, false);
        NGUITools.SetActive(m_display_available, false);
        NGUITools.SetActive(m_display_unavailable, true);
        m_icon.set_sprite(SpriteHelper.get_sprite_name_unavailable(Definition.PerkCategory));
    }

    #endregion
}
