using System.Collections;
using System.Collections.Generic;

/// <summary>
/// JSON conversions as extension methods: collections to JSON text, and JSON text to a
/// Dictionary&lt;string, object&gt; (nested objects as dictionaries, arrays as List&lt;object&gt;,
/// numbers as double) or to an ArrayList.
/// </summary>
public static class MiniJsonExtensions
{
	public static string to_json(this IDictionary dictionary)
	{
		return JSONUtility.encode_json(dictionary);
	}

	public static string to_json(this IList list)
	{
		return JSONUtility.encode_json(list);
	}

	/// <summary>
	/// Returns null when the text is not valid JSON or not a JSON object.
	/// </summary>
	public static Dictionary<string, object> dictionary_from_json(this string json)
	{
		return JSONUtility.decode_json(json, true) as Dictionary<string, object>;
	}

	/// <summary>
	/// Returns null when the text is not valid JSON or not a JSON array.
	/// </summary>
	public static ArrayList array_list_from_json(this string json)
	{
		List<object> list = JSONUtility.decode_json(json, true) as List<object>;
		if (list == null)
		{
			return null;
		}

		return new ArrayList(list);
	}
}
