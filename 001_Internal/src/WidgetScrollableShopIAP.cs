/*
 * Shop row for premium currency products. base.populate sets m_data, then each IAP widget gets the
 * product at its own index cast to ProductCurrencyPremium, so products of other types become null.
 * get_widget and refresh cover only the IAP widgets.
 */
using UnityEngine;

/// <summary>
/// Behavior for shop IAP widget
/// </summary>
public class WidgetScrollableShopIAP : WidgetScrollableShop
{
    [HideInInspector][SerializeField] private WidgetProductIAP[] m_widgets_iap = null;

    public override WidgetProductBase get_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_iap.Length; ++i)
        {
            if (m_widgets_iap[i].Product == product)
            {
                return m_widgets_iap[i];
            }
        }
        return null;
    }

    public override void populate(object data)
    {
        base.populate(data);
        // The base has already hidden the row when the data was not a WidgetData.
        if (m_data == null)
        {
            return;
        }

        for (int i = 0; i < m_widgets_iap.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);
            m_widgets_iap[i].populate(product as ProductCurrencyPremium);
        }
    }

    public override void refresh()
    {
        for (int i = 0; i < m_widgets_iap.Length; ++i)
        {
            m_widgets_iap[i].refresh();
        }
    }
}
