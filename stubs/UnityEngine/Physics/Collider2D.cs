// Stand-in for the game engine's Collider2D: the base of 2D colliders; its world bounds come from
// the shape (see BoxCollider2D) through the object's transform, flat at the object's depth.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		internal virtual Vector2 local_size { get { return Vector2.zero; } }

		public Bounds bounds
		{
			get
			{
				Bounds world = ColliderMaths.world_bounds(transform, new Bounds(offset, local_size));
				Vector3 size = world.size;
				size.z = 0f;
				world.size = size;
				return world;
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}
}
