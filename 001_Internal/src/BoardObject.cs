/*
 * Base for anything that sits in a board socket. It stores its socket index in SaveSystem under a
 * per-object key built from the subclass's save key base plus a hex string, with -1 meaning not on
 * the board. It also carries a move restriction that clear_restrictions resets.
 */
using UnityEngine;

/// <summary>
/// Something which goes on the merge board.
/// </summary>
public abstract class BoardObject : SaveObjectBase
{
   private const string  SAVE_KEY_SOCKET_INDEX   = "SocketIndex";

   private string        m_save_key_socket_index;

   //====================================================================================

   public abstract int Level { get; }

   //====================================================================================

   public BoardObject() { clear_restrictions(); }

   //====================================================================================

   public bool CanMove { get; set; }

   /// <summary>
   /// The -1 default from the getter makes a never-placed object read as off the board.
   /// </summary>
   public bool IsOnBoard { get { return SocketIndex >= 0; } }

   public int SocketIndex
   {
      get {
         return SaveSystem.get_int(m_save_key_socket_index, -1);
      }

      set {
         SaveSystem.set_int(m_save_key_socket_index, value);
      }
   }

   //====================================================================================

   public virtual void clear_restrictions()
   { CanMove = true; }

   /// <summary>
   /// The socket index key is assigned only here, so this must run before SocketIndex is read or
   /// written.
   /// </summary>
   protected override void cache_save_keys(string hex)
   {
      base.cache_save_keys(hex);
      string prefix = SaveKeyBase + hex;

      m_save_key_socket_index = prefix + SAVE_KEY_SOCKET_INDEX;
   }
}
