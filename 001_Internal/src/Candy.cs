/*
 * A mergeable board object whose level and source are saved under keys of the form "Candy::" plus
 * the hex string. The hex-only constructor restores a saved candy by looking up its definition
 * from the saved level. The other constructor creates a new candy and writes its level and source.
 * Level and the sprite data all read through the definition and fall back to 0, null or empty when
 * there is none.
 */
using UnityEngine;

/// <summary>
/// A mergeable object on the board.
/// </summary>
public class Candy : BoardObject
{
   private const string  SAVE_KEY_BASE             = "Candy::";

   private CandyDefinition m_definition;

   private string        m_save_key_candy_source;
   private string        m_save_key_level;

   //====================================================================================

   public Candy(string hex)
   {
      cache_save_keys(hex);

      // If the saved level is zero or less, no definition is looked up and Level reads 0.
      int level = SaveSystem.get_int(m_save_key_level);

      if (level <= 0)
         return;

      m_definition = CandyManager.get_definition(level);
   }

   public Candy(CandyDefinition definition, string hex, CandySource source)
   {
      // With a null definition the constructor returns before cache_save_keys, so the candy has no
      // save keys and nothing is written.
      if (definition == null)
         return;

      cache_save_keys(hex);

      m_definition = definition;

      // Level reads the definition assigned just above, so the saved value equals
      // definition.Level.
      SaveSystem.set_int(m_save_key_level, Level);

      CandySource = source;
   }

   //====================================================================================

   public bool CanFeed { get; set; }

   public bool CanMerge { get; set; }

   public bool CanSell { get; set; }

   public CandySource CandySource
   {
      get {
         return SaveSystem.get_enum(m_save_key_candy_source, CandySource.Invalid);
      }

      protected set {
         SaveSystem.set_enum(m_save_key_candy_source, value);
      }
   }

   /// <summary>
   /// Every candy reports the Default type, whatever its definition.
   /// </summary>
   public CandyType CandyType { get { return CandyType.Default; } }

   public CandyDefinition Definition { get { return m_definition; } }

   public override int Level { get { return m_definition != null ? m_definition.Level : 0; } }

   public Sprite Sprite { get { return m_definition != null ? m_definition.Sprite : null; } }

   public UIAtlas SpriteAtlas { get { return m_definition != null ? m_definition.SpriteAtlas : null; } }

   public string SpriteName { get { return m_definition != null ? m_definition.SpriteName : string.Empty; } }

   //====================================================================================

   /// <summary>
   /// The prefix all save keys use.
   /// </summary>
   protected override string SaveKeyBase { get { return SAVE_KEY_BASE; } }

   //====================================================================================

   /// <summary>
   /// Clears out any restrictions put on the candy, reverting it to its original state.
   /// </summary>
   public override void clear_restrictions()
   {
      base.clear_restrictions();

      CanFeed = true;
      CanMerge = true;
      CanSell = true;
   }

   /// <summary>
   /// Destroys preconditions for the candy.
   /// </summary>
   public override void destroy()
   {
      base.destroy();
      // After destroy, Level reads 0 and the sprite properties return their fallbacks.
      m_definition = null;
   }

   /// <summary>
   /// Gets the level of candy available to eat from the given animal.
   /// </summary>
   public int get_animal_level(Animal animal)
   {
      // Returns 0 when the candy's level is below the animal's level. Otherwise it returns one
      // level above the candy, plus the perk total when that total exceeds 1. For example, a level
      // 5 candy for a level 3 animal with no perk gives 6.
      if (animal == null || Level < animal.Level)
         return 0;

      int levels_above = 1;

      double candy_animal_level_increase = PerkManager.get_total_value(PerkType.CandyAnimalLevels, animal);

      if (candy_animal_level_increase > 1) {
         levels_above += MathHelperZoo.to_int(candy_animal_level_increase);
      }

      return Level + levels_above;
   }

   protected override void cache_save_keys(string hex)
   {
      base.cache_save_keys(hex);

      string prefix = SaveKeyBase + hex;

      m_save_key_candy_source = prefix + "CandySource";
      m_save_key_level = prefix + "Level";
   }
}
