// Stand-in for the game engine's AnimationCurve: keys evaluated with cubic Hermite segments,
// clamped (or looped / ping-ponged) outside the keys' time range. Serializable, so a script's curve
// field is never null (an empty curve evaluates to 0), as with the engine's serializer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null) m_keys.AddRange(keys);
			sort_keys();
		}

		public AnimationCurve() { }

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set { m_keys = new List<Keyframe>(value ?? new Keyframe[0]); sort_keys(); }
		}

		public int length { get { return m_keys.Count; } }

		public Keyframe this[int index] { get { return m_keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_keys.Count; i++)
			{
				if (m_keys[i].time == key.time) return -1;
				if (m_keys[i].time > key.time)
				{
					m_keys.Insert(i, key);
					return i;
				}
			}
			m_keys.Add(key);
			return m_keys.Count - 1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public float Evaluate(float time)
		{
			int count = m_keys.Count;
			if (count == 0) return 0f;
			if (count == 1) return m_keys[0].value;

			float start = m_keys[0].time;
			float end = m_keys[count - 1].time;
			float span = end - start;
			if (time < start) time = wrap(time, start, span, preWrapMode);
			else if (time > end) time = wrap(time, start, span, postWrapMode);

			if (time <= start) return m_keys[0].value;
			if (time >= end) return m_keys[count - 1].value;

			int index = 0;
			while (index < count - 2 && time >= m_keys[index + 1].time) index++;
			Keyframe k0 = m_keys[index];
			Keyframe k1 = m_keys[index + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return time;
			}
		}

		void sort_keys()
		{
			m_keys.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}
}
