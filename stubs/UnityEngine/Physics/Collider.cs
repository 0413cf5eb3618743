// Stand-in for the game engine's Collider: the base of 3D colliders; its world bounds come from
// the shape (see BoxCollider) through the object's transform.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// The shape in the object's local space.
		internal virtual Bounds local_bounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds { get { return ColliderMaths.world_bounds(transform, local_bounds); } }

		// Where the ray enters the shape, within max_distance.
		internal bool raycast(Ray ray, float max_distance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 local_origin = t.InverseTransformPoint(ray.origin);
			Vector3 local_direction = t.InverseTransformPoint(ray.origin + ray.direction) - local_origin;
			float distance;
			if (!ColliderMaths.intersect(local_bounds, local_origin, local_direction, out distance)) return false;
			if (distance > max_distance) return false;
			hit.collider = this;
			hit.distance = distance;
			hit.point = ray.GetPoint(distance);
			return true;
		}
	}
}
