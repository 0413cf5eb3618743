// Stand-in for the game engine's Shader: only its name; property names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_property_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_property_ids.TryGetValue(name, out id))
			{
				id = s_property_ids.Count + 1;
				s_property_ids[name] = id;
			}
			return id;
		}

		internal static string IDToProperty(int id)
		{
			foreach (KeyValuePair<string, int> pair in s_property_ids)
				if (pair.Value == id) return pair.Key;
			return null;
		}

		public int renderQueue { get; set; } = 2000;
	}
}
