// Stand-in for the game engine's Keyframe: one key of an AnimationCurve (time, value, tangents).
namespace UnityEngine
{
	/// <summary>
	/// Unity's Keyframe also has inWeight, outWeight and weightedMode; this stub lacks them.
	/// </summary>
	public struct Keyframe
	{
		float m_time;
		float m_value;
		float m_in_tangent;
		float m_out_tangent;

		public Keyframe(float time, float value)
		{
			m_time = time;
			m_value = value;
			m_in_tangent = 0f;
			m_out_tangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_time = time;
			m_value = value;
			m_in_tangent = inTangent;
			m_out_tangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		public float inTangent { get { return m_in_tangent; } set { m_in_tangent = value; } }
		public float outTangent { get { return m_out_tangent; } set { m_out_tangent = value; } }
	}
}
