using System;

/// <summary>
/// A grid position which a board object can occupy.
/// </summary>
public class BoardSocket : IWeightedObject
{
   private BoardObject m_board_object;

   //====================================================================================

   public BoardSocket(int index)
   { Index = index; }

   //====================================================================================
   // IWeightedObject

   public int Index { get; private set; }

   /// <summary>
   /// Set by cache_weight, which each weighted pick calls first.
   /// </summary>
   public int Weight { get; private set; }

   //====================================================================================

   /// <summary>
   /// Gets the board object assigned to this socket.
   /// </summary>
   public BoardObject BoardObject
   {
      get {
         return m_board_object;
      }

      set {
         // Null is ignored; use clear() to empty a socket. Assigning an object also saves this
         // socket's index on it.
         if (value == null)
            return;

         m_board_object = value;

         if (m_board_object != null) {
            m_board_object.SocketIndex = Index;
         }
      }
   }

   public bool IsEmpty { get { return m_board_object == null; } }

   //====================================================================================

   public void cache_weight()
   { Weight = IsEmpty ? 1 : 0; }

   public void clear()
   {
      // The object's saved SocketIndex is left unchanged.
      m_board_object = null;
   }
}
