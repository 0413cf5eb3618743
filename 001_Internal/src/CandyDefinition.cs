/*
 * Serializable data for one candy level: its display name, level, sprite references and pricing
 * values. The level also serves as the sort weight. Most fields can be read but not set from code.
 */
using System;
using UnityEngine;

[Serializable]
public class CandyDefinition : DefinitionBase
{
   //====================================================================================
   // Private

   [HideInInspector]
   [SerializeField]
   private string          m_display_name;
   /// <summary>
   /// HideInInspector keeps these fields serialized but hides them from the Unity inspector.
   /// </summary>
   [HideInInspector]
   [SerializeField]
   private int             m_level;
   [HideInInspector]
   [SerializeField]
   private Sprite          m_sprite;
   [HideInInspector]
   [SerializeField]
   private UIAtlas         m_sprite_atlas;
   [HideInInspector]
   [SerializeField]
   private string          m_sprite_name;
   [SerializeField]
   private double          m_price_base;
   [SerializeField]
   private double          m_price_coefficient;

   //====================================================================================

   public override string DisplayName { get { return m_display_name; } }

   public int Level { get { return m_level; } }

   public double PriceBase { get { return m_price_base; } }

   /// <summary>
   /// This is the only property whose backing field can be changed from code.
   /// </summary>
   public double PriceCoefficient { get { return m_price_coefficient; } set { m_price_coefficient = value; } }

   /// <summary>
   /// Sorting follows the level; assignments to SortWeight are ignored.
   /// </summary>
   public override int SortWeight { get { return m_level; } set { } }

   public Sprite Sprite { get { return m_sprite; } }

   public UIAtlas SpriteAtlas { get { return m_sprite_atlas; } }

   public string SpriteName { get { return m_sprite_name; } }
}
