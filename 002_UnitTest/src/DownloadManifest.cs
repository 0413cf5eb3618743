using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Parsed form of the content-pack manifest. Build it with parse_manifest, which drops or nulls
/// sections that fail validation when asked to.
/// </summary>
public class DownloadManifest
{
    public DownloadManifest()
    {
        ManifestBaseInfo = new BaseInfo();
        BundleInfoList = new List<BundleInfo>();
    }

    // Manifest object is broken into two main chunks: base info and downloadable bundles info
    [JsonProperty("base_info")] public BaseInfo ManifestBaseInfo { get; protected set; }

    [JsonProperty("bundles_info")] public List<BundleInfo> BundleInfoList { get; protected set; }

    #region Validation

    public string serialize_to_json()
    {
        return JsonConvert.SerializeObject(this, Formatting.Indented);
    }

    /// <summary>
    /// True only when the base info survived parsing and at least one bundle was kept. Bundle
    /// validity is checked at parse time, not here.
    /// </summary>
    public bool validate()
    {
        if (ManifestBaseInfo == null)
        {
            return false;
        }

        if (BundleInfoList.is_null_or_empty())
        {
            return false;
        }

        return true;
    }

    #endregion // Validation

    #region Deserialization

    /// <summary>
    /// Returns a new DownloadManifest instance built from the provided JSON data
    /// </summary>
    /// <param name="manifest_text">JSON manifest text</param>
    /// <param name="fail_on_validation_error">Whether to return null upon encountering invalid manifest data</param>
    public static DownloadManifest parse_manifest(string manifest_text, bool fail_on_validation_error = true)
    {
        // A null result covers both malformed JSON and a top-level value that is not an object.
        Dictionary<string, object> data = manifest_text.dictionary_from_json();

        if (data == null)
        {
            return null;
        }

        // Check for the presence of a base info section
        // Base info section is required, lack of presence means the manifest is bad
        if (data.ContainsKey("base_info") == false)
        {
            return null;
        }

        // Start new manifest
        DownloadManifest manifest = new DownloadManifest();

        // Keys are handled in whatever order the dictionary yields them. Each section writes only
        // its own part, so the order does not matter.
        foreach (var kvp in data)
        {
            string key = kvp.Key;

            switch (key)
            {
                case "base_info":
                    parse_base_info(manifest, kvp.Value as Dictionary<string, object>, fail_on_validation_error);
                    break;

                case "bundles_info":
                    parse_bundles_info(manifest, kvp.Value as List<object>, fail_on_validation_error);
                    break;

                default:
                    // We might not recognize the key (this might be bad data), but will skip it instead of failing out
                    break;
            }
        }

        // With fail_on_validation_error false, a manifest with null base info or no bundles is
        // still returned to the caller.
        if (manifest.validate() == false &&
            fail_on_validation_error)
        {
            return null;
        }
        return manifest;
    }

