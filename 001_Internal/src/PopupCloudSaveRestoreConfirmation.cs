/*
 * Asks the player to confirm one of three restore choices, passed as a CloudRestoreType in the
 * show arguments. It activates the matching display and describes the soft currency on each side.
 * Confirming dismisses every popup. For RestoreDevice it clears the cloud data and saves the
 * device state; for either cloud type it loads the cloud save. It then resets the stored type.
 */
using UnityEngine;

public class PopupCloudSaveRestoreConfirmation : PopupBase
{
    #region Events
        public override void show(params object[] args)
        {
            // At least two arguments are required, as callers pass a restore type and a UISource;
            // with fewer, only an assertion fires and nothing is shown.
            if (args.Length > 1)
            {
                // A missing restore type becomes Invalid, which invoke_show rejects.
                invoke_show(ZooHelper.get_enum(args, CloudRestoreType.Invalid)
                    , args);
            }
            else
            {
                DebugUtils.assert(false, "CloudRestoreType argument must be supplied.");
            }
        }

        public void on_confirm_click()
        {
            PopupManager.dismiss_all();
            if (m_cloud_restore_type == CloudRestoreType.RestoreDevice)
            {
                CloudSaveHandler.clear_cloud_data();
                Main.save(true, true);
            }
            else
            {
                CloudSaveHandler.load();
            }

            // Reset after use, so a later show must supply a new valid type.
            m_cloud_restore_type = CloudRestoreType.Invalid;
        }
    #endregion

    #region Display
        protected override void on_show_start()
        {
            base.on_show_start();

            disable_input(this);

            NGUITools.SetActive(m_display_automatic   , m_cloud_restore_type == CloudRestoreType.RestoreCloudAuto);
            NGUITools.SetActive(m_display_manual      , m_cloud_restore_type == CloudRestoreType.RestoreCloudManual);
            NGUITools.SetActive(m_display_device      , m_cloud_restore_type == CloudRestoreType.RestoreDevice);

            CurrencyType soft_currency = LineageManager.ActiveCurrencySoft;
            string cloud_soft           = StringHelper.build_string(soft_currency, CloudSaveHandler.get_cloud_currency_soft(soft_currency), 0);
            string device_soft          = StringHelper.build_string(soft_currency, Statistics.get_num_acquired(soft_currency)              , 0);

            // The description lines swap order: cloud restores name the cloud amount first and the
            // device amount second, a device restore does the reverse; Invalid leaves both labels
            // as they were.
            switch (m_cloud_restore_type)
            {
                case CloudRestoreType.RestoreCloudAuto:
                case CloudRestoreType.RestoreCloudManual:
                {
                    UIHelper.set_loc(m_label_description_00   , "DESCRIPTION_CLOUD_LOAD_CONFIRM_00", cloud_soft);
                    UIHelper.set_loc(m_label_description_01   , "DESCRIPTION_CLOUD_LOAD_CONFIRM_01", device_soft);
                }
                break;

                case CloudRestoreType.RestoreDevice:
                {
                    UIHelper.set_loc(m_label_description_00   , "DESCRIPTION_DEVICE_LOAD_CONFIRM_00", device_soft);
                    UIHelper.set_loc(m_label_description_01   , "DESCRIPTION_DEVICE_LOAD_CONFIRM_01", cloud_soft);
                }
                break;
            }

            wait_to_enable_input(3.0f);
        }
    #endregion

    #region Mutator
        private void invoke_show(CloudRestoreType cloud_confirmation_type, params object[] args)
        {
            if (cloud_confirmation_type == CloudRestoreType.Invalid)
            {
                DebugUtils.assert(false, "Cloud Confirmation Type invalid.");
                return;
            }

            // Stored before base.show, so it is already set when on_show_start reads it.
            m_cloud_restore_type = cloud_confirmation_type;
            base.show(args);
        }
    #endregion

    #region Fields
        [SerializeField] GameObject m_display_automatic;
        [SerializeField] GameObject m_display_device;
        [SerializeField] GameObject m_display_manual;
        [SerializeField] UILabel m_label_description_00;
        [SerializeField] UILabel m_label_description_01;
        private CloudRestoreType m_cloud_restore_type = CloudRestoreType.Invalid;
    #endregion
}
