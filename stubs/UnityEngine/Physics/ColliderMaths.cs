// Helper of the engine stand-in (no engine counterpart): box maths shared by the colliders.
using System;

namespace UnityEngine
{
	internal static class ColliderMaths
	{
		// The world-space box around a local box seen through a transform.
		public static Bounds world_bounds(Transform transform, Bounds local)
		{
			if (transform == null) return local;
			Vector3 lo = local.min, hi = local.max;
			Bounds result = new Bounds(transform.TransformPoint(lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
				result.Encapsulate(transform.TransformPoint(corner));
			}
			return result;
		}

		// Slab test of the line origin + t * direction (t >= 0) against a box; t of the entry point.
		public static bool intersect(Bounds box, Vector3 origin, Vector3 direction, out float t_hit)
		{
			t_hit = 0f;
			float t_min = 0f, t_max = float.PositiveInfinity;
			Vector3 lo = box.min, hi = box.max;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if (Math.Abs(d) < 1E-12f)
				{
					if (o < lo[i] || o > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				t_min = Math.Max(t_min, t1);
				t_max = Math.Min(t_max, t2);
				if (t_min > t_max) return false;
			}
			t_hit = t_min;
			return true;
		}
	}
}
