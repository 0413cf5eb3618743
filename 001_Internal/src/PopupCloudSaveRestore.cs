/*
 * Lets the player choose between the cloud save and the device data, comparing animals, soft
 * currency, level and save date and time. It opens automatically through show_if_pending when a
 * pending flag is set and cloud data exists, or manually otherwise; the static s_is_automatic
 * picks the layout and the restore type passed on. In automatic mode the comparison refreshes
 * every second at once. In manual mode a polling coroutine waits for login and idle header
 * requests, then asks for new cloud data, and the load events either switch the display or replace
 * the popup with an error message. Either choice opens PopupCloudSaveRestoreConfirmation, which
 * performs the restore.
 */
using System.Collections;
using UnityEngine;

public class PopupCloudSaveRestore : PopupBase
{
    #region Static
        public static bool IsPending { get; set; }
        private static bool s_is_automatic = false;

        public static bool show_if_pending(UISource source)
        {
            if (!IsPending)
            {
                return false;
            }

            // The flag is cleared before cloud data is checked, so a pending request with no cloud
            // data is dropped, not retried.
            IsPending = false;

            if (!CloudSaveHandler.HasCloudData)
            {
                return false;
            }

            // Must be set before show, because on_show_start reads it; on_dismiss_start resets it,
            // so any later show that skips this path runs in manual mode.
            s_is_automatic = true;
            PopupManager.show<PopupCloudSaveRestore>(source);

            return true;
        }
    #endregion

    #region Events
        public void on_cloud_click()
        {
            // Any type other than RestoreDevice makes the confirmation popup load the cloud save;
            // auto and manual differ only in the text layout shown there.
            PopupManager.show<PopupCloudSaveRestoreConfirmation>(s_is_automatic ? CloudRestoreType.RestoreCloudAuto : CloudRestoreType.RestoreCloudManual, UISource.PopupCloudSaveRestoreButtonCloud);
        }

        public void on_local_click()
        {
            PopupManager.show<PopupCloudSaveRestoreConfirmation>(CloudRestoreType.RestoreDevice, UISource.PopupCloudSaveRestoreButtonLocal);
        }

        /// <summary>
        /// When the base allows going back, it is handled as a click on the local button, which
        /// opens the device confirmation.
        /// </summary>
        public override bool navigate_backwards()
        {
            if (base.navigate_backwards())
            {
                on_local_click();
                return true;
            }
            return false;
        }

        public override void on_stop_all_coroutines()
        {
            base.on_stop_all_coroutines();
            m_coroutine_polling	= null;
        }
    #endregion

    #region Display
        public override void refresh()
        {
            base.refresh();

            LineageType         lineage_type    = LineageManager.ActiveLineageType;
            CurrencyType        soft_currency   = LineageManager.ActiveCurrencySoft;
            
            // A cloud animal count of zero or less shows "?": a header with 0 animals displays
            // "?", while 12 displays "12".
            UIHelper.set_value(m_label_currency_animals_cloud  , CloudSaveHandler.CloudDataNumAnimals > 0 ? CloudSaveHandler.CloudDataNumAnimals.ToString() : "?");
            UIHelper.set_value(m_label_currency_animals_device , AnimalManager.NumAnimals);

            UIHelper.set_value(m_label_currency_soft_cloud  , soft_currency, CloudSaveHandler.get_cloud_currency_soft(soft_currency), 0);
            UIHelper.set_value(m_label_currency_soft_device , soft_currency, Statistics.get_num_acquired(soft_currency), 0);

            UIHelper.set_value(m_label_player_level_cloud  , CloudSaveHandler.CloudDataPlayerLevel);
            UIHelper.set_value(m_label_player_level_device , Statistics.get_num_acquired(CurrencyType.XP), 2);

            // Both dates are converted to local time and shown as month/day/year plus a 12-hour
            // clock, e.g. 15:05:09 becomes "03:05:09" followed by the AM/PM designator.
            System.DateTime save_date_cloud     = CloudSaveHandler.CloudDataSaveDate.ToLocalTime();
            UIHelper.set_value(m_label_date_cloud , save_date_cloud.ToString("MM/dd/yyyy"));
            UIHelper.set_value(m_label_time_cloud , save_date_cloud.ToString("hh:mm:ss tt"));

            System.DateTime save_date_device    = Main.Date.ToLocalTime();
            UIHelper.set_value(m_label_date_device , save_date_device.ToString("MM/dd/yyyy"));
            UIHelper.set_value(m_label_time_device , save_date_device.ToString("hh:mm:ss tt"));
        }

        protected override void on_show_start()
        {
            base.on_show_start();

            disable_input(this);

            // All four displays are hidden first, so only the current mode's displays end up
            // active.
            NGUITools.SetActive(m_display_automatic   , false);
            NGUITools.SetActive(m_display_loading     , false);
            NGUITools.SetActive(m_display_manual      , false);
            NGUITools.SetActive(m_display_ready       , false);

            if (s_is_automatic)
            {
                NGUITools.SetActive(m_display_ready       , true);
                NGUITools.SetActive(m_display_automatic  , true);
                // In automatic mode cloud data is already known to exist, so the comparison is
                // refreshed right away and then every second.
                TimeHelper.start_coroutine(this, refresh_coroutine(), ref m_coroutine_refresh);
            }
            else
            {
                NGUITools.SetActive(m_display_loading , true);
                // In manual mode the loading display stays up until the save-state load succeeds
                // or an error popup replaces this one.
                TimeHelper.start_coroutine(this, polling_coroutine(), ref m_coroutine_polling);
            }

            // Input stays disabled for three seconds after showing, in both modes.
            wait_to_enable_input(3.0f);
        }

