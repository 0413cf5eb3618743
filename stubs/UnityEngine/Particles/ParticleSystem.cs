// Stand-in for the game engine's ParticleSystem: no particles are drawn. A played system reads as
// playing (on the engine's scaled clock) through its start delay, its
// duration and the life of the last particles it emits; a looping one plays until stopped.
// Play, Stop, Pause and Clear reach the child systems too, as in the engine.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		readonly PlaybackClock m_clock = new PlaybackClock(() => Time.time);
		internal float m_duration = 5f;
		internal bool m_loop = true;
		internal bool m_play_on_awake = true;
		internal MinMaxCurve m_start_delay = new MinMaxCurve(0f);
		internal MinMaxCurve m_start_lifetime = new MinMaxCurve(5f);
		internal MinMaxCurve m_start_size = new MinMaxCurve(1f);
		bool m_emitting;

		public MainModule main { get { return new MainModule(this); } }

		float play_length { get { return m_start_delay.constant + m_duration + m_start_lifetime.constant; } }

		public bool isPlaying
		{
			get
			{
				if (!m_clock.Running) return false;
				if (m_loop && m_emitting) return true;
				if (m_clock.Position < play_length) return true;
				m_clock.Hold();
				m_clock.Position = 0f;
				m_emitting = false;
				return false;
			}
		}

		public bool isPaused { get { return !m_clock.Running && m_clock.Position > 0f; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }

		public float time
		{
			get { return m_loop ? Mathf.Repeat(m_clock.Position, m_duration) : Mathf.Min(m_clock.Position, m_duration); }
			set { m_clock.Position = value; }
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in systems(withChildren))
			{
				if (system.isStopped) system.m_clock.Position = 0f;
				system.m_emitting = true;
				system.m_clock.Run();
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in systems(withChildren))
			{
				system.m_clock.Hold();
				system.m_clock.Position = 0f;
				system.m_emitting = false;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in systems(withChildren)) system.m_clock.Hold();
		}

		// There are no particles to remove.
		public void Clear() { }
		public void Clear(bool withChildren) { }

		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem system in systems(withChildren))
			{
				system.m_clock.Hold();
				system.m_emitting = true;
				system.m_clock.Position = (restart ? 0f : system.m_clock.Position) + t;
			}
		}

		ParticleSystem[] systems(bool withChildren)
		{
			if (!withChildren || gameObject == null) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		internal override void engine_activate()
		{
			if (m_play_on_awake) Play(false);
		}

		public struct MainModule
		{
			readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system) { m_system = system; }

			public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
			public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
			public bool playOnAwake { get { return m_system.m_play_on_awake; } set { m_system.m_play_on_awake = value; } }
			public MinMaxCurve startDelay { get { return m_system.m_start_delay; } set { m_system.m_start_delay = value; } }
			public MinMaxCurve startLifetime { get { return m_system.m_start_lifetime; } set { m_system.m_start_lifetime = value; } }
			public MinMaxCurve startSize { get { return m_system.m_start_size; } set { m_system.m_start_size = value; } }
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }

			public float constant { get; set; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
	}
}
