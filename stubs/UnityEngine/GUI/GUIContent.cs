// Stand-in for the game engine's GUIContent: the text of an immediate-mode GUI item.
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }

		public string text { get; set; }
	}
}
