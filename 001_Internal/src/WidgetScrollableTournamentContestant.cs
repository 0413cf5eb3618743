/*
 * Renders one tournament leaderboard row from a TournamentContestant: name, profit per second,
 * percentile label and portrait, plus a highlight and an up or down arrow on the local player's
 * own row. populate sets visibility and the portrait, then calls refresh for the profit and
 * percentile text. When the contestant has a friend, set_facebook_texture first tries the already
 * loaded picture through set_portrait_texture; otherwise it requests the picture and starts
 * picture_coroutine, which polls each frame and then retries. m_coroutine_picture holds that
 * running coroutine and is cleared when it ends or when all coroutines are stopped.
 */
using System;
using System.Collections;
using UnityEngine;

public class WidgetScrollableTournamentContestant : WidgetScrollable
{
    [SerializeField]
    private UILabel m_label_display_name;
    [SerializeField]
    private UILabel m_label_profit_per_second;
    [SerializeField]
    private UILabel m_label_percentile;
    [SerializeField]
    private UISprite m_sprite_delta_down;
    [SerializeField]
    private UISprite m_sprite_delta_up;
    [SerializeField]
    private UISprite m_sprite_highlight;
    [SerializeField]
    private UITexture m_texture_portrait_default;
    [SerializeField]
    private UITexture m_texture_portrait_friend;
    private Coroutine m_coroutine_picture;
    private TournamentContestant m_contestant;

    public override ISortable Data => m_contestant;

    public override void populate(object data)
    {
        m_contestant = data as TournamentContestant;
        if (m_contestant == null)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);
            NGUITools.SetActive(m_sprite_delta_down, false);
            NGUITools.SetActive(m_sprite_delta_up, false);
            NGUITools.SetActive(m_sprite_highlight, false);
            // The row counts as the player's own when the user ID ends with the contestant's
            // UniqueID and the display names match.
            if (PlayerManager.UserID.EndsWith(m_contestant.UniqueID) && m_contestant.DisplayName == PlayerManager.UserName)
            {
                NGUITools.SetActive(m_sprite_highlight, true);
                // Arrows appear only while profit per second is above zero; otherwise both stay
                // hidden from the reset above.
                if (m_contestant.ProfitPerSecond > 0.0)
                {
                    // Up shows when either the friend index or the percentile value went down
                    // since the previous one.
                    NGUITools.SetActive(m_sprite_delta_up, TournamentManager.CurrentFriendIndex < TournamentManager.PreviousFriendIndex || TournamentManager.CurrentPercentile < TournamentManager.PreviousPercentile);
                    // Down is checked only after up, so at most one arrow shows; a mixed change,
                    // one value down and one up, shows up.
                    NGUITools.SetActive(m_sprite_delta_down, !m_sprite_delta_up.is_active(false) && (TournamentManager.CurrentFriendIndex > TournamentManager.PreviousFriendIndex || TournamentManager.CurrentPercentile > TournamentManager.PreviousPercentile));
                }
            }
            UIHelper.set_value(m_label_display_name, m_contestant.DisplayName);
            if ((object)m_contestant.Friend != null)
                set_facebook_texture();
            else
                set_portrait_texture();
            refresh();
        }
    }

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        m_coroutine_picture = null;
    }

    public override void refresh()
    {
        if (m_contestant == null)
            return;
        UIHelper.set_loc(m_label_profit_per_second, "LABEL_PROFIT_PER_SECOND", StringHelper.build_string(LineageManager.ActiveCurrencySoft, m_contestant.ProfitPerSecond, 0, 2, true));
        // Percentile is used directly as the key into the cached display-name keys.
        UIHelper.set_loc(m_label_percentile, StringCache.KEYS_DISPLAY_NAME_PERCENTILE[m_contestant.Percentile]);
    }

    private void set_facebook_texture()
    {
        if (m_texture_portrait_default == null || m_texture_portrait_friend == null)
            return;
        // A successful set_portrait_texture means the picture is already loaded, so no load
        // request or polling is needed.
        if (m_contestant == null || set_portrait_texture())
            return;
        GCFacebookManager.Instance.load_friend_picture(m_contestant.Friend);
        // A coroutine cannot run on an inactive object, so only the load request is made here; the
        // picture is applied by a later populate.
        if (!gameObject.activeInHierarchy)
            return;
        TimeHelper.start_coroutine(this, picture_coroutine(), ref m_coroutine_picture);
    }

    private bool set_portrait_texture()
    {
        if (m_texture_portrait_default == null || m_texture_portrait_friend == null)
            return false;
        // Both portraits are hidden first so that exactly one ends up shown by the branches below.
        NGUITools.SetActive(m_texture_portrait_friend, false);
        NGUITools.SetActive(m_texture_portrait_default, false);
        // Without a contestant, a friend or a loaded picture, the default portrait shows and false
        // makes the caller request a load.
        if (m_contestant == null || (object)m_contestant.Friend == null || !m_contestant.Friend.PictureLoaded)
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }
        // If applying the friend picture throws, the default portrait is shown instead and false
        // is returned.
        try
        {
            m_texture_portrait_friend.mainTexture = m_contestant.Friend.Picture;
            NGUITools.SetActive(m_texture_portrait_friend, true);
        }
        catch (Exception)
        {
            NGUITools.SetActive(m_texture_portrait_default, true);
            return false;
        }
        return true;
    }

    private IEnumerator picture_coroutine()
    {
        // Polling also ends when the contestant or its friend becomes null, and then
        // set_portrait_texture falls back to the default portrait.
        while (m_contestant != null && ((object)m_contestant.Friend != null && !m_contestant.Friend.PictureLoaded))
            yield return null;
        set_portrait_texture();
        m_coroutine_picture = null;
    }
}
