// Stand-in for the game engine's 3D physics queries: rays are tested for real against the enabled
// box colliders of active objects on the layers asked for; the nearest hit is answered.
namespace UnityEngine
{
	public static class Physics
	{

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (collider.raycast(ray, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}
}
