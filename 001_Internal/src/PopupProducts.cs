using UnityEngine;

/// <summary>
/// Base for popups that show a list of products in a fixed set of widgets. Each refresh redraws the
/// description, then asks the subclass for its products through get_products and fills the widgets
/// in order. refresh runs on show start, after a purchase completes and when a timer finishes.
/// </summary>
public abstract class PopupProducts : PopupBase
{
    [HideInInspector]
    [SerializeField]
    private WidgetProductBase[] m_widgets_product;
    [SerializeField]
    protected UILabel m_label_description;

    protected ProductBase[] m_products;

    #region Inquiries
    public WidgetProductBase get_widget(ProductBase product)
    {
        if (product == null)
        {
            return null;
        }
        // Matches by reference against the object each widget holds as Data; a null product
        // returns null at once.
        for (int i = 0; i < m_widgets_product.Length; ++i)
        {
            WidgetProductBase widget = m_widgets_product[i];
            if (product == widget.Data as ProductBase)
            {
                return widget;
            }
        }
        return null;
    }
    #endregion

    #region Button Click Events
    public override void on_purchase_complete(ProductBase product)
    {
        base.on_purchase_complete(product);
        refresh();
    }
    #endregion

    #region Refresh
    public override void refresh()
    {
        base.refresh();
        refresh_description();
        refresh_widgets_product();
    }
    protected abstract void get_products();
    protected virtual bool populate_widget(WidgetProductBase widget, ProductBase product)
    {
        if (widget == null)
        {
            return false;
        }
        if (widget.is_product_valid(product))
        {
            widget.populate(product);
        }
        else
        {
            NGUITools.SetActive(widget, false);
        }
        return ZooHelper.is_active(widget, false);
    }
    protected virtual void refresh_description()
    { }
    protected virtual void refresh_widgets_product()
    {
        get_products();

        // i walks the widgets and j walks the products, and j advances only when a widget stays
        // active, so a hidden widget does not use up a product. With widgets A, B, C and products
        // p0, p1: if A rejects p0 it is hidden, then B gets p0 and C gets p1.
        for (int i = 0, j = 0; i < m_widgets_product.Length; ++i)
        {
            WidgetProductBase widget = m_widgets_product[i];
            ProductBase product = m_products.value_or_default(j);
            if (populate_widget(widget, product))
            {
                ++j;
            }
        }
    }
    protected override void on_show_start()
    {
        base.on_show_start();
        refresh();
    }
    protected override void on_timer_complete(UILabel label)
    {
        base.on_timer_complete(label);
        refresh();
    }
    #endregion
}
