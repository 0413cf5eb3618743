// Part of the engine stand-in: finds the engine's "magic" methods (Awake, Update, OnDestroy...)
// and SendMessage receivers by reflection on each behaviour's class chain, public or private, and
// calls them, logging (not throwing) what they throw, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The engine's callbacks and the number of parameters each takes.</summary>
		private static readonly Dictionary<string, int> s_callbacks = new Dictionary<string, int>
		{
			{ "Awake", 0 }, { "OnEnable", 0 }, { "Start", 0 }, { "FixedUpdate", 0 }, { "Update", 0 }, { "LateUpdate", 0 },
			{ "OnDisable", 0 }, { "OnDestroy", 0 }, { "OnApplicationQuit", 0 }, { "OnApplicationPause", 1 }, { "OnApplicationFocus", 1 }, { "OnTransformParentChanged", 0 }
		};

		/// <summary>The most derived method of that name taking at most one parameter (an engine callback: exactly its own count), or null.</summary>
		internal static MethodInfo find(Type type, string name)
		{
			MethodInfo found;
			if (s_cache.TryGetValue((type, name), out found)) return found;
			int wanted;
			if (!s_callbacks.TryGetValue(name, out wanted)) wanted = -1;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(FLAGS))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					if (wanted >= 0 && m.GetParameters().Length != wanted) continue;
					if (found == null || m.GetParameters().Length == 0) found = m;
				}
				if (found != null) break;
			}
			s_cache[(type, name)] = found;
			return found;
		}

		internal static bool has(Object target, string name)
		{
			return find(target.GetType(), name) != null;
		}

		/// <summary>Calls the method if the behaviour has it; returns what it returned.</summary>
		internal static object call(Object target, string name, object arg = null, bool has_arg = false)
		{
			MethodInfo m = find(target.GetType(), name);
			if (m == null) return null;
			return invoke(target, m, arg, has_arg);
		}

		internal static object invoke(Object target, MethodInfo m, object arg, bool has_arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args;
			if (ps.Length == 0) args = null;
			else if (has_arg || arg != null) args = new object[] { arg };
			else args = new object[] { ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		/// <summary>SendMessage: calls the method on every MonoBehaviour of the object that has it (an inactive object gets nothing).</summary>
		internal static bool send(GameObject go, string name, object value)
		{
			bool received = false;
			if (!go.activeInHierarchy) return false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				MethodInfo m = find(mb.GetType(), name);
				if (m == null) continue;
				received = true;
				invoke(mb, m, value, value != null);
			}
			return received;
		}
	}
}
