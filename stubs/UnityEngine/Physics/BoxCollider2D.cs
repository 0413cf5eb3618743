// Stand-in for the game engine's BoxCollider2D: a rectangle (offset, size) in the object's local space.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Vector2 local_size { get { return size; } }
	}
}
