/*
 * Second gacha step, shown when TutorialAnimalGacha_00 is dismissed while the gacha screen is
 * open. It highlights the bronze gacha product and is dismissed by any product gacha purchase.
 */
using UnityEngine;

public class TutorialAnimalGacha_01 : TutorialInteractionHighlight {
    public static void register() {
        if (TutorialManager.is_complete<TutorialAnimalGacha_01>()) {
            return;
        }
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void add_listeners() {
        base.add_listeners();
        ProductGacha.on_product_gacha_purchased_event += on_product_gacha_purchased_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        ProductGacha.on_product_gacha_purchased_event -= on_product_gacha_purchased_listener;
    }

    protected override Transform get_widget_transform() {
        ScreenAnimalGacha screen = ScreenManager.get<ScreenAnimalGacha>();
        // Returns null when the gacha screen is not open, leaving nothing to highlight.
        if (screen == null) return null;
        return screen.TransformWidgetProductGachaBronze;
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        if (tutorial is TutorialAnimalGacha_00) unsubscribe_and_show();
    }

    private void on_product_gacha_purchased_listener(ProductBase product, ValidationBehavior validation) {
        dismiss(UISource.TutorialListener);
    }

    private static void unsubscribe_and_show() {
        // If the gacha screen is closed, the listener stays attached and the step is not shown for
        // this dismissal.
        if (!ScreenManager.is_active<ScreenAnimalGacha>()) return;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
        TutorialManager.show<TutorialAnimalGacha_01>();
    }
}
