// Stand-in for the game engine's LayerMask: a bit mask of layers, and the layer names.
// The engine's built-in layers keep their numbers; the project's own layers are numbered from 8 on
// in the order they are first asked for, as the project settings would have them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int s_next_layer = 8;

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int layer;
			if (s_layers.TryGetValue(layerName, out layer)) return layer;
			if (s_next_layer > 31) return -1;
			layer = s_next_layer++;
			s_layers[layerName] = layer;
			return layer;
		}

	}
}
