// Stand-in for the game engine's GUIStyleState: the text colour and background of a GUIStyle state.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }

		internal GUIStyleState copy()
		{
			return new GUIStyleState { textColor = textColor, background = background };
		}
	}
}
