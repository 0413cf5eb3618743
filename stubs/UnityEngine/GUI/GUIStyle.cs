// Stand-in for the game engine's GUIStyle: keeps what is set. CalcSize measures text with a plain
// character grid (each character 0.5 x the font size wide, each line 1.2 x tall), as nothing is drawn.
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		const int DEFAULT_FONT_SIZE = 13;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal = other.normal.copy();
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
			alignment = other.alignment;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
		}

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public bool wordWrap { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }

		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : DEFAULT_FONT_SIZE;
			string text = content != null && content.text != null ? content.text : "";
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			float width = fixedWidth > 0f ? fixedWidth : longest * size * 0.5f;
			float height = fixedHeight > 0f ? fixedHeight : lines.Length * size * 1.2f;
			return new Vector2(width, height);
		}
	}
}
