// Stand-in for the engine's JsonUtility.ToJson: writes the fields the engine serializes
// (public or [SerializeField], arrays, List<>, [Serializable] classes; engine structs by their
// public fields; engine objects as {"instanceID":n}).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			write_object(sb, obj, prettyPrint, 0, 0);
			return sb.ToString();
		}

		private static FieldInfo[] fields_of(Type t)
		{
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
			{
				return t.GetFields(BindingFlags.Instance | BindingFlags.Public);
			}
			return Serializer.serialized_fields(t);
		}

		private static void write_object(StringBuilder sb, object obj, bool pretty, int indent, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in fields_of(obj.GetType()))
			{
				object v = f.GetValue(obj);
				if (!is_writable(v, f.FieldType)) continue;
				if (!first) sb.Append(',');
				first = false;
				newline(sb, pretty, indent + 1);
				write_string(sb, f.Name);
				sb.Append(pretty ? ": " : ":");
				write_value(sb, v, pretty, indent + 1, depth + 1);
			}
			if (!first) newline(sb, pretty, indent);
			sb.Append('}');
		}

		private static bool is_writable(object v, Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(System.Collections.Generic.List<>)) return false;
			if (t.IsInterface) return false;
			return true;
		}

		private static void write_value(StringBuilder sb, object v, bool pretty, int indent, int depth)
		{
			if (v == null)
			{
				// A null field value is written as null here, while Unity's serializer keeps no
				// nulls for fields of a serializable class and writes a default instance in its
				// place.
				sb.Append("null");
				return;
			}
			Type t = v.GetType();
			if (v is string) write_string(sb, (string)v);
			else if (v is bool) sb.Append((bool)v ? "true" : "false");
			else if (t.IsEnum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
			else if (v is float) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
			else if (v is double) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
			else if (v is char) write_string(sb, v.ToString());
			else if (t.IsPrimitive || v is decimal) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
			else if (v is Object) sb.Append("{\"instanceID\":").Append(((Object)v).GetInstanceID()).Append('}');
			else if (v is IList)
			{
				// Any IList is written here, including a list of lists, a jagged array or a
				// multidimensional array (flattened into one list). Unity's serializer skips such
				// nested or multidimensional containers.
				sb.Append('[');
				bool first = true;
				foreach (object item in (IList)v)
				{
					if (!first) sb.Append(',');
					first = false;
					newline(sb, pretty, indent + 1);
					write_value(sb, item, pretty, indent + 1, depth + 1);
				}
				if (!first) newline(sb, pretty, indent);
				sb.Append(']');
			}
			else if (depth > 10) sb.Append("{}");
			else write_object(sb, v, pretty, indent, depth);
		}

		private static void newline(StringBuilder sb, bool pretty, int indent)
		{
			if (!pretty) return;
			sb.Append('\n').Append(' ', indent * 4);
		}

		private static void write_string(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
