/*
 * Shows a single pack product by handing the first product of the base-populated data to the
 * embedded pack widget, which also serves product lookups, refreshes and the timer label.
 */
using UnityEngine;

public class WidgetScrollableShopPack : WidgetScrollableShop
{
    [SerializeField]
    private WidgetProductPack m_widget_pack;

    public UILabel LabelTimer => m_widget_pack.LabelTimer;

    public override WidgetProductBase get_widget(ProductBase product)
    {
        // Only the pack widget's own product gets a widget back; any other product gets null.
        return (m_widget_pack.Product != product) ? null : m_widget_pack;
    }

    public override void populate(object data)
    {
        base.populate(data);
        if (m_data == null)
            return;
        m_widget_pack.populate(m_data.Products.first());
    }

    public override void refresh()
    {
        m_widget_pack.refresh();
    }
}
