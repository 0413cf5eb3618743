/*
 * Records the IAP type of the product passed to the remove-ads pack popup before the base pack
 * popup shows it.
 */
using UnityEngine;

public class PopupRemoveAds : PopupProductPack
{
    public static new ProductTypeIAP ProductType { get; private set; }

    #region Helpers

    public override void show(params object[] args)
    {
        var product = ZooHelper.get<ProductCurrencyPremium>(args);
        // Set before base.show so the value is current while the base popup shows; with no product
        // it is ProductTypeIAP.Invalid.
        ProductType = product != null ? product.ProductTypeIAP : ProductTypeIAP.Invalid;
        base.show(args);
    }

    #endregion
}
