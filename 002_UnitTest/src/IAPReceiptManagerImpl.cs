/*
 * Keeps a list of purchase receipts, stores it as encrypted JSON in an IAP folder, and sends
 * pending receipts one at a time to a server validator. initialize loads the key and the file,
 * links the list into the JSON root, and starts a polling coroutine that retries with growing
 * waits; resume restarts that coroutine. create_and_validate_receipt adds a pending receipt and
 * starts a send when none is active. The validator callback records the result and raises
 * validated or invalidated events. It also optionally removes the receipt, saves, and logs
 * metrics. m_active_sending_receipt keeps at most one receipt in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

public class IAPReceiptManagerImpl : IIAPReceiptManager
{

    private const string RECEIPTS_SAVE_FILENAME = "receipts.txt";
    private const string RECEIPTS_FILE_ENCRYPTION_SAVE_KEY = "IAPReceiptManager::ReceiptsFileEncryptionKey";
    /// <summary>
    /// Holds the per-install integer whose decimal string is the key for the receipts file.
    /// </summary>
    private SimpleEncodedInt m_encryption_key = new SimpleEncodedInt();

    private string m_save_directory = string.Empty;
    /// <summary>
    /// Resolved once and cached. The editor uses the parent of the data path, iOS the persistent
    /// data path, and other platforms an internal storage path with the persistent data path as
    /// fallback, each with an IAP subfolder appended.
    /// </summary>
    private string IAPSaveDirectory
    {
        get
        {
            if(!string.IsNullOrEmpty(m_save_directory))
            {
                return m_save_directory;
            }

            if(Application.isEditor)
            {
                m_save_directory = Path.GetDirectoryName(Application.dataPath);
            }

            else if(Platforms.IsiOS)
            {
                m_save_directory = Application.persistentDataPath;
            }

            else
            {
                // Exception for android devices.
                string android_external_storage_path = DeviceUtilities.get_internal_storage_path();

                if(!string.IsNullOrEmpty(android_external_storage_path))
                {
                    m_save_directory = android_external_storage_path;
                }
                else
                {
                    // Backup if android file system didn't work out.
                    m_save_directory = Application.persistentDataPath;
                }
            }

            // The cached value already includes the subfolder, so later reads return it without
            // combining again.
            m_save_directory = Path.Combine(m_save_directory, "IAP");
            return m_save_directory;
        }
    }

    private string EncryptionKey
    {
        get
        {
            var key = m_encryption_key.Value;
            // Saving on every read keeps the stored key in step with the value in use.
            m_encryption_key.save(RECEIPTS_FILE_ENCRYPTION_SAVE_KEY);
            return key.ToString();
        }
    }

    private List<IAPReceipt> m_stored_receipts = new List<IAPReceipt>();
    private Dictionary<string, object> m_receipts_data_json_object = new Dictionary<string, object>();

    private const string RECEIPT_QUEUE_POLL_COROUTINE = "receipt_queue_poll_coroutine";

    private int m_retry_counter = 0;
    /// <summary>
    /// Waits between polls, indexed by m_retry_counter: 5, 10, 20, 40 and 80 seconds, then 900
    /// seconds from the fifth straight retry onward.
    /// </summary>
    private static readonly YieldInstruction[] RECEIPT_QUEUE_POLL_INTERVALS = new YieldInstruction[]
    {
            new WaitForSeconds(5.0f),
            new WaitForSeconds(10.0f),
            new WaitForSeconds(20.0f),
            new WaitForSeconds(40.0f),
            new WaitForSeconds(80.0f),
            new WaitForSeconds(900.0f),
    };

    public event Action<IAPReceipt, IAPOffer> on_receipt_validated_event = delegate { };
    public event Action<IAPReceipt> on_receipt_invalidated_event = delegate { };

    private bool m_auto_consume_receipts;
    /// <summary>
    /// The receipt awaiting a validator reply. While it is set, can_send_receipt blocks any other
    /// send.
    /// </summary>
    private IAPReceipt m_active_sending_receipt;

    public void initialize(bool auto_consume_receipts)
    {
        load_encryption_key();
        load_receipts_file();

        // Must follow load_receipts_file, because loading replaces the list object. The root holds
        // the list by reference, so later adds and removals are serialized without relinking.
        m_receipts_data_json_object["receipts"] = m_stored_receipts;
        m_auto_consume_receipts = auto_consume_receipts;
        // Started under a fixed name, so uninitialize and the resume handler can stop this same
        // coroutine.
        CoroutineManager.Instance.start_coroutine(this, RECEIPT_QUEUE_POLL_COROUTINE, receipt_queue_poll_coroutine());
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
    }

    public void uninitialize()
    {
        CoroutineManager.Instance.stop_coroutine(this, RECEIPT_QUEUE_POLL_COROUTINE);
        SessionManager.OnApplicationResumeEvent -= on_application_resume_listener;
    }

    void load_encryption_key()
    {
        // Loads the saved key, or a new random one on first run, and persists it at once so the
        // file written later can be read on the next launch.
        m_encryption_key.load(RECEIPTS_FILE_ENCRYPTION_SAVE_KEY, generate_encryption_key());
        m_encryption_key.save(RECEIPTS_FILE_ENCRYPTION_SAVE_KEY);
        PlayerPrefs.Save();
    }

    static int generate_encryption_key()
    {
        var bytes = new byte[4];
        using(var rng = new RNGCryptoServiceProvider())
        {
            rng.GetBytes(bytes);
        }
        // Any 32-bit value, including a negative one.
        return BitConverter.ToInt32(bytes, 0);
    }

    void load_receipts_file()
    {
        string json = null;
        try
        {
            json = File.ReadAllText(Path.Combine(IAPSaveDirectory, RECEIPTS_SAVE_FILENAME));
            json = CryptoUtilities.gc_rc4_decrypt(EncryptionKey, json);
        }
        catch(FileNotFoundException)
        {
            // With no file or folder yet there are no receipts, and the list stays empty.
            return;
        }
        catch(DirectoryNotFoundException)
        {
            return;
        }
        catch(Exception)
        {
            // Keep a copy of the unreadable file so the next save does not destroy its receipts.
            try
            {
                var receipts_path = Path.Combine(IAPSaveDirectory, RECEIPTS_SAVE_FILENAME);
                File.Copy(receipts_path, receipts_path + ".bak", true);
            }
            catch(Exception)
            {
            }
            return;
        }

        // parse_receipts returns a new list; entries that fail validate are dropped.
        m_stored_receipts = IAPReceipt.parse_receipts(json);
    }

    void serialize_receipts_to_disk()
    {
        // A null result means the folder could not be created; saving is skipped and only the
        // metric from create_or_get_save_directory remains.
        var save_directory_info = create_or_get_save_directory();
        if(save_directory_info == null)
            return;

        try
        {
            // Produces an object with a "receipts" array, the shape parse_receipts reads back.
            var json = JsonConvert.SerializeObject(m_receipts_data_json_object);
            json = CryptoUtilities.gc_rc4_encrypt(EncryptionKey, json);
            File.WriteAllText(Path.Combine(IAPSaveDirectory, RECEIPTS_SAVE_FILENAME), json);
        }
        catch(Exception e)
        {
            // Write failures are logged, not thrown, so the in-memory list can hold changes the
            // file lacks.
            Metrics.track_event(new MetricEventData("SerializeReceiptsFileFailed", "CyleBex","IAP", new Dictionary<string, string>
                {
                    {"Error", e.Message}
                }), MetricsLevel.Normal);
        }
    }

    DirectoryInfo create_or_get_save_directory()
    {
        DirectoryInfo info = null;
        try
        {
            info = Directory.CreateDirectory(IAPSaveDirectory);
        }
        catch(Exception e)
        {
            Metrics.track_event(new MetricEventData("CreateSaveDirectoryFailed", "CyleBex","IAP", new Dictionary<string, string>
                {
                    {"Error", e.Message}
                }), MetricsLevel.Normal);
            return null;
        }
        return info;
    }

    public IEnumerable<IAPReceipt> get_all_pending_receipts()
    {
        // Where is lazy, so enumerating later sees the list as it is then.
        return m_stored_receipts.Where(x => x.validation_status == IAPReceipt.ValidationStatus.Pending);
    }

    public IEnumerable<IAPReceipt> get_all_valid_unconsumed_receipts()
    {
        return m_stored_receipts.Where(x => x.validation_status == IAPReceipt.ValidationStatus.Valid);
    }

    public IEnumerable<IAPReceipt> get_all_invalid_unconsumed_receipts()
    {
        return m_stored_receipts.Where(x => x.validation_status == IAPReceipt.ValidationStatus.Invalid);
    }

    public void delete_receipt(string receipt_id)
    {
        delete_receipt_internal(receipt_id);
        serialize_receipts_to_disk();
    }

    public void delete_receipts(IEnumerable<string> receipt_ids)
    {
        foreach(string receipt_id in receipt_ids)
        {
            delete_receipt_internal(receipt_id);
        }

        serialize_receipts_to_disk();
    }

    void delete_receipt_internal(string receipt_id)
    {
        // Removes every entry with that id. An unknown id removes nothing, but the callers still
        // rewrite the file.
        m_stored_receipts.RemoveAll(x => x.receipt_id == receipt_id);
    }

    public IAPReceipt create_and_validate_receipt(string receipt, string sku, IAPOffer offer, Dictionary<string, string> additional_metrics, Dictionary<string, object> backend_additional_data, IAPReceiptValidator.Platforms platform)
    {
        var new_receipt = new IAPReceipt(true);
        // If a fresh GUID clashes with a stored id, the purchase ends with an invalidated event
        // and a null return, and nothing is stored.
        if(m_stored_receipts.Exists(x => x.receipt_id == new_receipt.receipt_id))
        {
            var dupe_meta = new Dictionary<string, object>{
                {"Receipt", new_receipt.receipt},
                {"ReceiptID", new_receipt.receipt_id},
                {"SendCount", new_receipt.send_count},
            }.to_json();

            Metrics.track_event(new MetricEventData("DuplicateReceiptID", "CyleBex", "IAP", new Dictionary<string, string>{{"AdditionalData", dupe_meta}}), MetricsLevel.Normal);
            invoke_receipt_invalidated_event(new_receipt);
            return null;
        }

        new_receipt.receipt = receipt;
        new_receipt.sku = sku;
        // offer is dereferenced here, so it must not be null.
        new_receipt.usd_price = offer.USDPrice;
        new_receipt.metrics_additional_data = additional_metrics;
        new_receipt.backend_additional_data = backend_additional_data;
        new_receipt.gc_id = UserIDs.get_user_id(UserIDType.GCID);

        m_stored_receipts.Add(new_receipt);

        // We should serialize the data to disk as soon as possible
        // so that in the case of crash we ensure that we can validate
        // the receipt QUICKLY on next app launch - we don't want
        // to have an effect from bad data/persisting crashes
        // that prevent validation for any period of time
        if(!can_send_receipt())
        {
            // When a send can start, refresh_active_sending_receipt below reaches
            // validate_receipt, which saves. So only the other case saves here.
            serialize_receipts_to_disk();
        }

        // May send a different receipt than the new one, since refresh picks the last pending
        // entry in the list.
        refresh_active_sending_receipt();

        return new_receipt;
    }

    void validate_receipt(IAPReceipt receipt, IAPReceiptValidator.Platforms platform)
    {
        // The attempt is counted and saved before sending, so a crash mid-send still leaves the
        // count recorded.
        receipt.send_count++;
        serialize_receipts_to_disk();

        var validator = new IAPReceiptValidator(receipt, platform);
        validator.on_call_finished_event += on_validation_call_finished_listener;
        validator.send();
    }

    // we count on this to not be called asynchronously
    void on_validation_call_finished_listener(GCServerRelay obj)
    {
        var validator = obj as IAPReceiptValidator;
        IAPReceipt receipt = validator.IAPReceipt;

        // Valid and Bad settle the receipt; every other validator status is treated as a retry.
        switch(validator.Status)
        {
            case IAPReceiptValidator.ValidationStatus.Valid:
            {
                receipt.validation_status = IAPReceipt.ValidationStatus.Valid;
                invoke_receipt_validated_event(receipt);
                break;
            }

            case IAPReceiptValidator.ValidationStatus.Bad:
            {
                receipt.validation_status = IAPReceipt.ValidationStatus.Invalid;
                invoke_receipt_invalidated_event(receipt);
                break;
            }

            default:
            {
                // We attempted to retry, so we put this back on the pending queue
                var idx = m_stored_receipts.FindIndex(x => x.receipt_id == receipt.receipt_id);
                if(idx >= 0)
                {
                    // The receipt moves to the front with status still Pending. FindLast therefore
                    // tries other pending receipts before it. The larger retry counter lengthens
                    // the next poll wait.
                    m_stored_receipts.RemoveAt(idx);
                }

                m_stored_receipts.Insert(0, m_active_sending_receipt);
                m_active_sending_receipt = null;
                m_retry_counter++;
                // Returning here skips saving and metrics; the incremented send_count was already
                // saved in validate_receipt.
                return;
            } 
        }

        // Only valid and invalid purchases should get past this point (thanks to validation logic above)

        // When we make it past this part, we have a set of statuses that are acceptable
        m_active_sending_receipt = null;
        // After a settled result, the next poll waits the first, 5-second interval again.
        m_retry_counter = 0;

        if(m_auto_consume_receipts)
        {
            // If we can't find the receipt, it's not the end of the world, atm we only use this to delete the file
            var ret = m_stored_receipts.RemoveAll(x => x.receipt_id == receipt.receipt_id);

            if(ret <= 0)
            {
                var bad_state_meta = new Dictionary<string, object>{
                        {"Receipt", receipt.receipt},
                        {"ReceiptID", receipt.receipt_id},
                        {"SendCount", receipt.send_count},
                    }.to_json();

                Metrics.track_event(new MetricEventData("FailedToFindReceiptForRemoval", "CyleBex" , "IAP", new Dictionary<string, string>{{"AdditionalData",bad_state_meta}}), MetricsLevel.Normal);
            }
            else
            {
                serialize_receipts_to_disk();
            }
        }
        else
        {
            serialize_receipts_to_disk();
        }

        var meta = new Dictionary<string, string> { { "ReturnCode", validator.DetailedStatus.ToString() } };
        string log_metadata = string.Empty;
        if(receipt.metrics_additional_data != null)
        {
            var metrics_data = IAPManager.Instance.parse_metric_data(receipt.metrics_additional_data, out log_metadata);
        
            foreach(var kvp in metrics_data)
            {
                // ReturnCode is kept over a metric of the same key.
                if(meta.ContainsKey(kvp.Key))
                    continue;

                meta[kvp.Key] = kvp.Value;
            }

            if(!string.IsNullOrEmpty(log_metadata))
            {
                meta["AdditionalData"] = log_metadata;
            }
        }

        // Logged for both valid and bad results.
        Metrics.track_event(new MetricEventData("PurchaseCompleted", "CyleBex", "Monetization", "IAP", meta),MetricsLevel.Vital);

        if(validator.Status == IAPReceiptValidator.ValidationStatus.Valid)
        {
            // Only a valid result reports the receipt's usd_price.
            AppsFlyer.track_purchase(receipt.usd_price);
        }
        else if(validator.Status == IAPReceiptValidator.ValidationStatus.Bad)
        {
            var properties = new Dictionary<string, object>
            {
                {"Cheater", validator.DetailedStatus.ToString()} 
            };

            // A bad result records the validator's detailed status as a user attribute.
            ABTestManager.Instance.set_user_attributes(properties);
        }
    }

    void invoke_receipt_validated_event(IAPReceipt receipt)
    {
        // The offer is found by the receipt's sku. If none is found, an invalidated event is
        // raised even though the status was already set to Valid.
        var offer = IAPManager.Instance.get_offer_by_offer_id( receipt.sku );
        
        if(offer == null)
        {
            // This seems bad (we just purchased something, server said it went through,
            // and we don't find an offer?), so we track it and invalidate it - we can
            // deal with this offline
            var meta = new Dictionary<string, object>{
                    {"Receipt", receipt.receipt},
                    {"ReceiptID", receipt.receipt_id},
                    {"SendCount", receipt.send_count},
                }.to_json();

            Metrics.track_event(new MetricEventData("FailedToFindOfferForReceipt", "CyleBex", "IAP", new Dictionary<string, string>{{"AdditionalData", meta}}), MetricsLevel.Normal);
            invoke_receipt_invalidated_event(receipt);
            return;
        }

        on_receipt_validated_event(receipt, offer);
    }

    void invoke_receipt_invalidated_event(IAPReceipt receipt)
    {
        on_receipt_invalidated_event(receipt);
    }

    IEnumerator receipt_queue_poll_coroutine()
    {
        while(true)
        {
            // Each cycle tries to start a send; can_send_receipt decides whether it goes ahead.
            refresh_active_sending_receipt();

            // A counter within the table picks that wait; beyond it, the final 900-second entry is
            // used.
            if(RECEIPT_QUEUE_POLL_INTERVALS.is_index_valid(m_retry_counter))
            {
                yield return RECEIPT_QUEUE_POLL_INTERVALS[m_retry_counter];
            }
            else
            {
                yield return RECEIPT_QUEUE_POLL_INTERVALS.last();
            }
        }
    }

    void refresh_active_sending_receipt()
    {
        if(!can_send_receipt()) return;

        // Takes the last pending entry, so newly added receipts go first and retried ones, moved
        // to the front, go last.
        var r = m_stored_receipts.FindLast(x => x.validation_status == IAPReceipt.ValidationStatus.Pending);

        if(r == null) return;

        m_active_sending_receipt = r;

        // The target platform follows the device: iOS goes to Apple, Amazon devices to Amazon, and
        // everything else to Google.
        var platform = IAPReceiptValidator.Platforms.None;
        if(Platforms.IsiOS)
        {
            platform = IAPReceiptValidator.Platforms.Apple;
        }
        else if(Platforms.IsAmazon)
        {
            platform = IAPReceiptValidator.Platforms.Amazon;
        }
        else
        {
            platform = IAPReceiptValidator.Platforms.Google;
        }

        validate_receipt(m_active_sending_receipt, platform);
    }

    bool can_send_receipt()
    {
        if(!NetworkStateManager.isConnected)
        {
            return false;
        }

        // Counts all stored receipts, settled ones included; refresh still returns when none is
        // pending.
        if(m_stored_receipts.Count == 0)
        {
            return false;
        }

        if(m_active_sending_receipt != null)
        {
            return false;
        }

        return true;
    }

    void on_application_resume_listener(bool should_start_new_session)
    {
        // Ensure that we don't exceed greater than the maximum
        // poll interval before the first poll kicks in.
        m_retry_counter = 0;

        // Restarting begins a fresh poll loop, so the reset counter governs the next wait rather
        // than any long wait already underway.
        CoroutineManager.Instance.stop_coroutine(this, RECEIPT_QUEUE_POLL_COROUTINE);
        CoroutineManager.Instance.start_coroutine(this, RECEIPT_QUEUE_POLL_COROUTINE, receipt_queue_poll_coroutine());
    }
}
