/*
 * Confirmation widget shown after a video. For free-candy videos it fills a candy info panel and
 * then flies the candy off. populate stores the candy and the video type, and on_show_start reads
 * them to launch the flyoff and schedule dismissal after the same delay.
 */
using UnityEngine;

public enum VideoType
{
    Invalid                 = -1,
    Free,
    Upgrade,
}

public class WidgetVideoSuccessful : WidgetBase
{
    [SerializeField] private float              m_flyoff_delay          = 0.0f;
    [SerializeField] private WidgetCandyInfo    m_widget_candy_info     = null;
    [SerializeField] private UITweener[]        m_tweens_show           = null;
    private CandyDefinition                     m_definition            = null;
    private VideoType                           m_video_type            = VideoType.Invalid;

    public void populate(CandyDefinition definition, VideoType video_type)
    {
        // A null candy dismisses the widget without storing anything, so the previous definition
        // and type remain.
        if (definition == null)
        {
            this.dismiss();
            return;
        }
        
        m_definition        = definition;
        m_video_type        = video_type;
        
        // Only Free has a case; Upgrade and Invalid leave the candy panel unpopulated.
        switch (video_type)
        {
            case VideoType.Free:
            {
                m_widget_candy_info.populate(definition);
            }
            break;
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        
        switch (m_video_type)
        {
            case VideoType.Free:
            {
                FlyoffManager.show_candy_flyoff<FlyoffCandy>(this, m_definition, m_flyoff_delay, m_widget_candy_info.transform, null);
                // Dismissal uses the same delay as the flyoff, so the widget closes when the
                // flyoff begins.
                this.wait_to_dismiss(m_flyoff_delay);
            }
            break;
        }
    }

    protected override float play_tweens_show(bool is_skipped)
    {
        if (is_skipped)
        {
            UIHelper.skip(m_tweens_show);
            return 0.0f;
        }
        
        return UIHelper.play(m_tweens_show, true, true);
    }

    protected override void stop_tweens()
    {
        base.stop_tweens();

        UIHelper.stop(m_tweens_show);
    }
}
