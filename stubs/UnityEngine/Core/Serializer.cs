// Part of the engine stand-in: what the engine's serializer does to a script's fields.
// init_fields: on AddComponent/CreateInstance, null serialized arrays and List<> become empty,
// null strings become "", null [Serializable] class fields get an instance.
// copy: on Instantiate, serialized fields are deep-copied (an engine class such as a curve whole),
// with references to objects of the cloned tree remapped to their clones.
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

		/// <summary>A class of the game's own marked [Serializable] (the engine leaves framework and generic classes alone).</summary>
		private static bool is_serializable_class(Type t)
		{
			if (!t.IsClass || t.IsAbstract || t.IsGenericType || t == typeof(string) || !t.IsSerializable) return false;
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			string assembly = t.Assembly.GetName().Name;
			return !(assembly == "mscorlib" || assembly == "netstandard" || assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly.StartsWith("Newtonsoft"));
		}

		private static bool is_list(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>The element type of a serialized array or List&lt;&gt;, or null when the type is not one.</summary>
		private static Type collection_element(Type t)
		{
			Type element = null;
			if (t.IsArray && t.GetArrayRank() == 1) element = t.GetElementType();
			else if (is_list(t)) element = t.GetGenericArguments()[0];
			if (element == null || element.IsArray || is_list(element) || !is_serializable(element)) return null;
			return element;
		}

		/// <summary>Whether the engine serializes a field of this type.</summary>
		private static bool is_serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || is_list(t)) return collection_element(t) != null;
			return is_serializable_class(t);
		}

		/// <summary>A new instance through the parameterless constructor, or null when that fails.</summary>
		private static object create(Type t)
		{
			try
			{
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				return null;
			}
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
				else if (t.IsArray && collection_element(t) != null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (is_list(t) && collection_element(t) != null) f.SetValue(target, Activator.CreateInstance(t));
				else if (is_serializable_class(t) && depth < MAX_DEPTH)
				{
					object instance = create(t);
					if (instance == null) continue;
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
			// An engine class a script holds (a curve, say) is copied whole, as the engine copies its own state.
			Type type = source.GetType();
			foreach (FieldInfo f in type.Assembly == s_engine ? engine_fields(type) : serialized_fields(type))
			{
				if (!is_serializable(f.FieldType)) continue;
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
				if (instance == null) return SKIP;
				copy_fields(value, instance, map, depth + 1);
				return instance;
			}
			return SKIP;
		}
	}
}
