/*
 * Premium variant of the confirmation popup. It shows a product's sprite and display price, or a
 * premium currency icon with a buy label when the arguments hold no product. It raises its own
 * static events after the base confirm or decline handling.
 */
using UnityEngine;
using System;

public class PopupConfirmationPremium : PopupConfirmation
{
    #region Properties
        /// <summary>
        /// Overridden so a confirm that dismisses reports the premium button as the source.
        /// </summary>
        public override UISource ConfirmSource
        {
            get
            {
                return UISource.PopupConfirmationPremiumButtonConfirm;
            }
        }
    #endregion

    #region Events
        public override void on_confirm_click()
        {
            base.on_confirm_click();
            if (on_popup_confirmation_premium_confirm_event != null)
            {
                on_popup_confirmation_premium_confirm_event();
            }
        }

        public override void on_decline_click()
        {
            base.on_decline_click();
            if (on_popup_confirmation_premium_decline_event != null)
            {
                on_popup_confirmation_premium_decline_event();
            }
        }

        public static event Action on_popup_confirmation_premium_confirm_event;
        public static event Action on_popup_confirmation_premium_decline_event;
    #endregion

    #region Display
        public override void show(params object[] args)
        {
            // There is no count check here, but base.show is PopupConfirmation.show, which still
            // requires the confirm and decline actions in args.
            invoke_show(ZooHelper.get<ProductBase>(args), args);
        }
    #endregion

    #region Mutator
        private void invoke_show(ProductBase product, params object[] args)
        {
            if (product != null)
            {
                m_icon_product.set_sprite(product.get_sprite_name());
                UIHelper.set_value(m_label_price    , product.DisplayPrice);
            }
            else
            {
                m_icon_product.set_sprite("IconCurrencyPremium00");
                UIHelper.set_loc(m_label_price, "LABEL_BUY");
            }  

            base.show(args);
        }
    #endregion

    #region Fields
        [SerializeField] private WidgetIcon2D m_icon_product;
        [SerializeField] private UILabel m_label_price;
    #endregion
}
