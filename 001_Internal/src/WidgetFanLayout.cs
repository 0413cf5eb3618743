/*
 * Spreads up to m_children.Length child transforms evenly along an arc of radius m_radius,
 * symmetric about the upward axis, activating the children it uses and deactivating the rest. The
 * Rarity overload takes the rarity's integer value as the count and sets every icon to that
 * rarity's sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetFanLayout : WidgetBase {
    [SerializeField]
    float m_radius;

    [HideInInspector]
    [SerializeField]
    float[] m_arc_angle_radians_per_num_items;

    [HideInInspector]
    [SerializeField]
    Transform[] m_children;

    [HideInInspector]
    [SerializeField]
    WidgetIcon2D[] m_widgets_icon;

    public static readonly Dictionary<Rarity, string> RARITY_SPRITE_ICON = new Dictionary<Rarity, string>() {
        { Rarity.Invalid, string.Empty },

        { Rarity._01, "IconRarityGacha_01" },
        { Rarity._02, "IconRarityGacha_02" },
        { Rarity._03, "IconRarityGacha_03" },
        { Rarity._04, "IconRarityGacha_04" },
        { Rarity._05, "IconRarityGacha_05" }
    };

    // method
    public void populate(int num_items) {
        // A count above the number of children is cut down to that number.
        num_items = Mathf.Min(num_items, m_children.Length);
        var arc_angle_radians = m_arc_angle_radians_per_num_items.clamped_value_or_default(num_items);
        var delta = arc_angle_radians / (num_items - 1);
        // The start angle centres the arc on straight up. With 3 items and an arc of PI/2, delta
        // is PI/4 and the items sit at PI/4, PI/2 and 3PI/4.
        var theta = 0.5f * (Mathf.PI - arc_angle_radians);

        for (var i = 0; i < num_items; i++) {
            var t = m_children[i];
            NGUITools.SetActive(t, true);

            var direction = new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0f);
            t.localPosition = m_radius * direction;
            theta += delta;
        }

        for (var i = num_items; i < m_children.Length; i++) {
            NGUITools.SetActive(m_children[i], false);
        }
    }

    // method
    public void populate(Rarity rarity) {
        populate(EnumHelper.to_int(rarity));
        UIHelper.set_sprite(m_widgets_icon, RARITY_SPRITE_ICON[rarity], null);
    }
}
