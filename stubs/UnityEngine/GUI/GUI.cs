// Stand-in for the game engine's immediate-mode GUI: keeps the skin and enabled flag; nothing is drawn,
// no button is ever pressed and a toggle keeps its value.
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin s_skin = new GUISkin();

		public static GUISkin skin
		{
			get { return s_skin; }
			set { s_skin = value ?? new GUISkin(); }
		}

		public static bool enabled { get; set; } = true;

		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, string text) { return false; }

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
