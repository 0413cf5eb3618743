// Stand-in for the engine's GameObject: a named node holding components, with a Transform for
// its place in the hierarchy, activation (which drives Awake/OnEnable/OnDisable), tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		/// <summary>Every live game object, in creation order.</summary>
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active_self = true;
		internal int m_scene_handle;
		/// <summary>A prefab asset (EngineLoop.CreatePrefab): in no scene, never active in the hierarchy, never woken.</summary>
		internal bool m_is_prefab;
		private string m_tag = "Untagged";

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) : this(name, null) {}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_scene_handle = SceneManagement.SceneManager.current_handle();
			s_all.Add(this);
			m_transform = new Transform();
			m_transform.attach(this);
			m_components.Add(m_transform);
			if (components != null)
			{
				foreach (Type t in components) AddComponent(t);
			}
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }

		/// <summary>
		/// Any integer is stored here. The engine accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_tag; }
			// Any string is taken as a tag here, and null becomes "Untagged". The engine rejects a
			// tag that is not defined in the project's tag list.
			set { m_tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// This is a plain string comparison, so a tag that is not defined simply gives false here,
		/// where the engine reports an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public SceneManagement.Scene scene
		{
			get { return new SceneManagement.Scene(m_transform.root.gameObject.m_scene_handle); }
		}

		// ---- activation ----
		public bool activeSelf { get { return m_active_self; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_game_object.m_active_self) return false;
					if (t.m_parent == null && t.m_game_object.m_is_prefab) return false;
				}
				return true;
			}
		}

		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_destroyed || m_active_self == value) return;
			bool was_active = activeInHierarchy;
			m_active_self = value;
			activation_changed(was_active);
		}

		/// <summary>Runs the callbacks of the subtree after a change that may have changed activeInHierarchy.</summary>
		internal void activation_changed(bool was_active)
		{
			bool now_active = activeInHierarchy;
			if (was_active == now_active || EngineLoop.is_building) return;
			List<GameObject> nodes = new List<GameObject>();
			collect_active_chain(nodes);
			foreach (GameObject go in nodes)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					// A callback may have changed the activation again; the engine stops at that.
					if (go.m_destroyed || go.activeInHierarchy != now_active) break;
					if (!c.m_destroyed && c.m_game_object == go)
					{
						if (now_active) c.engine_activate();
						else c.engine_deactivate();
					}
				}
			}
		}

		/// <summary>This object and the descendants reached through active-self children, in pre-order.</summary>
		private void collect_active_chain(List<GameObject> nodes)
		{
			nodes.Add(this);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				if (child.m_game_object.m_active_self) child.m_game_object.collect_active_chain(nodes);
			}
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_destroyed) return null;
			if (componentType == typeof(Transform)) return null;
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: '" + componentType.Name + "' is not a component that can be added.");
				return null;
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Serializer.init_fields(component);
			component.attach(this);
			m_components.Add(component);
			EngineLoop.component_added(component);
			if (activeInHierarchy && !EngineLoop.is_building) component.engine_activate();
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) results.Add((T)(object)c);
			}
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (T c in GetComponentsInChildren<T>(includeInactive)) return c;
			return default(T);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] found = GetComponentsInChildren(type, includeInactive);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			if (!includeInactive && !activeInHierarchy) return;
			collect_in_children(includeInactive, results);
		}

		private void collect_in_children<T>(bool includeInactive, List<T> results)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) results.Add((T)(object)c);
			}
			foreach (Transform child in m_transform.m_children)
			{
				GameObject go = child.m_game_object;
				if (go.m_destroyed) continue;
				if (includeInactive || go.m_active_self) go.collect_in_children(includeInactive, results);
			}
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
			{
				if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				GameObject go = t.m_game_object;
				if (!includeInactive && !go.activeInHierarchy) continue;
				T c = go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				GameObject go = t.m_game_object;
				if (!go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				GameObject go = t.m_game_object;
				if (!includeInactive && !go.activeInHierarchy) continue;
				list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (m_destroyed || !activeInHierarchy) return;
			bool received = Messages.send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>(false))
			{
				received |= Messages.send(t.m_game_object, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				received |= Messages.send(t.m_game_object, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
			}
		}

		// ---- find ----
		/// <summary>An active game object by name, or by path "a/b/c" ("/a" for a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			string[] parts = path.Split('/');
			foreach (GameObject go in s_all.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; --i)
				{
					t = t.m_parent;
					if (t == null || t.name != parts[i]) { match = false; break; }
				}
				if (match && rooted && t.m_parent != null) match = false;
				if (match) return go;
			}
			return null;
		}

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			bool was_active = activeInHierarchy;
			List<GameObject> subtree = new List<GameObject>();
			collect_subtree(subtree);
			if (was_active && !EngineLoop.is_building)
			{
				// Every enabled behaviour of the subtree that is active gets OnDisable first.
				List<GameObject> active_nodes = new List<GameObject>();
				collect_active_chain(active_nodes);
				foreach (GameObject go in active_nodes)
				{
					foreach (Component c in go.m_components.ToArray()) if (!c.m_destroyed) c.engine_deactivate();
				}
			}
			foreach (GameObject go in subtree)
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (!c.m_destroyed) c.engine_destroy();
				}
			}
			if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
			m_transform.m_parent = null;
			foreach (GameObject go in subtree)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
				s_all.Remove(go);
			}
		}

		private void collect_subtree(List<GameObject> nodes)
		{
			nodes.Add(this);
			foreach (Transform child in m_transform.m_children.ToArray()) child.m_game_object.collect_subtree(nodes);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
