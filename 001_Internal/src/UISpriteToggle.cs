/*
 * Swaps a UISprite between two configured sprite names and stores the last state passed to toggle,
 * which Toggled reports.
 */
using UnityEngine;

public class UISpriteToggle : MonoBehaviour {
	[SerializeField]
	UISprite m_sprite = default(UISprite);
	[SerializeField]
	string m_sprite_untoggled = default(string);
	[SerializeField]
	string m_sprite_toggled = default(string);

	bool m_toggled = false;

	public bool Toggled { get { return m_toggled; } }

	public void toggle(bool toggled) {
		m_toggled = toggled;
		m_sprite.spriteName = toggled ? m_sprite_toggled : m_sprite_untoggled;
	}
}
