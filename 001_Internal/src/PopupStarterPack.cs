/*
 * Shows the starter pack product with a countdown timer. The inspector variant chooses which main
 * display is shown, and the pack widget slot is fixed at 3.
 */
using UnityEngine;

public class PopupStarterPack : PopupProductPack
{
    /// <summary>
    /// Invalid shows neither the default display nor the gold-box display.
    /// </summary>
    public enum Variant
    {
        Invalid = -1,
        Default,
        GoldBox,
    }

    [SerializeField]
    private UILabel m_label_timer;

    [SerializeField]
    private GameObject m_display_default;

    [SerializeField]
    private GameObject m_display_gold_box;

    [SerializeField]
    private GameObject[] m_display_bonus_box;

    [SerializeField]
    private GameObject[] m_display_timer;

    [SerializeField]
    private GameObject[] m_display_vip;

    [SerializeField]
    private Variant m_variant = Variant.Invalid;

    #region Overrides

    public override void refresh()
    {
        base.refresh();
        // The timer label is driven by get_timer_seconds, which reads
        // StarterPack.SecondsRemaining.
        start_timer(m_label_timer);
    }

    public override void show(params object[] args)
    {
        // The product is refreshed first, then only the starter pack product and the UI source
        // from the arguments are passed on; any other arguments are dropped.
        StarterPack.refresh_product();
        base.show(StarterPack.Product, ZooHelper.get_enum<UISource>(args, UISource.Invalid));
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        NGUITools.SetActive(m_display_default, m_variant == Variant.Default);
        NGUITools.SetActive(m_display_gold_box, m_variant == Variant.GoldBox);
        NGUITools.SetActive(m_display_bonus_box, true);
        NGUITools.SetActive(m_display_timer, true);
        NGUITools.SetActive(m_display_vip, true);

        // Runs before refresh so the widget is in place when refresh runs.
        assign_widget_product_pack(3);
        refresh();
    }

    protected override double get_timer_seconds(UILabel label)
    {
        return StarterPack.SecondsRemaining;
    }

    #endregion
}
