/*
 * Shows a title and up to two message lines taken from the show args in that order, and hides each
 * message label whose text is null or empty.
 */
using UnityEngine;

public class PopupGenericMessage : PopupBase
{
	[SerializeField] protected UILabel m_label_title;
	[SerializeField] protected UILabel[] m_label_message_00;
	[SerializeField] protected UILabel[] m_label_message_01;

	protected override UISource UISourceDismiss { get { return UISource.PopupGenericMessageButtonDismiss; } }

	public override void show(params object[] args)
	{
		// With fewer than two args, neither the labels nor base.show are reached, so the popup
		// does not appear.
		if (args.Length > 1)
		{
			invoke_show(args.get_string(0), args.get_string(1), args.get_string(2), args);
		}
	}

	private void invoke_show(string title, string message_00, string message_01, params object[] args)
	{
		UIHelper.set_value(m_label_title, title);
		UIHelper.set_value(m_label_message_00, message_00);
		UIHelper.set_value(m_label_message_01, message_01);

		NGUITools.SetActive(m_label_message_00, !string.IsNullOrEmpty(message_00));
		NGUITools.SetActive(m_label_message_01, !string.IsNullOrEmpty(message_01));

		base.show(args);
	}
}
