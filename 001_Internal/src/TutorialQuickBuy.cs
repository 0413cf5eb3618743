/*
 * Shared base for quick-buy tutorial steps that highlight the HUD quick-buy widget. On show it
 * resets both counters, sets the step text from get_text, and tops up soft currency so the player
 * can afford NumCandies candies. While the step is up, purchases reaching NumCandies call
 * revert_interaction, box openings reaching NumCandies dismiss the step, and any popup showing
 * dismisses it at once. Subclasses change the count by overriding NumCandies and the text by
 * overriding get_text.
 */
using System;

public abstract class TutorialQuickBuy : TutorialInteractionHighlight
{
    private int m_num_candies_purchased;
    private int m_num_candy_boxes_opened;

    protected TutorialQuickBuy()
    {
    }

    protected virtual int NumCandies
    {
        get
        {
            return 1;
        }
    }

    protected static double get_price_amount(int num_candies)
    {
        // The price follows whichever candy is selected for quick buy at the moment of the call.
        CandyDefinition quickBuySelectedDefinition = CandyManager.QuickBuySelectedDefinition;
        return ProductCandy.calculate_price_amount(quickBuySelectedDefinition, num_candies);
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        BoardManager.on_candy_box_opened_event += new Action<BoardSocket, CandyBox, Candy, OpenType>(this.on_candy_box_opened_listener);
        PopupBase.on_popup_show_event += new Action<PopupBase>(this.on_popup_show_listener);
        ProductCandy.on_product_candy_purchased_event += new Action<ProductCandy, CandyBox, ValidationBehavior>(this.on_product_candy_purchased_listener);
    }

    protected override void remove_listeners()
    {
        base.remove_listeners();
        BoardManager.on_candy_box_opened_event -= new Action<BoardSocket, CandyBox, Candy, OpenType>(this.on_candy_box_opened_listener);
        PopupBase.on_popup_show_event -= new Action<PopupBase>(this.on_popup_show_listener);
        ProductCandy.on_product_candy_purchased_event -= new Action<ProductCandy, CandyBox, ValidationBehavior>(this.on_product_candy_purchased_listener);
    }

    protected double get_price_amount()
    {
        return TutorialQuickBuy.get_price_amount(this.NumCandies);
    }

    protected virtual string get_text()
    {
        return String.Empty;
    }

    protected override UnityEngine.Transform get_widget_transform()
    {
        return HUD.Bottom.TransformWidgetQuickBuy;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // Both counters restart on every show, so counts from an earlier show do not carry over.
        this.m_num_candies_purchased = 0;
        this.m_num_candy_boxes_opened = 0;
        UIHelper.set_value(this.m_label_text_step, this.get_text());
        // num is the shortfall. For example, a price of 50 with 20 held gives 30, so 31 is added
        // and the balance becomes 51, one above the price. With 60 held, num is -10 and nothing is
        // added.
        double num = this.get_price_amount() - CurrencyManager.get_amount(CurrencyType.Soft);
        if (num > 0.0)
        {
            CurrencyManager.add_amount(CurrencyType.Soft, num + 1.0, CurrencySource.Tutorial);
        }
    }

    private void on_candy_box_opened_listener(BoardSocket socket, CandyBox candy_box, Candy candy, OpenType open_type)
    {
        this.m_num_candy_boxes_opened += 1;
        // With the default NumCandies of 1, the first opened box dismisses the step; a subclass
        // returning 3 needs three openings.
        if (this.m_num_candy_boxes_opened < this.NumCandies)
        {
            return;
        }
        this.dismiss(UISource.TutorialListener);
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        // Any popup ends the step, since the listener does not check the popup type.
        this.dismiss(UISource.TutorialListener);
    }

    private void on_product_candy_purchased_listener(ProductCandy product, CandyBox candy_box, ValidationBehavior validation)
    {
        this.m_num_candies_purchased += 1;
        if (this.m_num_candies_purchased < this.NumCandies)
        {
            return;
        }
        // Reaching the purchase count only reverts the interaction; the dismiss comes from the
        // box-opening count.
        this.revert_interaction();
    }
}
