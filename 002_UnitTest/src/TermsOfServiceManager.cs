using UnityEngine;

/// <summary>
/// Whether the player has consented to the data sharing described in the GDPR permission
/// dialog. Where the dialog is turned off no consent is asked for, so consent is taken as
/// given; otherwise it is the stored answer to the current message version.
/// </summary>
public static class TermsOfServiceManager
{
	private const string GDPR_PERMISSION_GRANTED_SAVE_KEY = "CyleBex.TermsOfService.GDPRPermissionGranted.";

	public static bool IsGDPRPermissionGranted
	{
		get
		{
			if (!ABVariables.GDPR_PROMPT_ENABLED.Value)
			{
				return true;
			}

			return PlayerPrefs.GetInt(GDPR_PERMISSION_GRANTED_SAVE_KEY + ABVariables.GDPR_MESSAGE_VERSION.Value, 0) == 1;
		}
	}
}
