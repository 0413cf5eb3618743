/*
 * Converts JSON text into nested plain collections with Newtonsoft's token reader, and writes such
 * collections back out as JSON text with a writer of its own. decode_json reads one token tree and
 * turns away trailing content; to_object then walks the tree recursively, passing the
 * generic-or-not choice down to every level. encode_json recurses through write_value, which picks
 * the output form from each value's runtime type, and all quoting and escaping goes through
 * write_string. The two directions share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads and writes JSON text as plain collections. Objects read as Hashtable and arrays as
/// ArrayList, or as Dictionary&lt;string, object&gt; and List&lt;object&gt; when generic
/// collections are asked for; every number reads as a double.
/// </summary>
public static class JSONUtility
{
	/// <summary>
	/// Returns null for empty text or text that is not valid JSON.
	/// </summary>
	public static object decode_json(string json, bool generic_collections)
	{
		// Null and empty input give the same null as malformed text or a JSON null, so the caller
		// cannot tell these cases apart.
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}

		try
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				// Date-like strings stay strings.
				reader.DateParseHandling = DateParseHandling.None;
				// Fractional numbers are read as double rather than decimal, and to_object
				// converts integers to double as well. The text 12 therefore comes back as the
				// double 12.
				reader.FloatParseHandling = FloatParseHandling.Double;

				JToken token = JToken.ReadFrom(reader);
				if (reader.Read())
				{
					// Anything but white space after the value makes the text invalid.
					return null;
				}

				return to_object(token, generic_collections);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Writes strings, numbers, bools, null, dictionaries (keys as strings) and lists or other
	/// sequences; any other value is written as the string of its ToString.
	/// </summary>
	public static string encode_json(object value)
	{
		StringBuilder builder = new StringBuilder();
		write_value(builder, value);
		return builder.ToString();
	}

	private static object to_object(JToken token, bool generic_collections)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				// The same flag is passed down unchanged, so nested objects and arrays use the
				// same kind of container as the top level.
				if (generic_collections)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dictionary[property.Name] = to_object(property.Value, true);
					}
					return dictionary;
				}
				else
				{
					Hashtable table = new Hashtable();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						table[property.Name] = to_object(property.Value, false);
					}
					return table;
				}
			case JTokenType.Array:
				if (generic_collections)
				{
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(to_object(item, true));
					}
					return list;
				}
				else
				{
					ArrayList array_list = new ArrayList();
					foreach (JToken item in (JArray)token)
					{
						array_list.Add(to_object(item, false));
					}
					return array_list;
				}
			case JTokenType.Integer:
			case JTokenType.Float:
				// Whole and fractional numbers alike come back as double, so callers must cast
				// from double even for values such as 7.
				return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
			case JTokenType.Boolean:
				return (bool)((JValue)token).Value;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				// The remaining token types, in practice strings, come back as their
				// invariant-culture text; a null value stays null.
				return ((JValue)token).Value == null ? null : Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
		}
	}

	private static void write_value(StringBuilder builder, object value)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string || value is char || value is Enum)
		{
			// Strings are matched before the IEnumerable branch. A string is also enumerable and
			// would otherwise be written as an array of characters. An enum is written by its
			// name.
			write_string(builder, value.ToString());
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is float)
		{
			// The round-trip format keeps enough digits to read the same value back. The invariant
			// culture always writes a dot as the decimal separator.
			builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is decimal)
		{
			builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		else if (value is IDictionary)
		{
			// Dictionaries are matched before IEnumerable, because a dictionary is also enumerable
			// and would otherwise be written as an array of its entries.
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;

				// Keys are always quoted through ToString, so an int key 5 is written as "5".
				write_string(builder, entry.Key.ToString());
				builder.Append(':');
				write_value(builder, entry.Value);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;

				write_value(builder, item);
			}
			builder.Append(']');
		}
		else
		{
			write_string(builder, value.ToString());
		}
	}

	private static void write_string(StringBuilder builder, string value)
	{
		builder.Append('"');
		foreach (char c in value)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4"));
					}
					else
					{
						builder.Append(c);
					}
					break;
			}
		}
		builder.Append('"');
	}
}
