/*
 * Shop row that shows a group of products. populate gives product i of WidgetData to child widget
 * i, refresh passes on to every child, and get_widget looks up the child that shows a given
 * product. WidgetData collects products and derives the row's sort weight, IAP flag and display
 * name from them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Behavior for shop widget
/// </summary>
public class WidgetScrollableShop : WidgetScrollable
{
    [HideInInspector][SerializeField] private WidgetProductStandard[] m_widgets_shop = null;
    protected WidgetData m_data;

    public override ISortable Data
    {
        get { return m_data; }
    }

    /// <summary>
    /// Returns the first child whose product is of type T, or null if there is none.
    /// </summary>
    public virtual WidgetProductBase get_widget<T>() where T : ProductBase
    {
        for (int i = 0; i < m_widgets_shop.Length; ++i)
        {
            WidgetProductStandard widget = m_widgets_shop[i];
            if (widget.Product is T)
            {
                return widget;
            }
        }
        return null;
    }

    public virtual WidgetProductBase get_widget(ProductBase product)
    {
        for (int i = 0; i < m_widgets_shop.Length; ++i)
        {
            WidgetProductStandard widget = m_widgets_shop[i];
            if (widget.Product == product)
            {
                return widget;
            }
        }
        // An animal collection with no exact match falls back to any child that shows some animal
        // collection.
        if (product is ProductAnimalCollection)
        {
            return get_widget<ProductAnimalCollection>();
        }
        return null;
    }

    public override void populate(object data)
    {
        m_data = data as WidgetData;
        if (m_data == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        for (int i = 0; i < m_widgets_shop.Length; ++i)
        {
            ProductBase product = m_data.Products.value_or_default(i);
            m_widgets_shop[i].populate(product);
        }
    }

    public override void refresh()
    {
        for (int i = 0; i < m_widgets_shop.Length; ++i)
        {
            m_widgets_shop[i].refresh();
        }
    }

    public class WidgetData : ISortable
    {
        
        public WidgetData()
        {
            // Starting at int.MaxValue lets the first product's weight win the minimum; e.g.
            // weights 30 and 10 give 10.
            SortWeight = int.MaxValue;
        }

        public List<ProductBase> Products { get; private set; }

        public string DisplayName { get; private set; }

        public bool HasIAP { get; private set; }

        public int SortWeight { get; private set; }

        public void add_product(ProductBase product)
        {
            if (Products == null)
            {
                Products = new List<ProductBase>(3);
            }
            Products.Add(product);
            SortWeight = Mathf.Min(SortWeight, product.SortWeight);
            HasIAP |= product is ProductIAP;
            // The display name is the sort weight as text, e.g. "10".
            DisplayName = SortWeight.ToString();
        }
    }
}
