/*
 * Unopened candy on the board. It uses the same per-instance level and source save scheme as
 * Candy, but under the "CandyBox::" prefix. A static auto-open flag is stored under one fixed key
 * shared by every box.
 */
using UnityEngine;

/// <summary>
/// Unmerged Candy on the board.
/// </summary>
public class CandyBox : BoardObject
{
   private const string  SAVE_KEY_BASE          = "CandyBox::";
   private const string  SAVE_KEY_IS_AUTO_OPEN  = "CandyBox::IsAutoOpen";

   private CandyDefinition m_definition;

   private string        m_save_key_candy_source;
   private string        m_save_key_level;

   //====================================================================================

   public CandyBox(string hex)
   {
      cache_save_keys(hex);

      // As with Candy, a saved level of zero or less leaves the definition null and Level at 0.
      int level = SaveSystem.get_int(m_save_key_level);

      if (level > 0) {
         m_definition = CandyManager.get_definition(level);
      }
   }

   public CandyBox(CandyDefinition definition, string hex, CandySource source)
   {
      // Keys are cached even for a null definition; assign_attributes then skips the level write.
      cache_save_keys(hex);

      m_definition = definition;

      assign_attributes(source);
   }

   //====================================================================================

   public CandySource CandySource
   {
      get {
         return SaveSystem.get_enum(m_save_key_candy_source, CandySource.Invalid);
      }

      protected set {
         SaveSystem.set_enum(m_save_key_candy_source, value);
      }
   }

   public CandyType CandyType { get { return CandyType.Default; } }

   /// <summary>
   /// This flag is not tied to any hex, so setting it affects all boxes.
   /// </summary>
   public static bool IsAutoOpen
   {
      get { return SaveSystem.get_bool(SAVE_KEY_IS_AUTO_OPEN, false); }
      set { SaveSystem.set_bool(SAVE_KEY_IS_AUTO_OPEN, value); }
   }

   public CandyDefinition Definition { get { return m_definition; } }

   public override int Level { get { return m_definition != null ? m_definition.Level : 0; } }

   //====================================================================================

   /// <summary>
   /// The prefix all save keys use.
   /// </summary>
   protected override string SaveKeyBase { get { return SAVE_KEY_BASE; } }

   //====================================================================================

   /// <summary>
   /// Destroys preconditions for the box.
   /// </summary>
   public override void destroy()
   {
      base.destroy();
      // After destroy, Level reads 0.
      m_definition = null;
   }

   protected override void cache_save_keys(string hex)
   {
      base.cache_save_keys(hex);

      string prefix = SaveKeyBase + hex;

      m_save_key_candy_source = prefix + "CandySource";
      m_save_key_level = prefix + "Level";
   }

   private void assign_attributes(CandySource source)
   {
      // Writes only on the first assignment. It does nothing for an Invalid source, or when this
      // hex already has a saved source. The level is written only when a definition exists.
      if (source == CandySource.Invalid || CandySource != CandySource.Invalid)
         return;

      if (m_definition != null)
      {
         SaveSystem.set_int(m_save_key_level, m_definition.Level);
      }

      CandySource = source;
   }
}
