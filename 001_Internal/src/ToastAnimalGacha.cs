/*
 * Signals that a time-based gacha product is ready: the gacha must be unlocked and the product's
 * timer must have run out. A click opens the gacha screen.
 */
using UnityEngine;

public class ToastAnimalGacha : ToastBase
{
    const string SAVE_KEY_TIME_DISMISSED = "ToastAnimalGacha::TimeDismissed";
    
    ProductGacha m_product;

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

    public override void on_click()
    {
        base.on_click();
        ScreenManager.show<ScreenAnimalGacha>(UISource.ToastAnimalGacha);
    }
    
    public override bool is_relevant()
    {
        if (m_remaining_wait > 0f)
        {
            return true;
        }
        
        if (m_product == null)
        {
            // The first gacha product is looked up lazily and cached; while the lookup finds
            // nothing, it is retried on every call.
            m_product = ProductManager.get<ProductGacha>().first();
        }
        
        // A product that is not time based never makes this toast relevant; for a timed one, 0
        // seconds or fewer remaining counts as ready.
        return AnimalGachaManager.IsUnlocked &&
               m_product != null &&
               m_product.IsTimeBased &&
               m_product.SecondsRemaining <= 0.0;
    }
}
