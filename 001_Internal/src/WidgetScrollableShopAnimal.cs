/*
 * Shop row for animal products. base.populate sets m_data, then each animal widget gets the
 * product at its own index cast to ProductAnimal, so products of other types become null.
 * get_widget and refresh cover only the animal widgets.
 */
using UnityEngine;

/// <summary>
/// Behavior for shop animal widget
/// </summary>
public class WidgetScrollableShopAnimal : WidgetScrollableShop
{
    [HideInInspector][SerializeField] private WidgetProductAnimal[] m_widgets_animal = null;

    public override WidgetProductBase get_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_animal.Length; ++i)
        {
            if (m_widgets_animal[i].Product == product)
            {
                return m_widgets_animal[i];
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

        for (int i = 0; i < m_widgets_animal.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);
            m_widgets_animal[i].populate(product as ProductAnimal);
        }
    }
    
    public override void refresh()
    {
        for (int i = 0; i < m_widgets_animal.Length; ++i)
        {
            m_widgets_animal[i].refresh();
        }
    }
}
