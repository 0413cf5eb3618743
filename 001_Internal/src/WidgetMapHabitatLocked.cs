/*
 * Purchase panel for a locked habitat, listing the animal types it unlocks and its premium and
 * soft purchase products. populate fills the animal info slots, the product widgets, the icon and
 * the title. When a habitat product purchase event fires, flyoff_coroutine blocks input and clears
 * the products. It then flies each visible animal info toward the HUD gacha button, m_flyoff_delay
 * apart, re-enables input, opens the habitat-unlocked popup and dismisses.
 */
using System.Collections;
using UnityEngine;

public class WidgetMapHabitatLocked : WidgetMap
{
    public static event System.Action<WidgetMapHabitatLocked> on_widget_map_habitat_locked_dismiss_event;
    [HideInInspector]
    [SerializeField]
    private WidgetAnimalInfo[] m_widgets_animal_info;

    [SerializeField]
    private float m_flyoff_delay;
    [SerializeField]
    private UIGrid m_grid;
    [SerializeField]
    private UILabel m_label_name;
    [SerializeField]
    private WidgetIcon2D m_widget_icon;
    [SerializeField]
    private WidgetProductHabitat m_widget_product_premium;
    [SerializeField]
    private WidgetProductHabitat m_widget_product_soft;

    /// <summary>
    /// Handle of the running flyoff coroutine; cleared when coroutines are stopped so that a stale
    /// handle isn't kept.
    /// </summary>
    private Coroutine m_coroutine_flyoff;

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        m_coroutine_flyoff = null;
    }

    public override void populate(WidgetScrollableMap scrollable_map, Transform anchor)
    {
        base.populate(scrollable_map, anchor);

        var animal_types = HabitatManager.get_animal_types_unlocked(HabitatType);
        for (var i = 0; i < m_widgets_animal_info.Length; i++)
        {
            // Slots past the end of the returned list are filled with value_or_default(i).
            var animal_type = animal_types.value_or_default(i);
            m_widgets_animal_info[i].populate(animal_type, false);
        }

        var product_premium = ProductManager.get<ProductHabitat>(x => x.HabitatType == HabitatType && x.ProductType == ProductType.HabitatPremium);
        var product_soft = ProductManager.get<ProductHabitat>(x => { return x.HabitatType == HabitatType && x.ProductType == ProductType.HabitatSoft; });
        m_widget_product_premium.populate(product_premium);
        m_widget_product_soft.populate(product_soft);
        m_widget_icon.set_sprite(HabitatManager.get_sprite_name_small(HabitatType), null);
        UIHelper.set_loc(m_label_name, "LABEL_PURCHASE_HABITAT", StringCache.DISPLAY_NAMES_HABITAT_TYPE[HabitatType]);
        m_grid.Reposition();
        refresh();
    }

    public override void refresh()
    {
        base.refresh();
        m_widget_product_premium.refresh();
        m_widget_product_soft.refresh();
        // The grid is laid out again after the product widgets refresh.
        m_grid.Reposition();
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        ProductHabitat.on_product_habitat_purchased_event += on_product_habitat_purchased_listener;
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        ProductHabitat.on_product_habitat_purchased_event -= on_product_habitat_purchased_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        if(WidgetMapHabitatLocked.on_widget_map_habitat_locked_dismiss_event != null)
        {
            WidgetMapHabitatLocked.on_widget_map_habitat_locked_dismiss_event(this);
        }
    }

    private IEnumerator flyoff_coroutine()
    {
        // Input stays disabled for the whole sequence and is enabled again only after the last
        // flyoff.
        UIManager.disable_input(this);

        m_widget_product_premium.populate(null);
        m_widget_product_soft.populate(null);

        // Waits one frame after clearing the products before reading slot positions.
        yield return null;

        var options = new Choreography.Options();
        options.BezierOptions.End = HUD.Bottom.TransformButtonGacha;
        for (var i = 0; i < m_widgets_animal_info.Length; i++)
        {
            WidgetAnimalInfo widget = m_widgets_animal_info[i];
            // Empty, inactive or invalid slots are skipped, and no delay is spent on them.
            if(widget == null 
                || !ZooHelper.is_active(widget)
                || widget.AnimalType == AnimalType.Invalid)
            {
                continue;
            }

            FlyoffAnimalInfo flyoff = null;

            options.BezierOptions.Start = widget.transform;
            FlyoffManager.show_flyoff<FlyoffAnimalInfo>(options, out flyoff);

            // When no flyoff is shown, the slot keeps its animal and the loop moves on without
            // waiting.
            if (flyoff == null)
            {
                continue;
            }

            flyoff.populate(widget.AnimalType, false);
            // The slot is cleared once its flyoff has taken over the animal type.
            widget.populate(null);

            yield return TimeHelper.get_yield(m_flyoff_delay);
        }
        UIManager.enable_input(this);

        PopupManager.show<PopupHabitatUnlocked>(HabitatType, UISource.WidgetMapHabitatLocked);
        dismiss(false);
        m_coroutine_flyoff = null;
    }

    private void on_product_habitat_purchased_listener(ProductHabitat product, ValidationBehavior source)
    {
        // Started for every ProductHabitat purchase event, with the handle kept in
        // m_coroutine_flyoff by reference.
        TimeHelper.start_coroutine(this, flyoff_coroutine(), ref m_coroutine_flyoff);
    }
}
