// Stand-in for the game engine's BoxCollider: a box (center, size) in the object's local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds local_bounds { get { return new Bounds(center, size); } }
	}
}
