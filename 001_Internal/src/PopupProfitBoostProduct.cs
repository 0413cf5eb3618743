/*
 * Stores the IAP type of the premium product passed to show in a static property, or Invalid when
 * there is none, before the pack popup's usual show.
 */
using UnityEngine;

public class PopupProfitBoostProduct : PopupProductPack
{
    #region Properties
    public static ProductTypeIAP ProductTypeIAP { get; private set; }
    #endregion

    #region Main
    public override void show(params object[] args)
    {
        ProductCurrencyPremium product_currency_premium = ZooHelper.get<ProductCurrencyPremium>(args);
        ProductTypeIAP = product_currency_premium != null ? product_currency_premium.ProductTypeIAP : ProductTypeIAP.Invalid;

        base.show(args);
    }
    #endregion
}
