/*
 * Popup shown when there are no Facebook requests. Its button dismisses it and starts a crate key
 * request.
 */
using System;

[Serializable]
public class PopupFacebookNoRequests : PopupBase
{
	public void on_facebook_request_click()
	{
		dismiss(UISource.PopupFacebookNoRequestsButtonRequest);
		show_facebook_request(CurrencyType.CrateKey);
	}
}
