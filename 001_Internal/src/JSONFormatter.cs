using System.Text;

/// <summary>
/// Lays out JSON text one value a line, each level indented by the given text. Characters inside
/// strings are copied as they are; whitespace outside strings is replaced by the layout.
/// </summary>
public static class JSONFormatter
{
	public static string format(string json, string indent)
	{
		if (string.IsNullOrEmpty(json))
		{
			return json;
		}

		StringBuilder sb = new StringBuilder(json.Length * 2);
		int depth = 0;
		bool in_string = false;

		for (int i = 0; i < json.Length; i++)
		{
			char c = json[i];

			if (in_string)
			{
				sb.Append(c);
				if (c == '\\' && i + 1 < json.Length)
				{
					sb.Append(json[++i]);
				}
				else if (c == '"')
				{
					in_string = false;
				}
				continue;
			}

			switch (c)
			{
			case '"':
				in_string = true;
				sb.Append(c);
				break;

			case '{':
			case '[':
				sb.Append(c);
				// An empty object or array stays on one line.
				int next = skip_whitespace(json, i + 1);
				if (next < json.Length && (json[next] == '}' || json[next] == ']'))
				{
					sb.Append(json[next]);
					i = next;
				}
				else
				{
					depth++;
					new_line(sb, indent, depth);
				}
				break;

			case '}':
			case ']':
				depth--;
				new_line(sb, indent, depth);
				sb.Append(c);
				break;

			case ',':
				sb.Append(c);
				new_line(sb, indent, depth);
				break;

			case ':':
				sb.Append(": ");
				break;

			default:
				if (!char.IsWhiteSpace(c))
				{
					sb.Append(c);
				}
				break;
			}
		}

		return sb.ToString();
	}

	private static int skip_whitespace(string json, int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
		{
			index++;
		}
		return index;
	}

	private static void new_line(StringBuilder sb, string indent, int depth)
	{
		sb.Append('\n');
		for (int i = 0; i < depth; i++)
		{
			sb.Append(indent);
		}
	}
}
