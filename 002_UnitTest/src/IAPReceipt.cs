/*
 * Holds one store purchase receipt with its send count, price, extra metric and backend data, and
 * a validation status. It also rebuilds a receipt list from the JSON text written for storage.
 * parse_receipts reads the top-level "receipts" array and builds each entry field by field onto a
 * receipt created without a new id. Only entries that pass validate are kept. The JsonConverter
 * attribute writes the status as its name, which is the form the case-insensitive Enum.Parse
 * expects when loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

public class IAPReceipt
{
    public enum ValidationStatus
    {
        Pending,
        Valid,
        Invalid
    }

    /// <summary>
    /// Set as version on every new receipt. A parsed receipt replaces it only when the stored
    /// version is non-empty.
    /// </summary>
    public const string RECEIPT_VERSION = "1";

    public string version;
    public string sku;
    public string receipt;
    public string receipt_id;
    public int send_count;
    public string gc_id;
    public string usd_price;
    public Dictionary<string, string> metrics_additional_data;
    public Dictionary<string, object> backend_additional_data;


    [JsonConverter(typeof(StringEnumConverter))]
    public ValidationStatus validation_status;

    /// <summary>
    /// With true, a fresh GUID id and a zero send count are set. With false, used when parsing, the
    /// id stays null and must come from the data, or validate rejects the entry.
    /// </summary>
    public IAPReceipt(bool generate_new_receipt_id)
    {
        if(generate_new_receipt_id)
        {
            send_count = 0;
            receipt_id = Guid.NewGuid().ToString();
        }

        version = RECEIPT_VERSION;
        gc_id = string.Empty;
        validation_status = ValidationStatus.Pending;
    }

    /*!
     *  Ensures that all needed components of a IAPReceipt are present
     *  The main use of this method is for deserialization of IAPReceipts
     */
    public bool validate()
    {
        // Receipt text, sku and id are required, and a negative send count is rejected. usd_price,
        // gc_id, version and the extra data are optional.
        if (string.IsNullOrEmpty(receipt)) return false;
        if (string.IsNullOrEmpty(sku)) return false;
        if (string.IsNullOrEmpty(receipt_id)) return false;
        if (send_count < 0) return false;

        return true;
    }

    // Parses the JSON format we wrote to the file.
    public static List<IAPReceipt> parse_receipts(string receipts_text)
    {
        List<IAPReceipt> receipts = new List<IAPReceipt>();

        Dictionary<string, object> dict = MiniJsonExtensions.dictionary_from_json(receipts_text);
        // Text that does not parse as a JSON object yields an empty list rather than null.
        if(dict == null) return receipts;

        foreach(var kv in dict)
        {
            switch(kv.Key)
            {
                case "receipts":
                    // A "receipts" value that is not a list becomes null through as, and
                    // parse_receipts_internal then adds nothing.
                    parse_receipts_internal(receipts, kv.Value as List<object>);
                    break;
            }
        }

        return receipts;
    }

    private static void parse_receipts_internal(List<IAPReceipt> receipts, List<object> data)
    {
        if(data == null) return;

        foreach(var item in data)
        {
            var dict = item as Dictionary<string, object>;
            // Entries that are not JSON objects are skipped.
            if(dict == null) continue;

            var receipt = new IAPReceipt(false);
            foreach(var kv in dict)
            {
                switch(kv.Key)
                {
                    case "receipt_id":
                        // A non-string value becomes null through as, which later fails validate
                        // and drops the entry.
                        receipt.receipt_id = kv.Value as string;
                        break;
                    case "send_count":
                        try
                        {
                            // Takes any value Convert can turn into an int. A value it cannot
                            // convert leaves send_count at 0, since the false constructor never
                            // sets it.
                            receipt.send_count = Convert.ToInt32(kv.Value);
                        }
                        catch
                        {
                        }
                        break;
                    case "receipt":
                        receipt.receipt = kv.Value as string;
                        break;
                    case "sku":
                        receipt.sku = kv.Value as string;
                        break;
                    case "gc_id":
                        receipt.gc_id = kv.Value as string;
                        break;
                    case "usd_price":
                        receipt.usd_price = kv.Value as string;
                        break;
                    case "metrics_additional_data":
                        var metrics_dict = kv.Value as Dictionary<string, object>;
                        if(metrics_dict != null)
                        {
                            receipt.metrics_additional_data = new Dictionary<string, string>();
                            foreach(var metrics_kv in metrics_dict)
                            {
                                // Metric values that are not strings are kept under their key as
                                // null rather than dropped.
                                receipt.metrics_additional_data[metrics_kv.Key] = metrics_kv.Value as string;
                            }
                        }
                        break;
                    case "backend_additional_data":
                        var backend_dict = kv.Value as Dictionary<string, object>;
                        if(backend_dict!= null)
                        {
                            receipt.backend_additional_data = backend_dict;
                        }
                        break;
                    case "validation_status":
                        var status = kv.Value as string;
                        try
                        {
                            // Matching ignores case, so "valid" and "Valid" both parse. A null or
                            // unknown name throws and falls back to Pending.
                            receipt.validation_status = (ValidationStatus)Enum.Parse(typeof(ValidationStatus), status, true);
                        }
                        catch(Exception)
                        {
                            receipt.validation_status = ValidationStatus.Pending;
                        }
                        break;
                    case "version":
                        var version = kv.Value as string;
                        if(!string.IsNullOrEmpty(version))
                        {
                            receipt.version = version;
                        }
                        break;
                }
            }

            if(!receipt.validate()) continue;
            receipts.Add(receipt);
        }

    }

    public override string ToString()
    {
        // Only the identifying fields and send count are included; price, status and the extra
        // data are left out.
        return string.Format( "sku: {0}\nreceipt: {1}\nreceipt_id: {2}\nsend_count: {3}\ngc_id: {4}" , sku, receipt, receipt_id, send_count, gc_id );
    }
}
