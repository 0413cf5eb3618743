// Stand-in for the game engine's GUISkin: the styles of the immediate-mode GUI, kept as set.
namespace UnityEngine
{
	public class GUISkin
	{
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
		public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle();
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle();
	}
}
