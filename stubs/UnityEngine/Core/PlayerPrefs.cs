// Stand-in for the engine's PlayerPrefs: key/value preferences kept for real in a file
// (playerprefs.txt) under Application.persistentDataPath, written on Save and on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "playerprefs.txt";

		private static Dictionary<string, object> s_values;
		private static string s_loaded_from;

		private static string file_path { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

		private static Dictionary<string, object> values
		{
			get
			{
				string path = file_path;
				// If Application.persistentDataPath changes, the cached values are dropped without
				// saving and reloaded from the file under the new path. Unity's PlayerPrefs keeps
				// one store that does not depend on that path.
				if (s_values == null || s_loaded_from != path) load(path);
				return s_values;
			}
		}

		// Each line: type char ('i', 'f', 's'), tab, escaped key, tab, escaped value.
		private static void load(string path)
		{
			s_values = new Dictionary<string, object>();
			s_loaded_from = path;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = unescape(parts[1]);
				string value = unescape(parts[2]);
				switch (parts[0])
				{
					case "i": s_values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "f": s_values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "s": s_values[key] = value; break;
				}
			}
		}

		public static void Save()
		{
			Dictionary<string, object> v = values;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in v)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
					: kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture) : (string)kv.Value;
				sb.Append(type).Append('\t').Append(escape(kv.Key)).Append('\t').Append(escape(text)).Append('\n');
			}
			string path = file_path;
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, path, true);
		}

		private static string escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; ++i)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? string.Empty; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
	}
}
