// Stand-in for the engine's UnityEngine.SceneManagement.Scene: a handle to a scene that
// EngineLoop.RegisterScene registered (or the untitled scene objects go to before any load).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public int handle { get { return m_Handle; } }

		public string name { get { return SceneManager.scene_name(m_Handle); } }

		public string path { get { return m_Handle > 0 ? "Assets/Scenes/" + name + ".unity" : string.Empty; } }

		public int buildIndex { get { return m_Handle > 0 ? m_Handle - 1 : -1; } }

		/// <summary>
		/// Handle 0 is the untitled scene here, so a default Scene reads as valid, unlike the
		/// engine, where it does not.
		/// </summary>
		public bool IsValid() { return m_Handle >= 0 || m_Handle == SceneManager.DONT_DESTROY_HANDLE; }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in GameObject.s_all)
			{
				if (!go.m_destroyed && go.transform.parent == null && go.m_scene_handle == m_Handle) roots.Add(go);
			}
			return roots.ToArray();
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
