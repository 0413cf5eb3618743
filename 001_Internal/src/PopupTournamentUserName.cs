/*
 * Lets the player pick a user name. Default names are replaced with a random "Player#" name shown
 * with input validation off. The entered text, with spaces stripped, is saved only when
 * PlayerManager accepts it.
 */
using UnityEngine;

public class PopupTournamentUserName : PopupBase
{
	[SerializeField]
	private UIInput m_input;

	public void on_confirm_click()
	{
		string text = m_input.value.Trim();
		// Trim removes outer whitespace, and this also removes inner spaces, so "a b " is checked
		// as "ab".
		text = text.Replace(" ", string.Empty);
		if (!PlayerManager.is_valid_user_name(text))
		{
			PopupManager.show<PopupGenericMessage>(new object[]
			{
				Localization.Get("TITLE_ERROR"),
				Localization.Get("ERROR_BANNED_WORD")
			});
			return;
		}
		PlayerManager.set_user_name(text);
		dismiss(UISource.PopupTournamentUserNameButtonConfirm);
	}

	public void on_input_changed()
	{
		// Username validation is switched back on once the text no longer starts with the
		// generated prefix.
		if (!m_input.value.StartsWith("Player#"))
		{
			m_input.validation = UIInput.Validation.Username;
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_input.validation = UIInput.Validation.Username;
		string text = PlayerManager.UserName;
		if (text == "Player" || text.StartsWith("Player#"))
		{
			// Random.Range with ints excludes the maximum, so the suffix runs from 1000 to 9998.
			text = "Player#" + Random.Range(1000, 9999);
			m_input.validation = UIInput.Validation.None;
		}
		m_input.value = text;
	}
}
