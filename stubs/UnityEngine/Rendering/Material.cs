// Stand-in for the game engine's Material: keeps the colours, floats and textures it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		int m_render_queue = -1;
		// The renderer this material is the own copy of (see Renderer.material).
		internal Renderer m_owner;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			if ((object)source == null) return;
			name = source.name;
			shader = source.shader;
			m_render_queue = source.m_render_queue;
			foreach (KeyValuePair<string, float> p in source.m_floats) m_floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.m_colors) m_colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.m_textures) m_textures[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		// -1 means "the shader's queue", as in the engine.
		public int renderQueue
		{
			get { return m_render_queue >= 0 ? m_render_queue : ((object)shader != null ? shader.renderQueue : 2000); }
			set { m_render_queue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public float GetFloat(string name) { float v; return m_floats.TryGetValue(name, out v) ? v : 0f; }

		public void SetColor(string name, Color value) { m_colors[name] = value; }
		/// <summary>
		/// A colour never set gives Color.clear, where the engine gives the shader's default for
		/// that property.
		/// </summary>
		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.clear; }

		public void SetTexture(string name, Texture value) { m_textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
	}
}
