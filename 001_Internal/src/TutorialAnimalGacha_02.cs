/*
 * Final gacha step, a plain tutorial without a highlight, shown when a gacha sequence completes on
 * an open gacha screen after TutorialAnimalGacha_01 is complete.
 */
using UnityEngine;

public class TutorialAnimalGacha_02 : TutorialBase {
    public static void register() {
        if (TutorialManager.is_complete<TutorialAnimalGacha_02>()) {
            return;
        }
        ScreenAnimalGacha.on_animal_gacha_sequence_complete_event += on_animal_gacha_sequence_complete_listener;
    }

    private static void on_animal_gacha_sequence_complete_listener(ScreenAnimalGacha screen) {
        if (TutorialManager.is_complete<TutorialAnimalGacha_01>()) unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        // A sequence that completes while the screen is closed leaves the listener attached for
        // the next one.
        if (!ScreenManager.is_active<ScreenAnimalGacha>()) return;
        ScreenAnimalGacha.on_animal_gacha_sequence_complete_event -= on_animal_gacha_sequence_complete_listener;
        TutorialManager.show<TutorialAnimalGacha_02>();
    }
}
