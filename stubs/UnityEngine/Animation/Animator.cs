// Stand-in for the game engine's Animator: there is no state machine here; it keeps the parameter
// values set on it (a trigger stays set until reset), and its parameters are those set so far.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, AnimatorControllerParameter> m_parameters = new Dictionary<string, AnimatorControllerParameter>();
		readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

		public float speed { get; set; } = 1f;

		public AnimatorControllerParameter[] parameters
		{
			get { return new List<AnimatorControllerParameter>(m_parameters.Values).ToArray(); }
		}

		void set(string name, float value, AnimatorControllerParameterType type)
		{
			if (!m_parameters.ContainsKey(name))
				m_parameters[name] = new AnimatorControllerParameter { name = name, type = type };
			m_values[name] = value;
		}

		float get(string name)
		{
			float value;
			return m_values.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetBool(string name, bool value) { set(name, value ? 1f : 0f, AnimatorControllerParameterType.Bool); }
		public bool GetBool(string name) { return get(name) != 0f; }
		public void SetFloat(string name, float value) { set(name, value, AnimatorControllerParameterType.Float); }
		public float GetFloat(string name) { return get(name); }
		public void SetTrigger(string name) { set(name, 1f, AnimatorControllerParameterType.Trigger); }
	}
}
