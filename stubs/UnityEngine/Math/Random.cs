// Stand-in for the game engine's Random: a seedable xorshift128 generator with the engine's range rules
// (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Random also has insideUnitSphere, onUnitSphere, rotation, state and ColorHSV, which
	/// this stub lacks.
	/// </summary>
	public static class Random
	{
		static uint s_x, s_y, s_z, s_w;
		static int s_seed;

		static Random()
		{
			InitState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks);
		}

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		static uint next_uint()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		// In [0, 1], both ends included.
		public static float value { get { return (next_uint() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(next_uint() % (uint)((long)max - min));
			return min - (int)(next_uint() % (uint)((long)min - max));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2f;
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
