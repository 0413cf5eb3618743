/*
 * Shows a friend's name, an optional score, and a picture that may still be loading. populate with
 * null hides the widget; otherwise it shows the current picture, asks GCFacebookManager to load a
 * missing one, and starts a coroutine that waits for the load and then swaps in the finished
 * texture.
 */
using System.Collections;
using UnityEngine;

public class WidgetFacebookFriend : WidgetBase
{
    [SerializeField]
    private UILabel m_label_name;

    [SerializeField]
    private UILabel m_label_score;

    [SerializeField]
    private UITexture m_texture_picture;

    /// <summary>
    /// Handle passed by ref to TimeHelper.start_coroutine; it is cleared when the coroutine ends or
    /// when coroutines are stopped.
    /// </summary>
    private Coroutine m_coroutine_picture;

    private GCFacebookFriend m_friend;

    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        m_coroutine_picture = null;
    }

    public void populate(GCFacebookFriend friend, int score)
    {
        populate(friend);
        // N0 formats the score with group separators and no decimals according to the current
        // culture, for example 12345 as 12,345 in English.
        UIHelper.set_value(m_label_score, score.ToString("N0"));
    }

    public void populate(GCFacebookFriend friend)
    {
        m_friend = friend;
        if (m_friend == null)
        {
            NGUITools.SetActive(this, state: false);
            return;
        }
        NGUITools.SetActive(this, state: true);
        UIHelper.set_value(m_label_name, m_friend.FullName);
        if (m_texture_picture != null)
        {
            // Assigns whatever Picture the friend holds now, then replaces it once loading
            // finishes.
            m_texture_picture.mainTexture = m_friend.Picture;
            if (!m_friend.PictureLoaded)
            {
                GCFacebookManager.Instance.load_friend_picture(m_friend);
                TimeHelper.start_coroutine(this, picture_coroutine(), ref m_coroutine_picture);
            }
        }
    }

    public void display_highest_leaderboard()
    {
        refresh_leaderboard();
    }

    public void refresh_leaderboard()
    {
    }

    private IEnumerator picture_coroutine()
    {
        // Reads m_friend every frame, so it follows whichever friend was populated most recently.
        while (!m_friend.PictureLoaded)
        {
            yield return null;
        }
        m_texture_picture.mainTexture = m_friend.Picture;
        m_coroutine_picture = null;
    }

    private void on_leaderboard_data_loaded_listener()
    {
        refresh_leaderboard();
    }
}
