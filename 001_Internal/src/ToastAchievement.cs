/*
 * Keeps an achievement toast relevant while any achievement is ready. The toast shows the icon of
 * the first ready achievement, and a click opens the achievements screen if the toast is still
 * relevant.
 */
using UnityEngine;

public class ToastAchievement : ToastBase
{
    const string SAVE_KEY_TIME_DISMISSED = "ToastAchievement::TimeDismissed";

    [SerializeField] WidgetIcon2D m_sprite_icon;

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

    public override void on_click()
    {
        base.on_click();

        // base.on_click may already have dismissed the toast, so relevance is checked again before
        // the screen is opened.
        if (is_relevant())
        {
            ScreenManager.show<ScreenAchievements>(UISource.ToastAchievement);
        }
    }
    
    public override bool is_relevant()
    {
        // While the countdown from ToastBase is still running, the toast counts as relevant so
        // that it stays on screen.
        if (m_remaining_wait > 0f)
        {
            return true;
        }
        
        return CollectionHelper.find(AchievementManager.Achievements, x => x.IsReady) != null;
    }
    
    protected override void on_show_start()
    {
        base.on_show_start();
        
        Achievement achievement =
            CollectionHelper.find(AchievementManager.Achievements, x => x.IsReady);
        
        // If no achievement is ready or no icon widget is assigned, the icon keeps whatever sprite
        // it had before.
        if (m_sprite_icon != null && achievement != null)
        {
            m_sprite_icon.set_sprite(achievement.Sprite);
        }
    }
}
