// Helper of the engine stand-in (no engine counterpart): a play head that moves with the engine's
// clock while running, at a given rate. Audio, animation and particle stand-ins read their time from it.
using System;

namespace UnityEngine
{
	internal class PlaybackClock
	{
		readonly Func<float> m_now;
		float m_base;
		float m_stamp;
		float m_rate = 1f;

		public PlaybackClock(Func<float> now) { m_now = now; }

		public bool Running { get; private set; }

		public float Position
		{
			get { return Running ? m_base + (m_now() - m_stamp) * m_rate : m_base; }
			set { m_base = value; m_stamp = m_now(); }
		}

		public float Rate
		{
			get { return m_rate; }
			set { m_base = Position; m_stamp = m_now(); m_rate = value; }
		}

		public void Run()
		{
			if (Running) return;
			m_stamp = m_now();
			Running = true;
		}

		public void Hold()
		{
			if (!Running) return;
			m_base = Position;
			Running = false;
		}
	}
}
