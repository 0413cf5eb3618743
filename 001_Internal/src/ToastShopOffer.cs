/*
 * Rotates a toast among several shop offers and opens the shop on the chosen offer's product when
 * it is clicked. Each time the toast starts showing, one offer is drawn at random and only its
 * display is enabled. The chosen offer's weight grows by m_weight_delta, and every other offer's
 * weight shrinks by the same amount. While no dismissal time is stored the toast stays hidden;
 * after that, it depends on premium pack availability.
 */
using System;
using UnityEngine;

public class ToastShopOffer : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastShopOffer::TimeDismissed";

    [SerializeField]
    private int m_weight_delta;
    [SerializeField]
    private ShopOffer[] m_offers;

    private ShopOffer m_active_offer;

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        TimeDismissed = Main.CurrentTime;
        ScreenManager.show<ScreenShop>(m_active_offer.ProductStandardVariant, UISource.ToastShopOffer);
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        // A zero timestamp means none was ever stored, so it is seeded with the current time and
        // the toast stays hidden for this check.
        if (TimeDismissed == 0) {
            TimeDismissed = Main.CurrentTime;
            return false;
        }
        return ProductManager.IsPremiumPackAvailable;
    }

    protected override void on_show_start() {
        base.on_show_start();
        m_active_offer = m_offers.get_random_entry();
        for (int i = 0; i < m_offers.Length; ++i) {
            // Reference equality picks out the chosen offer. With a delta of 5, a chosen offer at
            // 98 becomes 103 and is clamped to 100, and another offer at 12 drops to 7 and is
            // clamped to 10.
            m_offers[i].change_weight(m_weight_delta * ((object)m_active_offer == (object)m_offers[i] ? 1 : -1));
            m_offers[i].set_active((object)m_active_offer == (object)m_offers[i]);
        }
    }

    [Serializable]
    private class ShopOffer : IWeightedObject {
        [SerializeField]
        private GameObject m_display;
        [SerializeField]
        private int m_weight;
        [SerializeField]
        private ProductType m_product_type = ProductType.Invalid;

        public int Weight { get; private set; }

        public ProductType ProductStandardVariant {
            get { return m_product_type; }
        }

        public void cache_weight() {
            Weight = m_weight;
        }

        public void change_weight(int delta) {
            m_weight += delta;
            m_weight = Mathf.Clamp(m_weight, 10, 100);
        }

        public void set_active(bool active) {
            NGUITools.SetActive(m_display, active);
        }
    }
}
