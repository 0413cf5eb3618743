/*
 * Decides whether a log or exception message is a known, ignorable one by searching it for fixed
 * text fragments. Each check uses string.Contains, which is ordinal and case-sensitive, so a
 * fragment must appear exactly, character for character, somewhere inside the message. The first
 * rule that matches returns true, later rules are not checked, and a message that matches none
 * returns false. A second, private method uses the same approach with its own separate list of
 * fragments.
 */
using UnityEngine;
/*
    When updating certain plugins the errors produced vary
    Sometimes these errors lead to potential real bugs that might not get noticed!

    Generally all errors that can be ignored are safe to be added to this whitelist
*/
public static class ExceptionWhitelist
{
	/// <summary>
	/// A null message throws NullReferenceException at the first Contains call, so callers must
	/// pass a non-null string. An empty string matches no rule and returns false.
	/// </summary>
	public static bool is_whitelisted(string message)
	{
		#region Non Editor Supressions
        {
            if (message.Contains("TrackGooglePlayPurchase"))
			{
				return true;
			}
            if (message.Contains("WWW:get_texture()"))
			{
				return true;
			}
            if (message.Contains("<RI.Hid>"))
            {
                return true;
            }
            if (message.Contains("GCGooglePlayGamesManager"))
            {
                return true;
            }
            if (message.Contains("50002:ServerError"))
            {
                return true;
            }
            if (message.Contains("graph.facebook.com"))
            {
                return true;
            }
            if (message.Contains("Tapjoy doesn't support WindowsEditor"))
            {
                return true;
            }
            // A rule with two fragments joined by && matches only when both fragments appear, in
            // any order and at any position. This narrows a broad fragment down to one specific
            // message.
            if(message.Contains("Prime31") && message.Contains("Destroy"))
            {
                return true;
            }
            if (message.Contains("TrackIOSInAppPurchase is not supported on the current platform"))
            {
                return true;
            }
            if (message.Contains("DownloadManager") && message.Contains("Called before System is ready"))
            {
                return true;
            }
            if (message.Contains("ABVariableFileOverrides: overwriting previous"))
            {
                return true;
            }
            if (message.Contains("No active tournaments"))
            {
                return true;
            }
            // This rule is nested. The outer fragment alone is not enough: the message must also
            // contain one of the two inner fragments, otherwise checking continues with the rules
            // that follow.
            if (message.Contains("Play Games Plugin DLL"))
            {
                if(message.Contains("Unable to locate") || message.Contains("quick fix"))
                {
                    return true;
                }
            }
            if (message.Contains("Failed to decompress data for the AssetBundle 'Memory'"))
            {
                return true;
            }
            if (message.Contains("DownloadManager: Couldn't load default manifest"))
            {
                return true;
            }
        }
        #endregion  

        return false;
	}

    /// <summary>
    /// This list is separate from is_whitelisted, so a fragment listed only here makes
    /// is_whitelisted return false.
    /// </summary>
    static bool is_whitelisted_in_editor(string message)
    {
        if (message.Contains("Tapjoy doesn't support OSXEditor"))
        {
            return true;
        }
        if (message.Contains("NetworkTime: new date from server is <= last stored datetime."))
        {
            return true;
        }
        if (message.Contains("FacebookANAdapter was missing"))
        {
            return true;
        }
        if (message.Contains("You are using the facebook SDK in the Unity Editor"))
        {
            return true;
        }
        if (message.Contains("It looks like there is a newer version of the prime"))
        {
            return true;
        }
        if (message.Contains("You cannot show two modal windows at once"))
        {
            return true;
        }
        if (message.Contains("ArgumentException: Getting control 0's position in a group with only 0 controls when doing Repaint"))
        {
            return true;
        }
        // Each of these pairs needs both the class-name prefix and the exact bracketed method
        // signature. The same class reporting a delay for a different callback does not match, and
        // renaming one of these callbacks stops its rule from matching.
        if (message.Contains("EggManager has a wait_to_call with delay") && message.Contains("[Void on_wait_for_egg_ready_to_hatch_complete()]"))
        {
            return true;
        }
        if (message.Contains("FestivalManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_update_state()]"))
        {
            return true;
        }
        if (message.Contains("ProfitBoostManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_select_bonus()]"))
        {
            return true;
        }
        if (message.Contains("ProfitBoostManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_expire_bonus()]"))
        {
            return true;
        }
        if (message.Contains("QuestManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_assign_quests()]"))
        {
            return true;
        }
        if (message.Contains("ScreenShop has a wait_to_call with delay") && message.Contains("[Void on_wait_for_vip_expire_complete()]"))
        {
            return true;
        }
        if (message.Contains("TournamentManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_request_dates()]"))
        {
            return true;
        }
        if (message.Contains("VideoEventManager has a wait_to_call with delay") && message.Contains("[Void on_wait_to_update_state()]"))
        {
            return true;
        }
        return false;
    }
}
