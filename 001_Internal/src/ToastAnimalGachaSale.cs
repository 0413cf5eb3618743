/*
 * Announces a gacha sale only during its final 60 seconds. The toast's active time is capped at
 * the sale's remaining time, and its timer label is refreshed on show and on every wait tick.
 */
using UnityEngine;

public class ToastAnimalGachaSale : ToastBase
{
    const string SAVE_KEY_TIME_DISMISSED = "ToastAnimalGachaSale::TimeDismissed";
    const int REMANING_IN_SECONDS_THRESHOLD = 60;

    [SerializeField] UILabel m_label_timer;

    public override float SecondsActive
    {
        get
        {
            // With 42 seconds of sale left, for example, the toast stays active for 42 seconds, so
            // it times out together with the sale.
            if (AnimalGachaSale.SecondsRemaining <= REMANING_IN_SECONDS_THRESHOLD)
            {
                return (float)AnimalGachaSale.SecondsRemaining;
            }

            return base.SecondsActive;
        }
    }

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }

    public override void on_click()
    {
        base.on_click();

        // The dismissal time is stamped explicitly on click, which restarts any cooldown measured
        // from TimeDismissed.
        TimeDismissed = Main.CurrentTime;
        ScreenManager.show<ScreenAnimalGacha>(UISource.ToastAnimalGachaSale);
    }
    
    public override bool is_relevant()
    {
        if (m_remaining_wait > 0f)
        {
            return true;
        }
        
        // Availability is re-evaluated before IsAvailable is read.
        AnimalGachaSale.check_requirements();
        
        if (!AnimalGachaSale.IsAvailable)
        {
            return false;
        }
        
        return AnimalGachaSale.SecondsRemaining <= REMANING_IN_SECONDS_THRESHOLD;
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        UIHelper.set_timer(m_label_timer, AnimalGachaSale.SecondsRemaining);
    }

    protected override void on_wait()
    {
        // Runs on every countdown tick of ToastBase, so the label follows the sale's remaining
        // time.
        UIHelper.set_timer(m_label_timer, AnimalGachaSale.SecondsRemaining);
    }
}
