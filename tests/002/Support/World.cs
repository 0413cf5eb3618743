// Test support: the engine stand-in and most of the lower library keep static state, so every
// test runs one after another (no parallel runs) and sets up what it needs through World.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
	private static bool s_started;

	/// <summary>Frames last a fixed 1/30 s and the data folder is a fresh temporary one for the run.</summary>
	public static void start()
	{
		if (s_started)
		{
			return;
		}

		s_started = true;
		EngineLoop.FixedFrameTime = 1f / 30f;
		EngineLoop.PaceFrames = false;
		EngineLoop.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(EngineLoop.DataPath);
		hold_network_check();
		EngineLoop.Step();
	}

	public static void frames(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			EngineLoop.Step();
		}
	}

	/// <summary>Runs frames until the engine clock has moved on by the given seconds.</summary>
	public static void seconds(float seconds)
	{
		float until = Time.time + seconds;
		while (Time.time < until)
		{
			EngineLoop.Step();
		}
	}

	/// <summary>
	/// What the network check would find: tests say it, and NetworkStateManager's own background
	/// check (a UDP connect to the time servers) is held as if one were always under way, so it
	/// never changes the answer behind a test's back.
	/// </summary>
	public static void set_connected(bool connected)
	{
		hold_network_check();
		set_static(typeof(NetworkStateManager), "s_currently_connected", connected);
	}

	private static void hold_network_check()
	{
		set_static(typeof(NetworkStateManager), "s_connection_test_in_progress", true);
	}

	public static object get_static(Type type, string name)
	{
		return field(type, name, BindingFlags.Static).GetValue(null);
	}

	public static void set_static(Type type, string name, object value)
	{
		field(type, name, BindingFlags.Static).SetValue(null, value);
	}

	public static object get(object target, string name)
	{
		return field(target.GetType(), name, BindingFlags.Instance).GetValue(target);
	}

	public static void set(object target, string name, object value)
	{
		field(target.GetType(), name, BindingFlags.Instance).SetValue(target, value);
	}

	public static object call(object target, string name, params object[] args)
	{
		MethodInfo method = null;
		for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name && m.GetParameters().Length == args.Length)
				{
					method = m;
					break;
				}
			}
		}

		try
		{
			return method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			throw;
		}
	}

	private static FieldInfo field(Type type, string name, BindingFlags kind)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, kind | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f;
			}
		}

		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>
	/// The AppIDs asset the game loads from Resources, holding the given entries for one platform
	/// ("Google" or "Amazon"), made current.
	/// </summary>
	public static AppIDs app_ids(string platform, Dictionary<string, string> entries, Dictionary<string, List<string>> lists = null)
	{
		AppIDs ids = ScriptableObject.CreateInstance<AppIDs>();
		set(ids, "m_platform_name", platform);
		Type pair_type = typeof(AppIDs).GetNestedType("GDataKeyValuePair", BindingFlags.NonPublic);
		object pair = Activator.CreateInstance(pair_type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { platform }, null);
		object collection = get(pair, "m_app_ids");
		foreach (KeyValuePair<string, string> entry in entries)
		{
			AppID id = new AppID(AppID.DataTypes.StringType, entry.Key);
			id.StringID = entry.Value;
			call(collection, "add_app_id", id);
		}

		foreach (KeyValuePair<string, List<string>> entry in lists ?? new Dictionary<string, List<string>>())
		{
			AppID id = new AppID(AppID.DataTypes.StringListType, entry.Key);
			id.StringListID = entry.Value;
			call(collection, "add_app_id", id);
		}

		System.Collections.IList list = (System.Collections.IList)get(ids, "m_platforms_to_app_ids");
		list.Add(pair);
		set_static(typeof(AppIDs), "s_instance", ids);
		return ids;
	}
}
