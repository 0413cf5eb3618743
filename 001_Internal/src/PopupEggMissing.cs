/*
 * Popup with no logic of its own beyond reporting its own dismiss source.
 */
using System;

[Serializable]
public class PopupEggMissing : PopupBase
{
	protected override UISource UISourceDismiss
	{
		get { return UISource.PopupEggMissingButtonDismiss; }
	}
}