        protected override void on_dismiss_start()
        {
            base.on_dismiss_start();
            // Both static flags are reset, so a later manual open is not treated as automatic and
            // a stale pending flag cannot reopen the popup.
            s_is_automatic = false;
            IsPending = false;
        }
    #endregion

    #region Listeners
        protected override void add_listeners()
        {
            base.add_listeners();
            // remove_listeners must unsubscribe exactly these four handlers; otherwise the static
            // events would keep calling into a dismissed popup.
            GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
            GCCloudSaveManager.OnHeaderInfoLoadFailedEvent   += on_header_info_load_failed_listener;
            GCCloudSaveManager.OnSaveStateLoadSuccessEvent  += on_save_state_load_success_listener;
            GCCloudSaveManager.OnSaveStateLoadFailedEvent    += on_save_state_load_failed_listener;
        }

        protected override void remove_listeners()
        {
            base.remove_listeners();
            GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent -= on_header_info_load_success_listener;
            GCCloudSaveManager.OnHeaderInfoLoadFailedEvent   -= on_header_info_load_failed_listener;
            GCCloudSaveManager.OnSaveStateLoadSuccessEvent  -= on_save_state_load_success_listener;
            GCCloudSaveManager.OnSaveStateLoadFailedEvent    -= on_save_state_load_failed_listener;
        }
    #endregion

    #region Handler
        private IEnumerator polling_coroutine()
        {
            // Checks every tenth of a second until Facebook is initialized, the player is logged
            // in and a primary id exists; there is no time limit.
            while (!GCFacebookManager.Instance.IsInitialized || !GCFacebookManager.Instance.IsLoggedIn || string.IsNullOrEmpty(CloudSaveHandler.PrimaryId))
            {
                yield return TimeHelper.WAIT_FOR_DECISECOND;
            }

            // Then waits until neither the save header request nor the patch header request is in
            // flight before asking for new cloud data.
            while (CloudSaveHandler.IsRequestingHeader || CloudPatchHandler.IsRequestingHeader)
            {
                yield return TimeHelper.WAIT_FOR_DECISECOND;
            }

            CloudSaveHandler.get_new_cloud_data();
            m_coroutine_polling = null;
        }

        private IEnumerator refresh_coroutine()
        {
            // is_infinite never changes, so the loop runs until the coroutine is stopped from
            // outside.
            bool is_infinite = true;

            while (is_infinite)
            {
                refresh();
                yield return TimeHelper.WAIT_FOR_SECOND;
            }
            m_coroutine_refresh = null;
        }
    #endregion

    #region Listeners
        private void on_header_info_load_success_listener()
        {
            // A usable header needs no action here, because the popup waits for the save-state
            // load; an unusable one closes the popup and shows an error.
            if (CloudSaveHandler.IsHeaderUsable)
            {
                return;
            }

            dismiss(UISource.PopupCloudSaveRestoreHeaderUnusable);
            PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_HEADER"));
        }

        private void on_header_info_load_failed_listener(string error)
        {
            dismiss(UISource.PopupCloudSaveRestoreHeaderFailed);
            PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_HEADER"));
        }

        private void on_save_state_load_success_listener(string type, int epoch_date, string data)
        {
            NGUITools.SetActive(m_display_loading     , false);
            NGUITools.SetActive(m_display_ready       , true);
            NGUITools.SetActive(m_display_automatic   , s_is_automatic);
            // The manual display is shown exactly when the automatic one is not, so one of the two
            // ends up visible.
            NGUITools.SetActive(m_display_manual      , !ZooHelper.is_active(m_display_automatic));

            TimeHelper.start_coroutine(this, refresh_coroutine(), ref m_coroutine_refresh);
        }

        private void on_save_state_load_failed_listener(string error)
        {
            dismiss(UISource.PopupCloudSaveRestoreLoadFailed);
            PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_STATE"));
        }
    #endregion

    #region Fields
        [SerializeField] private GameObject m_display_automatic;
        [SerializeField] private GameObject m_display_loading;
        [SerializeField] private GameObject m_display_manual;
        [SerializeField] private GameObject m_display_ready;

        [SerializeField] private UILabel m_label_currency_animals_cloud;
        [SerializeField] private UILabel m_label_currency_animals_device;
        [SerializeField] private UILabel m_label_currency_soft_cloud;
        [SerializeField] private UILabel m_label_currency_soft_device;
        [SerializeField] private UILabel m_label_player_level_cloud;
        [SerializeField] private UILabel m_label_player_level_device;
        [SerializeField] private UILabel m_label_date_cloud;
        [SerializeField] private UILabel m_label_date_device;
        [SerializeField] private UILabel m_label_time_cloud;
        [SerializeField] private UILabel m_label_time_device;
        private Coroutine	m_coroutine_polling = null;
    #endregion
}
