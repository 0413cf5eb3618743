// Stand-in for the game engine's legacy Animation component: holds clips as states and plays them by
// name. Nothing is posed here; a played clip reads as playing for its length (see AnimationState).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		// The clips by name; the array is replaced, never changed, so a clone may share it.
		// Each clone keeps its own states.
		ClipEntry[] m_clips = new ClipEntry[0];
		readonly Dictionary<string, AnimationState> m_state_by_name = new Dictionary<string, AnimationState>();
		AnimationClip m_clip;

		struct ClipEntry
		{
			public AnimationClip clip;
			public string name;
		}

		List<AnimationState> m_states
		{
			get
			{
				List<AnimationState> states = new List<AnimationState>();
				foreach (ClipEntry entry in m_clips) states.Add(get_state(entry.name));
				return states;
			}
		}

		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && get_state(value.name) == null) AddClip(value, value.name);
			}
		}

		public WrapMode wrapMode { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name] { get { return get_state(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_states) if (state.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = get_state(name);
			return state != null && state.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			List<ClipEntry> clips = new List<ClipEntry>(m_clips);
			clips.RemoveAll(e => e.name == newName);
			clips.Add(new ClipEntry { clip = clip, name = newName });
			m_clips = clips.ToArray();
			m_state_by_name.Remove(newName);
		}

		public bool Play() { return m_clip != null && Play(m_clip.name); }

		public bool Play(string animation)
		{
			AnimationState target = get_state(animation);
			if (target == null || !isActiveAndEnabled) return false;
			foreach (AnimationState state in m_states)
			{
				if (state != target && state.layer == target.layer) stop_state(state);
			}
			// The state plays on from its time: a stopped or ended state was rewound, a set time is kept.
			target.weight = 1f;
			target.enabled = true;
			return true;
		}

		// No blending happens here: a cross fade starts the clip at once.
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			// Queued clips play as soon as they are asked for: nothing waits here for the others to end.
			return Play(animation) ? get_state(animation) : null;
		}

		public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = get_state(animation);
			if (state == null || !isActiveAndEnabled) return;
			state.weight = targetWeight;
			state.enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_states) stop_state(state);
		}

		public void Stop(string name)
		{
			AnimationState state = get_state(name);
			if (state != null) stop_state(state);
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_states) state.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState state = get_state(name);
			if (state != null) state.time = 0f;
		}

		// Posing is not done here.
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }

		static void stop_state(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
		}

		AnimationState get_state(string name)
		{
			if (name == null) return null;
			AnimationState state;
			if (m_state_by_name.TryGetValue(name, out state)) return state;
			foreach (ClipEntry entry in m_clips)
			{
				if (entry.name != name) continue;
				state = new AnimationState(entry.clip, entry.name, wrapMode);
				m_state_by_name[name] = state;
				return state;
			}
			return null;
		}

		internal override void engine_activate()
		{
			if (playAutomatically && enabled && m_clip != null) Play();
		}

		internal override void engine_deactivate()
		{
			Stop();
		}
	}
}
