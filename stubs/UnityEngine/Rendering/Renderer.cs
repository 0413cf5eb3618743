// Stand-in for the game engine's Renderer: nothing is drawn; it keeps its materials and sorting.
// Reading `material` gives this renderer its own copy of the shared material, as in the engine
// (a clone of the renderer makes its own copy in turn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_shared_material;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_shared_material; }
			set { m_shared_material = value; }
		}

		public Material material
		{
			get
			{
				if (m_shared_material == null || m_shared_material.m_owner != this)
				{
					Material source = m_shared_material;
					m_shared_material = source != null ? new Material(source) : new Material(Shader.Find("Standard"));
					m_shared_material.name = (source != null ? source.name : "Default-Material") + " (Instance)";
					m_shared_material.m_owner = this;
				}
				return m_shared_material;
			}
			set { m_shared_material = value; if (value != null) value.m_owner = this; }
		}
	}
}