    /// <summary>
    /// Fills manifest.ManifestBaseInfo in place. If validation fails in strict mode it is set to
    /// null, and the manifest's validate then rejects it.
    /// </summary>
    private static void parse_base_info(
        DownloadManifest manifest,
        Dictionary<string, object> data,
        bool fail_on_validation_error)
    {
        if (data == null)
        {
            return;
        }

        foreach (var kvp in data)
        {
            // A bad value, such as a non-numeric version, is skipped per key. That field keeps its
            // default of 0, which then fails validation.
            try
            {
                string key = kvp.Key;

                switch (key)
                {
                    case "manifest_file_version":
                        manifest.ManifestBaseInfo.manifest_file_version = Convert.ToInt32(kvp.Value);
                        break;

                    case "dlc_system_version":
                        manifest.ManifestBaseInfo.dlc_system_version = Convert.ToInt32(kvp.Value);
                        break;

                    case "additional_data":
                        manifest.ManifestBaseInfo.additional_data = kvp.Value as Dictionary<string, object>;
                        break;

                    default:
                        // We might not recognize the key (this might be bad data), but will skip it instead of failing out
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        if (manifest.ManifestBaseInfo.validate() == false &&
            fail_on_validation_error)
        {
            manifest.ManifestBaseInfo = null;
        }
    }

    /// <summary>
    /// Entries that are not objects are skipped silently. In strict mode, invalid bundles are
    /// dropped one by one rather than failing the whole list.
    /// </summary>
    private static void parse_bundles_info(
        DownloadManifest manifest,
        List<object> data,
        bool fail_on_validation_error)
    {
        if (data == null)
        {
            return;
        }

        foreach (object data_obj in data)
        {
            var data_list = data_obj as Dictionary<string, object>;

            if (data_list == null)
            {
                continue;
            }

            var bi = new BundleInfo();

            foreach (var kvp in data_list)
            {
                string key = kvp.Key;

                switch (key)
                {
                    case "bundle_id":
                        bi.bundle_id = kvp.Value as string; // bi.bundle_id is set to null if string conversion fails
                        break;

                    case "major_bundle_versions":
                        parse_major_bundle_versions(
                            bi,
                            kvp.Value as Dictionary<string, object>,
                            fail_on_validation_error
                        );
                        break;

                    default:
                        // We might not recognize the key (this might be bad data), but will skip it instead of failing out
                        break;
                }
            }

            if (bi.validate() == false &&
                fail_on_validation_error)
            {
                continue;
            }

            manifest.BundleInfoList.Add(bi);
        }
    }

    /// <summary>
    /// Keys are major version numbers as strings, e.g. "3". A key that does not convert to an int
    /// skips that whole version entry.
    /// </summary>
    private static void parse_major_bundle_versions(
        BundleInfo bundle_info,
        Dictionary<string, object> data,
        bool fail_on_validation_error)
    {
        if (data == null)
        {
            return;
        }

        foreach (var mbv_kvp in data)
        {
            int major_bundle_version;
            try
            {
                major_bundle_version = Convert.ToInt32(mbv_kvp.Key);
            }
            catch (Exception)
            {
                continue;
            }

            var info_map = mbv_kvp.Value as Dictionary<string, object>;

            if (info_map == null)
            {
                continue;
            }

            var ibi = new IndividualBundleInfo();
            ibi.major_bundle_version = major_bundle_version;

            foreach (var sub_kvp in info_map)
            {
                try
                {
                    string key = sub_kvp.Key;

                    switch (key)
                    {
                        case "minor_bundle_version":
                            ibi.minor_bundle_version = Convert.ToInt32(sub_kvp.Value);
                            break;

                        case "size_in_bytes":
                            ibi.size_in_bytes = Convert.ToInt64(sub_kvp.Value);
                            break;

                        case "md5":
                            ibi.md5 = sub_kvp.Value as string; // ibi.md5 is set to null if string conversion fails
                            break;

                        case "min_app_version":
                            ibi.min_app_version = sub_kvp.Value as string; // ibi.min_app_version is set to null if string conversion fails
                            break;

                        case "bundle_build_commit":
                            ibi.bundle_build_commit = sub_kvp.Value as string; // ibi.bundle_build_commit is set to null if string conversion fails
                            break;

                        case "additional_data":
                            ibi.additional_data = sub_kvp.Value as Dictionary<string, object>; // ibi.additional_data is set to null if dictionary conversion fails
                            break;

                        case "chunk_info":
                            parse_chunk_info(
                                ibi,
                                sub_kvp.Value as List<object>,
                                fail_on_validation_error
                            );
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }

            // In strict mode an invalid version entry is left out. The bundle can then end up with
            // no versions and fail its own validation.
            if (ibi.validate() == false &&
                fail_on_validation_error)
            {
                continue;
            }

            // With major 2 and minor 5 this gives "2.5" and 2.5f. Minor 10 gives "2.10", which
            // parses to 2.1f, so VersionFloat does not order minor versions above 9.
            ibi.VersionString = string.Format("{0}.{1}", ibi.major_bundle_version, ibi.minor_bundle_version);

            float version_float = 0;
            // Invariant culture keeps "." as the decimal separator whatever the device locale.
            if (!float.TryParse(ibi.VersionString, NumberStyles.Float, CultureInfo.InvariantCulture, out version_float))
            {
                continue;
            }
            ibi.VersionFloat = version_float;

            // Indexer assignment means a repeated major key replaces the earlier entry instead of
            // throwing.
            bundle_info.major_bundle_versions[major_bundle_version] = ibi;
        }
    }

    /// <summary>
    /// Unlike the other sections, there is no try/catch here. A non-numeric size throws out to
    /// parse_major_bundle_versions' per-key catch, and the remaining chunks are skipped.
    /// </summary>
    private static void parse_chunk_info(IndividualBundleInfo ibi, List<object> data, bool fail_on_validation_error)
    {
        if (data == null)
        {
            return;
        }

        foreach (object raw_ci in data)
        {
            var ci = raw_ci as Dictionary<string, object>;

            if (ci == null)
            {
                continue;
            }

            var cInfo = new ChunkInfo();

            foreach (var kvp in ci)
            {
                string key = kvp.Key;

                switch (key)
                {
                    case "size_in_bytes":
                        cInfo.size_in_bytes = Convert.ToInt64(kvp.Value);
                        break;

                    case "md5":
                        cInfo.md5 = kvp.Value as string; // cInfo.md5 is set to null if string conversion fails
                        break;
                }
            }

            // One invalid chunk in strict mode nulls the whole chunk list and stops parsing. This
            // makes the owning version fail validation.
            if (cInfo.validate() == false &&
                fail_on_validation_error)
            {
                ibi.chunk_info = null;
                return;
            }

            ibi.chunk_info.Add(cInfo);
        }
    }

    #endregion // Deserialization


    /// <summary>
    /// Base manifest info
    /// </summary>
    public class BaseInfo
    {
        /// <summary>
        /// Version number for the dlc system
        /// </summary>
        public int dlc_system_version;
        /// <summary>
        /// Manifest file format version number
        /// </summary>
        public int manifest_file_version;
        /// <summary>
        /// arbitrary keys and values platforms may use
        /// </summary>
        public Dictionary<string, object> additional_data; // nullable

        public BaseInfo()
        {

        }

        #region Validation

        public bool validate()
        {
            if (dlc_system_version < 1)
            {
                return false;
            }

            if (manifest_file_version < 1)
            {
                return false;
            }

            return true;
        }

        #endregion // Validation
    }

    /// <summary>
    ///  Description of a particular downloadable content pack
    /// </summary>
    public class BundleInfo
    {

        /// <summary>
        /// The name of the bundle which will be downloaded
        /// </summary>
        public string bundle_id;

        /// <summary>
        /// Maps major bundle version numbers to individual bundle info object
        /// </summary>
        public SortedDictionary<int, IndividualBundleInfo> major_bundle_versions;

        /// <summary>
        /// Reversed comparer, so enumeration yields the highest major version first.
        /// </summary>
        public BundleInfo()
        {
            major_bundle_versions = new SortedDictionary<int, IndividualBundleInfo>(
                FunctionalComparer<int>.Create((x, y) =>
                    {
                        if (x > y)
                        {
                            return -1;
                        }

                        if (x < y)
                        {
                            return 1;
                        }

                        return 0;
                    })
                );
        }

        #region Validation

        public bool validate()
        {
            if (string.IsNullOrEmpty(bundle_id))
            {
                return false;
            }

            if (major_bundle_versions.is_null_or_empty())
            {
                return false;
            }

            return true;
        }

        #endregion // Validation
    }

    /// <summary>
    /// Data for individual bundle spans, one individual bundle info mapped to the major bundle version
    /// </summary>
    public class IndividualBundleInfo
    {
        /// <summary>
        /// Lacking serialization flag, is set by the dictionary-like mapping of the major bundle version
        /// to the individual bundle info container
        /// </summary>
        [JsonIgnore]
        public int major_bundle_version;

        /// <summary>
        /// The latest incremental version of the bundle
        /// </summary>
        public int minor_bundle_version;
        /// <summary>
        /// Bundle size (in bytes)
        /// </summary>
        public long size_in_bytes;
        /// <summary>
        /// Checksum for file integrity
        /// </summary>
        public string md5;
        /// <summary>
        /// Minimum application version which can download and use the specified version of the bundle
        /// </summary>
        public string min_app_version;
        /// <summary>
        /// Identifier for the build which generated the asset
        /// </summary>
        public string bundle_build_commit; // nullable
        /// <summary>
        /// List of chunks which make up the complete bundle
        /// </summary>
        public List<ChunkInfo> chunk_info;
        /// <summary>
        /// arbitrary keys and values platforms may use
        /// </summary>
        public Dictionary<string, object> additional_data; // nullable

        /// <summary>
        /// String-concatenated form version number for printint clients
        /// </summary>
        [JsonIgnore]
        public string VersionString { get; set; }
        /// <summary>
        /// Floating point version number for consumption by the timeline system
        /// </summary>
        [JsonIgnore]
        public float VersionFloat { get; set; }


        public IndividualBundleInfo()
        {
            chunk_info = new List<ChunkInfo>();
        }

        #region Validation

        public bool validate()
        {
            if (major_bundle_version < 0)
            {
                return false;
            }

            if (minor_bundle_version < 0)
            {
                return false;
            }

            if (size_in_bytes <= 0)
            {
                return false;
            }

            // Expects the 32-character hex form of an MD5 digest.
            if (string.IsNullOrEmpty(md5) ||
                md5.Length != 32) // hard coding since comparisons need this data to be right
            {
                return false;
            }

            if (string.IsNullOrEmpty(min_app_version))
            {
                return false;
            }

            if (chunk_info.is_null_or_empty())
            {
                return false;
            }

            return true;
        }

        #endregion // Validation
    }

    public class ChunkInfo
    {
        /// <summary>
        /// Chunk size (in bytes)
        /// </summary>
        public long size_in_bytes;
        /// <summary>
        /// Checksum for file integrity
        /// </summary>
        public string md5;

        public ChunkInfo()
        {

        }


        #region Validation

        public bool validate()
        {
            if (size_in_bytes <= 0)
            {
                return false;
            }

            if (string.IsNullOrEmpty(md5) ||
                md5.Length != 32) // hard coding since comparisons need this data to be right
            {
                return false;
            }

            return true;
        }

        #endregion // Validation
    }
}
