/*
 * Shows a Facebook connection error message taken from the show arguments.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFacebookDisconnected : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private UILabel m_label_error;

#pragma warning restore 0649
	#endregion

	public override void show(params object[] args)
	{
		// At least two arguments are required, such as the error string and the source sent by
		// PopupFacebookConnecting.
		if (args.Length > 1)
			invoke_show(ZooHelper.get_string(args), args);
		else
			invalid_args(args);
	}

	private void invoke_show(string error_message, params object[] args)
	{
		// The label is filled before base.show receives the arguments.
		UIHelper.set_value(m_label_error, error_message);
		base.show(args);
	}
}
