/*
 * VIP toast that opens the VIP screen on click and shows one of three displays. The unlocked
 * display is for a new level 1, the level-up display is for any other new level, and otherwise a
 * countdown of the remaining VIP time is shown.
 */
using UnityEngine;

public class ToastVIPStatus : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastVIPStatus::TimeDismissed";

    [SerializeField]
    private GameObject m_display_level_up;
    [SerializeField]
    private GameObject m_display_timer;
    [SerializeField]
    private GameObject m_display_unlocked;
    [SerializeField]
    private UILabel m_label_timer;

    public enum Mode {
        LevelUp     = 0,
        Unlocked    = 1,
        Timer       = 2,
    }

    public Mode CurrentMode { get; private set; }

    protected override string SaveKeyTimeDismissed {
        get { return SAVE_KEY_TIME_DISMISSED; }
    }

    public override void on_click() {
        base.on_click();
        TimeDismissed = Main.CurrentTime;
        ScreenManager.show<ScreenVIP>(UISource.ToastVIPStatus);
    }

    public override bool is_relevant() {
        if (m_remaining_wait > 0f) {
            return true;
        }
        // Without a new level, the toast shows only while 0 < SecondsRemaining <= 3600. For
        // example, 1800 shows it, while 7200 or 0 hide it.
        if (!VIPManager.IsNewLevel && (VIPManager.SecondsRemaining > 3600.0 || VIPManager.SecondsRemaining <= 0.0)) {
            return false;
        }
        return true;
    }

    public override void refresh() {
        base.refresh();
        if (VIPManager.IsNewLevel) {
            CurrentMode = (VIPManager.Level == 1) ? Mode.Unlocked : Mode.LevelUp;
        } else {
            CurrentMode = Mode.Timer;
        }
        // Exactly one display is enabled because CurrentMode holds a single value.
        NGUITools.SetActive(m_display_level_up,CurrentMode == Mode.LevelUp);
        NGUITools.SetActive(m_display_timer,    CurrentMode == Mode.Timer);
        NGUITools.SetActive(m_display_unlocked, CurrentMode == Mode.Unlocked);
        start_timer(m_label_timer);
    }

    protected override double get_timer_seconds(UILabel label) {
        return VIPManager.SecondsRemaining;
    }
}
