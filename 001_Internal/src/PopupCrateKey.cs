/*
 * Offers crate keys, limited by a cooldown stored in SaveSystem as an absolute time. IsOnCooldown
 * is true while the current time is before it. Declining dismisses and sets the cooldown
 * POPUP_COOLDOWN ahead; opening reward crates sets it 86400 ahead. Showing sends the screen stack
 * back to ScreenMap.
 */
using UnityEngine;

public class PopupCrateKey : PopupBase
{
    #region Properties
        public static bool IsOnCooldown
        {
            get
            {
                // With nothing saved, the stored time defaults to 0.0, so there is no cooldown for
                // any positive current time.
                return Main.CurrentTime < TimeCooldown;
            }
        }

        private static double TimeCooldown
        {
            get
            {
                return SaveSystem.get_double(SAVE_KEY_TIME_COOLDOWN, 0.0);
            }
            set
            {
                SaveSystem.set_double(SAVE_KEY_TIME_COOLDOWN, value);
            }
        }
    #endregion

    #region Events
        public void on_decline_click()
        {
            dismiss(UISource.PopupCrateKeyButtonDecline);
            TimeCooldown = Main.CurrentTime + POPUP_COOLDOWN;
        }

        public void on_reward_crates_click()
        {
            TimeCooldown = Main.CurrentTime + 86400.0;
            // Unlike decline, this does not dismiss the popup itself.
            ScreenManager.show<ScreenRewardCrates>(UISource.PopupCrateKeysButtonRewardCrates);
        }

        #region IncentivizedAdvertisements
            public override void on_iron_source_click()
            {
                // With IronSource points available, it dismisses and opens the reward vault;
                // otherwise it falls back to the base handler, which dismisses and runs the
                // default click.
                if (IncentivizeManager.has_points(IncentType.IronSource))
                {
                    dismiss(UISourceIronSource);
                    PopupManager.show<PopupRewardVault>(IncentType.IronSource, UISource.PopupCrateKeysButtonIronSource);
                }
                else
                {
                    base.on_iron_source_click();
                }
            }
        #endregion
    #endregion

    #region Virtual
        protected override void on_show_start()
        {
            base.on_show_start();

            // Return to the ScreenMap.
            ScreenManager.go_back_to<ScreenMap>(UISource.PopupCrateKeyOnShow);
        }
    #endregion

    #region Fields
        private const double POPUP_COOLDOWN = 604800.0;
        private const string SAVE_KEY_TIME_COOLDOWN = "PopupCrateKey::TimeCooldown";
    #endregion
}
