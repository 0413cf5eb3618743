/*
 * Prompts for asset bundle downloads while a festival or tournament is waiting on one. Relevance
 * checks require a connection, at least 5 seconds into the session and no active download, and
 * they run at most once per 5 seconds. A successful bundle load re-checks relevance and dismisses
 * the toast when nothing is still waiting.
 */
using UnityEngine;

public class ToastAssetBundle : ToastBase
{
    const string SAVE_KEY_TIME_DISMISSED = "ToastAssetBundle::TimeDismissed";
    const float SECONDS_DELAY = 5.0f;

    double m_time_queury;

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

    public override void on_click()
    {
        base.on_click();
        PopupManager.show<PopupAssetBundle>(UISource.ToastAssetBundle);
    }

    public override bool is_relevant()
    {
        if (m_remaining_wait > 0f)
        {
            return true;
        }

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }

        // Relevance is never reported in the first 5 seconds of a session or while the download
        // manager is busy.
        if (Main.SecondsCurrentSession < SECONDS_DELAY || DownloadManager.Instance.IsBusy)
        {
            return false;
        }

        // Throttled: if the last query was at 100.0 and now is 103.0, this returns false without
        // re-checking the managers.
        if (Main.CurrentTime - m_time_queury < SECONDS_DELAY)
        {
            return false;
        }

        // The timestamp is updated before the checks so the throttle counts from this query.
        m_time_queury = Main.CurrentTime;
        FestivalManager.check_asset_bundle();
        TournamentManager.check_asset_bundle();

        return FestivalManager.IsWaitingForAssetBundle || TournamentManager.IsWaitingForAssetBundle;
    }

    protected override void add_listeners()
    {
        base.add_listeners();
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
    }
    
    protected override void remove_listeners()
    {
        base.remove_listeners();
        DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_listener;
    }
    
    void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
    {
        // While the countdown runs, is_relevant returns true early, so this dismissal only happens
        // once the wait has ended.
        if (!is_relevant())
        {
            dismiss(false);
        }
    }
}
