// Stand-in for the game engine's AudioSource: nothing is heard, but a playing source reads as playing
// for its clip's length (on the engine's unscaled clock), or for ever when it loops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		readonly PlaybackClock m_clock = new PlaybackClock(() => Time.unscaledTime);
		AudioClip m_clip;
		bool m_paused;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		float clip_length { get { return m_clip != null ? m_clip.length : 0f; } }

		public bool isPlaying
		{
			get
			{
				if (!m_clock.Running || m_clip == null) return false;
				if (loop) return true;
				if (m_clock.Position < clip_length) return true;
				m_clock.Hold();
				m_clock.Position = 0f;
				return false;
			}
		}

		// The play head in seconds, within the clip.
		public float time
		{
			get
			{
				float length = clip_length;
				float position = m_clock.Position;
				if (length <= 0f) return 0f;
				if (loop) return Mathf.Repeat(position, length);
				if (!isPlaying) position = m_clock.Position;
				return Mathf.Min(position, length);
			}
			set { m_clock.Position = value; }
		}

		public void Play()
		{
			if (m_clip == null) return;
			// A playing source starts again; a stopped or paused one plays on from its time.
			if (isPlaying) m_clock.Position = 0f;
			m_paused = false;
			m_clock.Run();
		}

		public void Pause()
		{
			if (!m_clock.Running) return;
			m_clock.Hold();
			m_paused = true;
		}

		public void Stop()
		{
			m_clock.Hold();
			m_clock.Position = 0f;
			m_paused = false;
		}

		// A one-shot sound does not change what the source reads as playing.

		internal override void engine_activate()
		{
			if (playOnAwake && enabled && m_clip != null) Play();
		}
	}
}
