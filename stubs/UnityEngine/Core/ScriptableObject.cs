// Stand-in for the engine's ScriptableObject: a data asset not attached to any game object.
// CreateInstance runs the engine's serializer defaults, then Awake and OnEnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> s_all = new List<ScriptableObject>();

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.init_fields(so);
			so.name = string.Empty;
			so.wake();
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in a.GetTypes())
				{
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
				}
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		internal void wake()
		{
			s_all.Add(this);
			Messages.call(this, "Awake");
			Messages.call(this, "OnEnable");
		}

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			Messages.call(this, "OnDisable");
			Messages.call(this, "OnDestroy");
			s_all.Remove(this);
			base.destroy_now();
		}
	}
}
