/*
 * A general text toast. request sets the wait to the caller's positive duration, or to
 * SecondsActive otherwise, writes the text, swaps the icon sprite when a name is given and an icon
 * exists, and then shows. The toast stays relevant only while the label holds text.
 */
using UnityEngine;

public class ToastMessage : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastMessage::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private UISprite m_icon;
	[SerializeField] private UILabel m_message;

	public override bool is_relevant()
	{
		return !string.IsNullOrEmpty(m_message.text);
	}

	public void request(string message, float wait_duration = -1f, string sprite_name = null)
	{
		// Cache
		m_remaining_wait = wait_duration > 0f ? wait_duration : SecondsActive;

		// Display
		UIHelper.set_value(m_message, message);

		if (m_icon != null && !string.IsNullOrEmpty(sprite_name))
		{
			m_icon.spriteName = sprite_name;
		}

		// Refresh and show
		show(false);
	}
}
