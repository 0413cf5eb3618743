// Stand-in for the game engine's AnimationState: one clip's playback in an Animation component. Its
// time runs with the engine's clock at its speed while enabled. A clip that plays once stops at its
// end and rewinds; ClampForever holds the last frame; Loop and PingPong go on.
namespace UnityEngine
{
	public class AnimationState
	{
		readonly PlaybackClock m_clock = new PlaybackClock(() => Time.time);
		float m_speed = 1f;
		WrapMode m_wrap_mode;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrap_mode)
		{
			this.clip = clip;
			this.name = name;
			m_wrap_mode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrap_mode;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public WrapMode wrapMode
		{
			get { return m_wrap_mode; }
			set { m_wrap_mode = value; }
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float speed
		{
			get { return m_speed; }
			set { m_speed = value; m_clock.Rate = value; }
		}

		public bool enabled
		{
			get { settle(); return m_clock.Running; }
			set
			{
				if (value) m_clock.Run();
				else m_clock.Hold();
			}
		}

		public float time
		{
			get { settle(); return m_clock.Position; }
			set { m_clock.Position = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// A clip that plays once ends at its length (or at 0 when it runs backwards).
		void settle()
		{
			if (!m_clock.Running) return;
			if (m_wrap_mode == WrapMode.Loop || m_wrap_mode == WrapMode.PingPong || m_wrap_mode == WrapMode.ClampForever) return;
			float position = m_clock.Position;
			if ((m_speed >= 0f && position >= length) || (m_speed < 0f && position <= 0f))
			{
				m_clock.Hold();
				m_clock.Position = 0f;
			}
		}
	}
}
