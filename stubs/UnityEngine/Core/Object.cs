// Stand-in for the engine's UnityEngine.Object: the base of every engine object (game objects,
// components, assets). A destroyed object compares equal to null, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_next_id = 1;

		private string m_name = string.Empty;
		private int m_instance_id;
		internal bool m_destroyed;
		internal bool m_destroy_pending;

		public Object()
		{
			m_instance_id = s_next_id++;
		}

		/// <summary>A shallow copy with its own instance id (Instantiate of an asset).</summary>
		internal Object clone_memberwise()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_instance_id = s_next_id++;
			copy.m_destroyed = false;
			copy.m_destroy_pending = false;
			return copy;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? string.Empty; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_instance_id; }

		public override int GetHashCode() { return m_instance_id; }

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if (other != null && (object)obj == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return CompareBaseObjects(this, obj);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_destroyed;
		}

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhs_null = !IsAlive(lhs);
			bool rhs_null = !IsAlive(rhs);
			if (lhs_null && rhs_null) return true;
			if (lhs_null || rhs_null) return false;
			return ReferenceEquals(lhs, rhs);
		}

		public static implicit operator bool(Object exists) { return IsAlive(exists); }
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		// ---- Destroy ----
		/// <summary>Destroys at the end of the current frame (or after t seconds), as the engine does.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineLoop.schedule_destroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored, so any live object is destroyed at once. Unity refuses
		/// to destroy an asset unless this flag is true, and logs an error.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj)) return;
			obj.destroy_now();
		}

		/// <summary>Called once when the object is really destroyed.</summary>
		internal virtual void destroy_now()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null || go.transform.root.gameObject.m_is_prefab) return;
			// This marks the root of the hierarchy whichever object was passed. Unity marks only a
			// root game object or a component on one. For a child object, Unity logs a warning and
			// leaves it in its scene.
			go.transform.root.gameObject.m_scene_handle = SceneManagement.SceneManager.DONT_DESTROY_HANDLE;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>Every live object of the type on an active game object (the array's element type is the type asked for).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (!IsAlive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (IsAlive(c) && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			foreach (Object asset in ScriptableObject.s_all)
			{
				if (IsAlive(asset) && type.IsInstanceOfType(asset)) found.Add(asset);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; ++i) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}
}
