/*
 * First step of the animal gacha tutorial, highlighting the HUD gacha button with a message naming
 * the player's oldest animal. It is attempted after the player level-up screen closes or on a
 * tutorial heartbeat. The gacha must be unlocked, the player must meet its level requirement, no
 * level-up may be pending, and the UI and map must be idle. Players who have already spun skip the
 * whole chain, and opening the gacha screen dismisses the step.
 */
using UnityEngine;

public class TutorialAnimalGacha_00 : TutorialInteractionHighlight {
    public static void register() {
        if (TutorialManager.is_complete<TutorialAnimalGacha_00, TutorialAnimalGacha_02>()) {
            return;
        }
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    protected override void add_listeners() {
        base.add_listeners();
        ScreenBase.on_screen_show_event += on_screen_show_listener;
    }

    protected override void remove_listeners() {
        base.remove_listeners();
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
    }

    protected override Transform get_widget_transform() {
        return HUD.Bottom.TransformButtonGacha;
    }

    protected override void on_show_start() {
        base.on_show_start();
        // If the gacha screen is already open, the step is skipped. Without an animal to name, it
        // is dismissed as a null reference.
        if (ScreenManager.is_active<ScreenAnimalGacha>()) {
            dismiss(UISource.TutorialSkip);
            return;
        }
        Animal target = AnimalManager.get_animal_oldest();
        if (target == null) {
            dismiss(UISource.NullReference);
            return;
        }
        UIHelper.set_loc(m_label_text_step, "TUTORIAL_GACHA_00", target.DisplayName);
    }

    private static void on_screen_dismiss_listener(ScreenBase screen) {
        if (screen is ScreenPlayerLevelUp) unsubscribe_and_show();
    }

    private void on_screen_show_listener(ScreenBase screen) {
        if (screen is ScreenAnimalGacha) dismiss(UISource.TutorialListener);
    }

    private static void on_tutorial_heartbeat_listener() {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        if (!AnimalGachaManager.IsUnlocked) return;
        if (PlayerManager.Level < AnimalGachaManager.PlayerLevelRequirement) return;
        if (ScreenPlayerLevelUp.IsPending) return;
        if (TutorialManager.is_ui_busy()) return;
        if (!ScreenMap.IsMapIdle) return;
        // Listeners are removed before the spin check, so either outcome ends the attempts.
        ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        // Players who have spun before have their chain skipped, and this step is not shown.
        if (Statistics.get_num_gacha_spins() > 0) {
            TutorialManager.skip_tutorial_chain<TutorialAnimalGacha_00>();
            return;
        }
        TutorialManager.show<TutorialAnimalGacha_00>();
    }
}
