/*
 * Builds a validation request from one stored receipt, posts it through a single shared Dispatch,
 * and turns the server's reply into a detailed reason plus a coarse outcome. send resets Status,
 * fills a dictionary keyed by the constants below, and passes process_server_response to the
 * dispatch as its callback. Every way out, including a missing dispatch, first records the result
 * through set_result and then raises the finished event, so a listener always sees Status and
 * DetailedStatus already set. The dispatch is built on first use and reused by every validator; if
 * building it yields null, the next send tries again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends one stored receipt to the server for validation. When the call finishes, Status tells
/// IAPReceiptManagerImpl what to do: Valid and Bad are final, anything else puts the receipt back in
/// the queue to be sent again. DetailedStatus is the server's reason, reported in metrics.
/// </summary>
public class IAPReceiptValidator : GCServerRelay
{
    public enum Platforms
    {
        None,
        Apple,
        Amazon,
        Google
    }

    public enum ValidationStatus
    {
        Pending,
        Valid,
        Bad,
        Error
    }

    /// <summary>
    /// The server answers with one of the first five; the rest are set here when no usable answer
    /// came back.
    /// </summary>
    public enum DetailedValidationStatus
    {
        Valid = 0,
        InvalidReceipt = 1,
        InvalidSignature = 2,
        DuplicateReceipt = 3,
        SkuMismatch = 4,
        ServerError = 100,
        ServerUnreachable = 101,
        InvalidResponse = 102
    }

    private const string POST_PATH = "validate_receipt.php";

    private const string RECEIPT_KEY = "Receipt";
    private const string RECEIPT_ID_KEY = "ReceiptId";
    private const string RECEIPT_VERSION_KEY = "ReceiptVersion";
    private const string SKU_KEY = "Sku";
    private const string GC_ID_KEY = "GCID";
    private const string USD_PRICE_KEY = "USDPrice";
    private const string PLATFORM_KEY = "Platform";
    private const string SEND_COUNT_KEY = "SendCount";
    private const string BACKEND_ADDITIONAL_DATA_KEY = "AdditionalData";
    private const string RECEIPT_STATUS_KEY = "ReceiptStatus";

    /// <summary>
    /// Shared by all validators; get_dispatch fills it on first use, and it stays null only while
    /// connecting returns null.
    /// </summary>
    private static Dispatch s_dispatch = null;

    public IAPReceiptValidator(IAPReceipt receipt, Platforms platform)
    {
        if (receipt == null)
        {
            throw new ArgumentException("Receipt missing");
        }

        IAPReceipt = receipt;
        Platform = platform;
        Status = ValidationStatus.Pending;
        // Until a result is set, the reason reads as unreachable. A validator that never finishes
        // therefore never reports Valid, which is the enum's zero value.
        DetailedStatus = DetailedValidationStatus.ServerUnreachable;
    }

    public IAPReceipt IAPReceipt { get; private set; }
    public Platforms Platform { get; private set; }
    public ValidationStatus Status { get; private set; }
    public DetailedValidationStatus DetailedStatus { get; private set; }

    private static Dispatch get_dispatch()
    {
        if (s_dispatch == null)
        {
            // Debug builds post to the development base address and other builds to production,
            // with the script name appended to either one.
            string path_str = (Debug.isDebugBuild ? DEV_URI : PRODUCTION_URI) + POST_PATH;
            s_dispatch = Dispatch.connect(path_str, string.Empty);
        }

        return s_dispatch;
    }

    /// <summary>
    /// Without a dispatch the call still finishes, as an Error, so the receipt is queued again.
    /// </summary>
    public override void send()
    {
        // Reset first so that a validator sent again after an Error reads as Pending while the new
        // request is out.
        Status = ValidationStatus.Pending;

        Dispatch dispatch = get_dispatch();
        if (dispatch == null)
        {
            set_result(DetailedValidationStatus.ServerUnreachable);
            invoke_on_call_finished_event();
            return;
        }

        Dictionary<string, object> send_data = new Dictionary<string, object>();
        send_data[RECEIPT_KEY] = IAPReceipt.receipt;
        send_data[RECEIPT_ID_KEY] = IAPReceipt.receipt_id;
        send_data[RECEIPT_VERSION_KEY] = IAPReceipt.version;
        send_data[SKU_KEY] = IAPReceipt.sku;
        send_data[GC_ID_KEY] = IAPReceipt.gc_id;
        send_data[USD_PRICE_KEY] = IAPReceipt.usd_price;
        // The platform is sent as its enum name, for example "Google", not as its number.
        send_data[PLATFORM_KEY] = Platform.ToString();
        send_data[SEND_COUNT_KEY] = IAPReceipt.send_count;
        // With no extra data, the key is left out rather than sent as null.
        if (IAPReceipt.backend_additional_data != null)
        {
            send_data[BACKEND_ADDITIONAL_DATA_KEY] = IAPReceipt.backend_additional_data;
        }

        // The reply, or its absence, is handled in process_server_response, which is passed here
        // as the callback.
        dispatch.send(send_data, process_server_response);
    }

    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        // A null reply, or one that carries the error key, becomes ServerError; set_result maps
        // that to Error, so the receipt is sent again.
        if (response_data == null || response_data.ContainsKey(ERROR_STR_KEY))
        {
            set_result(DetailedValidationStatus.ServerError);
            invoke_on_call_finished_event();
            return;
        }

        object value;
        Dictionary<string, object> data = null;
        if (response_data.TryGetValue(DATA_KEY, out value))
        {
            data = value as Dictionary<string, object>;
        }

        // The status must sit under ReceiptStatus, inside a dictionary held under the data key. If
        // any level is missing, null or of another type, the result is InvalidResponse.
        if (data == null || !data.TryGetValue(RECEIPT_STATUS_KEY, out value) || value == null)
        {
            set_result(DetailedValidationStatus.InvalidResponse);
            invoke_on_call_finished_event();
            return;
        }

        // The status may come as its number or its name.
        DetailedValidationStatus detailed_status;
        // For example, a reply value of 3 (read as the double 3) or the text "3.0" becomes "3",
        // which Enum.TryParse turns into DuplicateReceipt. "SkuMismatch" does not parse as a
        // number, so it goes to Enum.TryParse unchanged and is matched by name.
        string status_str = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        double status_number;
        if (double.TryParse(status_str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out status_number))
        {
            // Casting to long drops any fraction, so the text is always a plain integer before the
            // enum parse.
            status_str = ((long)status_number).ToString();
        }

        // IsDefined turns away numbers that parse but name no member, for example 7. Those
        // numbers, and names that match no member (the parse is case-sensitive), become
        // InvalidResponse.
        if (!Enum.TryParse(status_str, out detailed_status) || !Enum.IsDefined(typeof(DetailedValidationStatus), detailed_status))
        {
            detailed_status = DetailedValidationStatus.InvalidResponse;
        }

        set_result(detailed_status);
        invoke_on_call_finished_event();
    }

    /// <summary>
    /// Valid alone gives Valid, and the four rejection reasons give Bad. Every other value gives
    /// Error, including ServerError, ServerUnreachable and InvalidResponse set in this class.
    /// </summary>
    private void set_result(DetailedValidationStatus detailed_status)
    {
        DetailedStatus = detailed_status;

        switch (detailed_status)
        {
            case DetailedValidationStatus.Valid:
                Status = ValidationStatus.Valid;
                break;

            case DetailedValidationStatus.InvalidReceipt:
            case DetailedValidationStatus.InvalidSignature:
            case DetailedValidationStatus.DuplicateReceipt:
            case DetailedValidationStatus.SkuMismatch:
                Status = ValidationStatus.Bad;
                break;

            default:
                Status = ValidationStatus.Error;
                break;
        }
    }
}
