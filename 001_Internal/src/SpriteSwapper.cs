/*
 * Swaps sprites on groups of renderers by a SpriteSwapType key; each Swap pairs renderers with
 * replacement sprites by index. Awake builds the type-to-Swap lookup, or perform_swap builds it if
 * called first, and perform_swap then applies the Swap for the requested type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SpriteSwapper : MonoBehaviour
{
    [Serializable]
    public class Swap
    {
        [SerializeField]
        SpriteSwapType m_type;

        [SerializeField]
        SpriteRenderer[] m_sprite_renderers;

        [SerializeField]
        Sprite[] m_replacements;

        public SpriteSwapType Type
        {
            get { return m_type; }
        }
        public SpriteRenderer[] Renderers
        {
            get { return m_sprite_renderers; }
        }
        public Sprite[] Replacements
        {
            get { return m_replacements; }
        }
    }
    [SerializeField]
    Swap[] m_swaps;

    Dictionary<SpriteSwapType, Swap> m_swaps_dictionary;

    public void perform_swap(SpriteSwapType type)
    {
        if (m_swaps_dictionary == null)
        {
            build_dictionary();
        }

        Swap swap = null;
        m_swaps_dictionary.TryGetValue(type, out swap);
        // A type with no Swap entry leaves every sprite unchanged.
        if (swap == null)
        {
            return;
        }

        // Only as many pairs as the shorter array holds are swapped; extra renderers or sprites
        // are left alone.
        for(int i = 0; i < swap.Renderers.Length && i < swap.Replacements.Length; ++i )
        {
            swap.Renderers[i].sprite = swap.Replacements[i];
        }
    }

    void build_dictionary()
    {
        m_swaps_dictionary = new Dictionary<SpriteSwapType, Swap>(new EnumEqualityComparer<SpriteSwapType>());

        // With no swaps serialized, the lookup stays empty and every perform_swap does nothing.
        if (m_swaps == null)
        {
            return;
        }

        for(int i = 0; i < m_swaps.Length; ++i )
        {
            // A type listed twice keeps the later Swap.
            m_swaps_dictionary[m_swaps[i].Type] = m_swaps[i];
        }
    }

    void Awake()
    {
        build_dictionary();
    }
}
