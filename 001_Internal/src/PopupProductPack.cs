/*
 * Shows a premium-currency product that carries a pack gift, and fills one of two pack widgets
 * according to the gift's item count. show stores the product before the base show runs. On show
 * start the popup dismisses itself when the product or its pack gift is missing; otherwise it
 * hides both widgets and passes the product only to the one that matches the count. IsDeclined
 * lets callers tell a close by the dismiss button apart from other closes.
 */
using UnityEngine;

public class PopupProductPack : PopupBase
{
    [SerializeField]
    private WidgetProductPack m_widget_pack_02;
    [SerializeField]
    private WidgetProductPack m_widget_pack_03;

    public ProductCurrencyPremium Product { get; private set; }
    public bool IsDeclined { get; private set; }

    #region Main
    public override void show(params object[] args)
    {
        if (args.Length > 1)
        {
            invoke_show(ZooHelper.get<ProductCurrencyPremium>(args), args);
        }
        else
        {
            // Product should always be passed in.
        }
    }
    #endregion

    #region Button Click Events
    public override void on_dismiss_click()
    {
        IsDeclined = true;
        base.on_dismiss_click();
    }
    #endregion

    #region Refresh
    protected override void on_show_start()
    {
        base.on_show_start();
        // Cleared on every show so that a decline from an earlier showing does not carry over.
        IsDeclined = false;

        if (Product == null)
        {
            dismiss(UISource.NullReference);
            return;
        }

        NGUITools.SetActive(m_widget_pack_02, false);
        NGUITools.SetActive(m_widget_pack_03, false);

        GiftWithPurchase gift = CollectionHelper.find(Product.Gifts, x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

        if (gift == null)
        {
            dismiss(UISource.NullReference);
            return;
        }

        int num_items = gift.NumItems;

        if (m_widget_pack_02 != null)
        {
            // One gift item selects widget 02 and two select widget 03, and the other widget gets
            // null; for any other count both widgets get null.
            m_widget_pack_02.populate(num_items == 1 ? Product : null);
        }
        if (m_widget_pack_03 != null)
        {
            m_widget_pack_03.populate(num_items == 2 ? Product : null);
        }
    }
    protected void assign_widget_product_pack(int num)
    {
        // Takes the first WidgetProductPack found among the children; a num other than 2 or 3
        // leaves both fields untouched.
        WidgetProductPack component = GetComponentInChildren<WidgetProductPack>();

        if (component == null)
        {
            return;
        }
        if (num == 2)
        {
            m_widget_pack_02 = component;
        }
        else if (num == 3)
        {
            m_widget_pack_03 = component;
        }
    }
    #endregion

    #region Helper
    private void invoke_show(ProductCurrencyPremium product, params object[] args)
    {
        Product = product;

        base.show(args);
    }
    #endregion
}
