/*
 * Fast-travel row for one habitat: populate hides the row for a null, Invalid or ComingSoon
 * definition, otherwise caches the habitat type, fills the profit and name labels and icon, and
 * marks the row as "you are here" when ScreenMap's visible habitat is this one. That mark also
 * tints the icon and background with the visible color, and the defaults captured in Awake restore
 * them otherwise. A click forwards the cached habitat type to PopupFastTravel, and does nothing
 * when that popup is not open.
 */
using UnityEngine;

public class WidgetFastTravelHabitat : WidgetBase
{
    [SerializeField] private GameObject m_display_you_are_here;
    [SerializeField] private UILabel m_label_profit_per_second;
    [SerializeField] private UILabel m_label_name;
    [SerializeField] private WidgetIcon2D m_icon;
    [SerializeField] private UISprite m_sprite_background;
    [SerializeField] private Color m_color_visible_habitat = Color.white;

    /// <summary>
    /// Stays Invalid until a valid populate, so an early click passes Invalid to the popup.
    /// </summary>
    private HabitatType m_habitat_type = HabitatType.Invalid;
    private Color m_color_background_default = Color.white;
    private Color m_color_icon_default = Color.white;

    /// <summary>
    /// HabitatType
    /// </summary>
    public HabitatType HabitatType { get { return m_habitat_type; } }

    /// <summary>
    /// On Click
    /// </summary>
    public void on_click()
    {
        PopupFastTravel popup_fast_travel = PopupManager.get<PopupFastTravel>();
        if (popup_fast_travel == null) { return; }
        popup_fast_travel.on_habitat_click(m_habitat_type);
    }

    /// <summary>
    /// Populate
    /// </summary>
    public void populate(HabitatDefinition definition)
    {
        // Invalid
        if ((definition == null) || (definition.HabitatType == HabitatType.Invalid) || (definition.HabitatType == HabitatType.ComingSoon))
        {
            NGUITools.SetActive(this, false);
            return;
        }
        NGUITools.SetActive(this, true);

        // Cache
        this.m_habitat_type = definition.HabitatType;
        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        // Without an open ScreenMap the row is never marked as the current habitat.
        bool display_you_are_here = (screen_map != null) && (screen_map.HabitatTypeVisible == m_habitat_type);
        // Profit per second is formatted in the active lineage's soft currency.
        string value_profit_per_second = StringHelper.build_string(LineageManager.ActiveCurrencySoft, HabitatManager.get_profit_per_second(m_habitat_type));

        // Populate
        UIHelper.set_loc(m_label_profit_per_second, "LABEL_PROFIT_PER_SECOND", value_profit_per_second);
        UIHelper.set_value(m_label_name, definition.DisplayName);
        m_icon.set_sprite(definition.SpriteName);
        NGUITools.SetActive(m_display_you_are_here, display_you_are_here);
        // Both tints switch together, so a row that stops being visible returns to its prefab
        // colors.
        m_icon.Sprite.color = display_you_are_here ? m_color_visible_habitat : m_color_icon_default;
        m_sprite_background.color = display_you_are_here ? m_color_visible_habitat : m_color_background_default;
    }

    /// <summary>
    /// Awake masterbase override callback
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Read here from the serialized sprites, before any tint is applied, so they are the true
        // defaults.
        this.m_color_background_default = m_sprite_background.color;
        this.m_color_icon_default = m_icon.Sprite.color;
    }
}
