// Part of the engine stand-in: what the engine's serializer does to a script's fields.
// init_fields: on AddComponent/CreateInstance, null serialized arrays and List<> become empty,
// null strings become "", null [Serializable] class fields get an instance.
// copy: on Instantiate, serialized fields are deep-copied, with references to objects of the
// cloned tree remapped to their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		private const int MAX_DEPTH = 7;
		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly object SKIP = new object();
		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		private static readonly Assembly s_engine = typeof(Object).Assembly;

		/// <summary>The fields the engine would serialize on this type (and its script base classes).</summary>
		internal static FieldInfo[] serialized_fields(Type type)
		{
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != s_engine; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FLAGS))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			s_fields[type] = result;
			return result;
		}

		/// <summary>Every instance field an engine-assembly component declares (the engine copies its own state whole).</summary>
		private static IEnumerable<FieldInfo> engine_fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FLAGS))
				{
					if (!f.IsInitOnly) yield return f;
				}
			}
		}

		private static bool is_serializable_class(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t != typeof(string)
				&& !typeof(Object).IsAssignableFrom(t) && t.IsSerializable
				&& !typeof(Delegate).IsAssignableFrom(t);
		}

		private static bool is_list(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static object create(Type t)
		{
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void init_fields(object target)
		{
			init_fields(target, 0);
		}

		private static void init_fields(object target, int depth)
		{
			if (depth > MAX_DEPTH) return;
			foreach (FieldInfo f in serialized_fields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value != null)
				{
					if (is_serializable_class(t) && value.GetType() == t) init_fields(value, depth + 1);
					continue;
				}
				if (t == typeof(string)) f.SetValue(target, string.Empty);
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (is_list(t)) f.SetValue(target, Activator.CreateInstance(t));
				else if (is_serializable_class(t) && depth < MAX_DEPTH)
				{
					object instance = create(t);
					f.SetValue(target, instance);
					init_fields(instance, depth + 1);
				}
			}
		}

		/// <summary>Copies the fields the engine keeps from one object to its clone.</summary>
		internal static void copy(object source, object clone, Dictionary<Object, Object> map)
		{
			Type type = source.GetType();
			if (type.Assembly == s_engine)
			{
				foreach (FieldInfo f in engine_fields(type))
				{
					object v = f.GetValue(source);
					Object o = v as Object;
					Object mapped;
					if ((object)o != null && map.TryGetValue(o, out mapped)) v = mapped;
					f.SetValue(clone, v);
				}
				return;
			}
			copy_fields(source, clone, map, 0);
		}

		private static void copy_fields(object source, object clone, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in serialized_fields(source.GetType()))
			{
				object v = deep_copy(f.GetValue(source), f.FieldType, map, depth);
				if (v != SKIP) f.SetValue(clone, v);
			}
		}

		private static object deep_copy(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string)) return value;
			if (depth > MAX_DEPTH) return SKIP;
			if (t.IsArray)
			{
				if (t.GetArrayRank() != 1) return SKIP;
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; ++i)
				{
					object e = deep_copy(src.GetValue(i), t.GetElementType(), map, depth + 1);
					if (e != SKIP) dst.SetValue(e, i);
				}
				return dst;
			}
			if (is_list(t))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				Type element = t.GetGenericArguments()[0];
				foreach (object item in src)
				{
					object e = deep_copy(item, element, map, depth + 1);
					dst.Add(e == SKIP ? null : e);
				}
				return dst;
			}
			if (is_serializable_class(t))
			{
				object instance = create(t);
				copy_fields(value, instance, map, depth + 1);
				return instance;
			}
			return SKIP;
		}
	}
}
