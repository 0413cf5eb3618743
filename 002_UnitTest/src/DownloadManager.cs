using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// This component downloads, caches, and loads Unity 5 AssetBundles, and it should work on all platforms.
/// </summary>
public class DownloadManager : MonoBehaviour {
   #region Static, Definitions
   /// <summary>
   /// One WaitForSeconds instance is shared by every poll iteration.
   /// </summary>
   private static readonly YieldInstruction DOWNLOAD_QUEUE_POLL_YIELD = new WaitForSeconds( 1.0f );

   /// <summary>
   /// Trigerred when the system is ready to be used, which is after the manifest is downloaded and processed.
   /// This is triggered once after startup and is never called again.
   /// </summary>
   public static event Action on_system_ready_event = null;

   /// <summary>
   /// Triggered when the system cannot init.
   /// This is a fatal error and the system cannot be used after this point.
   /// </summary>
   public static event Action on_system_init_failed_event = null;

   /// <summary>
   /// Triggered when a new manifest is downloaded from the server and loaded into the system.
   /// </summary>
   public static event Action on_new_manifest_downloaded_event = null;

   /// <summary>
   /// Triggered when a bundle is downloaded from the server and is written to the cache.
   /// The bundle_id is passed along with this event.
   /// </summary>
   public static event Action<string> on_bundle_download_succeeded_event = null;

   /// <summary>
   /// Triggered when there is an error downloading or writing a bundle to the cache.
   /// The bundle_id and error status are passed along with this event.
   /// </summary>
   public static event Action<string, ErrorStatus> on_bundle_download_failed_event = null;

   /// <summary>
   /// Triggered when a bundle is successfully loaded into memory, async.
   /// The bundle_id and the AssetBundle are passed along with this event.
   /// </summary>
   public static event Action<string, AssetBundle> on_bundle_load_succeeded_event = null;

   /// <summary>
   /// Triggered when a bundle cannot be loaded into memory, async.
   /// The bundle_id is passed along with this event.
   /// </summary>
   public static event Action<string> on_bundle_load_failed_event = null;

   /// <summary>
   /// Triggered when the cache is cleared.
   /// </summary>
   public static event Action on_cache_cleared_event = null;
   #endregion // Static, Definitions

   #region Static, Instance
   private static DownloadManager s_instance = null;
   private static bool s_has_init_been_called = false;

   /// <summary>
   /// Get the singleton instance.
   /// </summary>
   public static DownloadManager Instance {
      get {
         // The manager object is found by name or created on first access, then kept across scene
         // loads.
         if ( s_instance == null ) {
            GameObject go = GameObject.Find( MANAGER_OBJECT_NAME );
            if ( go == null ) {
               go = new GameObject( MANAGER_OBJECT_NAME );
            }

            s_instance = go.GetComponent<DownloadManager>();
            if ( s_instance == null ) {
               s_instance = go.AddComponent<DownloadManager>();
            }
            DontDestroyOnLoad( go );
         }

         return s_instance;
      }
   }
   #endregion // Static, Instance

   #region Attributes
   private const string MANAGER_OBJECT_NAME = "DownloadManager";
   private const string MANIFEST_SAVE_FILENAME = "manifest.json";
   private const string BASE_PRODUCTION_URL = "https://dlc.studio.example";
   private const string BASE_DEVELOPMENT_URL = "https://s3.amazonaws.com/dlc-dev.studio.example";
   private const string MANIFEST_PRODUCTION_URL = "https://dlc-manifest.studio.example/dlc.php";
   private const string MANIFEST_DEVELOPMENT_URL = "https://dlc-manifest-dev.studio.example/dlc.php";
   public const int DLC_SYSTEM_VERSION = 1;
   private const int MAX_CONCURRENT_DOWNLOADS = 3;
   private const int NUM_MANIFEST_RETRIES = 3;
   private const double MANIFEST_CHECK_INTERVAL_SECONDS = 300.0;

   private const string VERSION_PREFIX = "-v";
   private const string PARTIAL_PREFIX = "-part";

   private const string NAME_DATA_KEY = "Name";
   private const string VERSION_DATA_KEY = "Version";
   private const string ERROR_DATA_KEY = "Error";
   private const string PATH_DATA_KEY = "Path";
   private const string WIFI_ONLY_DATA_KEY = "WifiOnly";
   private const string AUTO_RESUME_DATA_KEY = "AutoResume";
   private const string DISK_SPACE_AVAILABLE_KEY = "DiskSpaceAvailable";
   private const string ADDITIONAL_DATA_KEY = "AdditionalData";

   /// <summary>
   /// Returns whether the system is ready.
   /// </summary>
   public bool IsSystemReady { get; private set; }

   /// <summary>
   /// Get the download base URL.
   /// </summary>
   public string BaseDownloadUrl { get { return UnityEngine.Debug.isDebugBuild ? BASE_DEVELOPMENT_URL : BASE_PRODUCTION_URL; } }

   /// <summary>
   /// Get the URL to the manifest redirect on the server.
   /// The final manifest URL can be found in the response to this URL, unless there is an error with the request.
   /// </summary>
   public string ManifestDownloadUrl { get { return UnityEngine.Debug.isDebugBuild ? MANIFEST_DEVELOPMENT_URL : MANIFEST_PRODUCTION_URL; } }

   /// <summary>
   /// Get the directory into which all the downloaded asset bundles are cached.
   /// </summary>
   public string CacheDirectory { get { return Path.Combine( Application.persistentDataPath, "AssetBundles" ); } }

   /// <summary>
   /// Whether the manager is busy downloading a file, including the manifest.
   /// </summary>
   public bool IsBusy { get { return m_is_downloading_manifest || m_active_download_requests.Count > 0 || m_download_request_queue.Count > 0; } }

   /// <summary>
   /// Whether the download manager should always download a fresh manifest from the server (PlayerPrefs bool).
   /// </summary>
   public bool IsForceManifest {
      // This defaults to 1, so the first run with no saved preference always downloads the
      // manifest.
      get { return PlayerPrefs.GetInt( "ForceDownloadManifest", 1 ) == 1; }
      set { PlayerPrefs.SetInt( "ForceDownloadManifest", value ? 1 : 0 ); }
   }

   private string Platform { get { return Platforms.IsiOS ? "ios" : "android"; } }
   private bool m_is_downloading_manifest = false;
   private bool m_ever_received_manifest_url = false;
   private DownloadManifest m_download_manifest = null;

   // Asset Bundle Management
   private Dictionary<string, BundleMetadata> m_cached_asset_bundles = new Dictionary<string, BundleMetadata>();
   private Dictionary<string, BundleMetadata> m_partially_cached_asset_bundles = new Dictionary<string, BundleMetadata>();
   private Dictionary<string, ChunkedDownloadRequest> m_active_download_requests = new Dictionary<string, ChunkedDownloadRequest>();
   private Dictionary<string, ChunkedDownloadRequest> m_download_request_queue = new Dictionary<string, ChunkedDownloadRequest>();
   private HashSet<string> m_active_load_bundle_requests = new HashSet<string>();
   private Dictionary<string, AssetBundle> m_loaded_asset_bundles = new Dictionary<string, AssetBundle>();

   // Bundles available to download according to the current manifest.
   private Dictionary<string, DownloadManifest.IndividualBundleInfo> m_available_bundle_infos = new Dictionary<string, DownloadManifest.IndividualBundleInfo>();

   // Manifest Freshness
   private DateTime m_last_manifest_check_time = new DateTime();
   private bool m_need_to_recheck_files_on_disk = false;

   /// <summary>
   /// Low level error status for anything that goes wrong.
   /// </summary>
   public enum ErrorStatus {
      None = 0,
      UnknownError,
      SystemNotReady,
      NotEnoughDiskSpace,
      DownloadError,
      DiskWriteError,
      FilesizeMismatch,
      WifiUnavailable,
      UnavailableBundleId
   }

   // Used to represent a chunked download request.
   private class ChunkedDownloadRequest {
      private bool m_in_progress = false;
      public string BundleID { get; set; }
      public string VersionString { get; set; }
      public float VersionFloat { get; set; }
      public int NumRetriesPerChunk { get; set; }
      public int TotalChunks { get; set; }
      public int CurrentChunk { get; set; }
      public List<string> ChunkHashes { get; set; }
      public long TotalSizeInBytes { get; set; }
      public bool WifiOnly { get; set; }
      public bool AutoResume { get; set; }
      public bool AutoLoad { get; set; }
      public int NumHashFailuresOnCurrentChunk { get; private set; }
      public float TotalProgress { get; private set; }
      public DownloadRequest Request { get; private set; }
      private Stopwatch m_stopwatch = new Stopwatch();

      public event Action<ChunkedDownloadRequest> on_chunk_succeeded_event;
      public event Action<ChunkedDownloadRequest> on_chunk_failed_event;
      public event Action<ChunkedDownloadRequest> on_chunk_hash_failed_event;

      public ChunkedDownloadRequest() { }

      public void download_current_chunk() {
         // While a chunk is in flight, repeated calls are ignored, so a chunk is never requested
         // twice at once. The flag is cleared only by the success or failure listener.
         if ( !m_in_progress ) {
            m_in_progress = true;

            // If the manifest lists no hash for this chunk index, null is passed as the expected
            // hash.
            string chunk_hash = ChunkHashes.is_index_valid( CurrentChunk ) ? ChunkHashes[CurrentChunk] : null;
            // The URL path must match the server layout: system version, game id, platform, bundle
            // id, then "<id>-v<version>-part<chunk>".
            string chunk_url = string.Format( "{0}/v{1}/{2}/{3}/bundles/{4}/{5}-v{6}-part{7}", DownloadManager.Instance.BaseDownloadUrl, DLC_SYSTEM_VERSION, AppIDs.InternalGameID, DownloadManager.Instance.Platform, BundleID, BundleID, VersionString, CurrentChunk );
            Request = new DownloadRequest( chunk_url, NumRetriesPerChunk, chunk_hash );
            Request.on_progress_update_event += on_progress_update_listener;
            Request.on_succeeded_event += on_download_request_succeeded_listener;
            Request.on_hash_failed_event += on_download_request_hash_failed_listener;
            Request.on_failed_event += on_download_request_failed_listener;
            Request.send();
         }
      }

      private void on_download_request_succeeded_listener( DownloadRequest request ) {
         Request.on_progress_update_event -= on_progress_update_listener;
         Request.on_succeeded_event -= on_download_request_succeeded_listener;
         Request.on_hash_failed_event -= on_download_request_hash_failed_listener;
         Request.on_failed_event -= on_download_request_failed_listener;

         NumHashFailuresOnCurrentChunk = 0;
         m_in_progress = false;

         if ( on_chunk_succeeded_event != null ) {
            on_chunk_succeeded_event( this );
         }
      }

      private void on_download_request_failed_listener( DownloadRequest request ) {
         Request.on_progress_update_event -= on_progress_update_listener;
         Request.on_succeeded_event -= on_download_request_succeeded_listener;
         Request.on_hash_failed_event -= on_download_request_hash_failed_listener;
         Request.on_failed_event -= on_download_request_failed_listener;

         m_in_progress = false;

         if ( on_chunk_failed_event != null ) {
            on_chunk_failed_event( this );
         }
      }

      private void on_download_request_hash_failed_listener( DownloadRequest request, string computed_hash ) {
         NumHashFailuresOnCurrentChunk++;

         Dictionary<string, string> additional_data = new Dictionary<string, string>() {
                { "BundleID", BundleID },
                { VERSION_DATA_KEY, VersionString },
                { "CurrentChunk", CurrentChunk.ToString() },
                { "Uri", request.Uri },
                { "ExpectedHash", request.MD5 },
                { "ComputedHash", computed_hash }
            };
         Metrics.track_event( new MetricEventData(
            "ChunkHashFailed",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> { { ADDITIONAL_DATA_KEY, additional_data.to_json() } }
         ), MetricsLevel.Normal );

         if ( on_chunk_hash_failed_event != null ) {
            on_chunk_hash_failed_event( this );
         }
      }

      private void on_progress_update_listener( float progress ) {
         // Overall progress is completed chunks plus the fraction of the current chunk, divided by
         // the total. For example, half of chunk 1 out of 4 gives (0.5 + 1) / 4 = 0.375.
         TotalProgress = (float) ( progress + CurrentChunk ) / TotalChunks;
      }

      public override string ToString() {
         return string.Format( "BundleID: {0}, Version: {1}, CurrentChunk: {2}, TotalChunks: {3}, TotalSizeInBytes: {4}", BundleID, VersionString, CurrentChunk, TotalChunks, TotalSizeInBytes );
      }

      [System.Diagnostics.Conditional( "DEBUG" )]
      [System.Diagnostics.Conditional( "UNITY_EDITOR" )]
      private void restart_stopwatch() {
         m_stopwatch.Reset();
         m_stopwatch.Start();
      }

      [System.Diagnostics.Conditional( "DEBUG" )]
      [System.Diagnostics.Conditional( "UNITY_EDITOR" )]
      private void stop_stopwatch() {
         m_stopwatch.Stop();
      }
   }

   // Holds some metadata for a cached or partially cached bundle.
   private class BundleMetadata {
      public string BundleID;
      public string VersionString;
      public float VersionFloat;
      public int CurrentChunk;
      public FileInfo FileInfo;
   }
   #endregion // Attributes

   #region System Init
   public void initialize() {
      // Singleton-ish, don't init the system more than once.
      if ( s_has_init_been_called ) {
         return;
      }
      s_has_init_been_called = true;

      // Without a usable cache directory, the failure event fires and nothing else is set up.
      // IsSystemReady then never becomes true.
      DirectoryInfo cache_directory = create_or_get_cache_directory();

      // Only proceed if the cache directory can be created and used.
      if ( cache_directory == null ) {
         if ( on_system_init_failed_event != null ) {
            on_system_init_failed_event();
         }
         return;
      }

      // Determine what's on the disk and whether we can use it through the cached manifest.
      determine_and_prune_files_on_disk();
      load_cached_manifest();

      // Try getting a new manifest from the server.
      download_server_manifest();

      // Register for events.
      SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
      NetworkStateManager.OnConnectedEvent += on_network_connected_listener;

      // Start coroutines.
      CoroutineManager.Instance.start_coroutine( this, "download_queue_poll_coroutine", download_queue_poll_coroutine() );
   }

   private DirectoryInfo create_or_get_cache_directory() {
      DirectoryInfo cache_directory = null;

      // First make sure the cache directory exists (should only fail in extreme corner cases).
      try {
         cache_directory = Directory.CreateDirectory( CacheDirectory );
      }
      catch ( Exception e ) {
         Metrics.track_event( new MetricEventData(
            "CreateCacheDirectoryFailed",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> { { ERROR_DATA_KEY, e.Message } }
         ), MetricsLevel.Normal );
         return null;
      }

      return cache_directory;
   }

   /// <summary>
   /// Determine what's on disk it and clean up any old versions or keep incomplete downloads.
   /// </summary>
   private void determine_and_prune_files_on_disk() {
      DirectoryInfo cache_directory = create_or_get_cache_directory();
      if ( cache_directory == null ) {
         return;
      }

      // We process the files alphabetically, which should put later versions of bundles after earlier versions.
      FileInfo[] all_cached_files = cache_directory.GetFiles();
      // Sorting by name puts files in a stable order. Which file wins is still decided by the
      // version numbers in process_file_against_all_cached_files.
      Array.Sort( all_cached_files, ( x, y ) => x.Name.CompareTo( y.Name ) );

      // Determine what's on disk.  Partially downloaded bundles are stored separately.
      m_partially_cached_asset_bundles.Clear();
      m_cached_asset_bundles.Clear();
      bool has_loaded_file_been_pruned = false;
      foreach ( FileInfo cache_fi in all_cached_files ) {
         // Ignore the manifest and manifest backup files.
         if ( cache_fi.Name.EndsWith( ".json" ) ) {
            continue;
         }

         // Extract the bundle data from the file name.
         BundleMetadata cache_bundle_data = parse_bundle_filename( cache_fi );
         if ( cache_bundle_data == null ) {
            continue;
         }

         // Process the file, remove any older versions that already exist or take the place of ones that do exist.
         bool pruned_loaded_bundle = process_file_against_all_cached_files( cache_bundle_data );
         if ( pruned_loaded_bundle ) {
            has_loaded_file_been_pruned = true;
         }
      }
      // This is set after every scan, so it is cleared once a rescan finds nothing blocked by a
      // loaded bundle.
      m_need_to_recheck_files_on_disk = has_loaded_file_been_pruned;

      // Do an additional pass of the cached complete files against the partial ones to delete any oudated partial downloads.
      process_cached_complete_files_against_cached_partial_files();
   }

   private BundleMetadata parse_bundle_filename( FileInfo fi ) {
      // Skip any unrecognized files.
      int version_index = fi.Name.LastIndexOf( VERSION_PREFIX, StringComparison.OrdinalIgnoreCase );
      if ( version_index < 0 ) {
         return null;
      }

      // Extract the version and bundle id.
      string bundle_id = fi.Name.Substring( 0, version_index );
      // Parsing example: "pack-v1.5-part3" splits at the last "-v" into id "pack" and "1.5-part3",
      // then into version "1.5" and chunk 3. "pack-v1.5" gives chunk -1, meaning complete. Replace
      // removes every "-v" in the tail, not only the first.
      string version_string = fi.Name.Substring( version_index ).Replace( VERSION_PREFIX, null );

      // Extract the chunk number.
      string float_version_string = version_string;
      string chunk_number_string = string.Empty;
      int chunk_number = -1;
      int partial_index = version_string.IndexOf( PARTIAL_PREFIX, StringComparison.OrdinalIgnoreCase );
      if ( partial_index >= 0 ) {
         float_version_string = version_string.Substring( 0, partial_index );
         chunk_number_string = version_string.Substring( partial_index ).Replace( PARTIAL_PREFIX, null );
         // A file with an unreadable chunk number or version is skipped and stays on disk
         // untouched.
         if ( !int.TryParse( chunk_number_string, out chunk_number ) ) {
            return null;
         }
      }

      // Convert the version to a float for easy comparison.
      float version_float = 0.0f;
      if ( !float.TryParse( float_version_string, out version_float ) ) {
         return null;
      }

      return new BundleMetadata { BundleID = bundle_id, VersionString = float_version_string, VersionFloat = version_float, CurrentChunk = chunk_number, FileInfo = fi };
   }

   private bool process_file_against_all_cached_files( BundleMetadata bundle_data ) {
      // Complete and partial files are tracked in separate maps, so a bundle can have one entry of
      // each.
      bool is_partial = bundle_data.CurrentChunk >= 0;
      bool image_prune = false;
      Dictionary<string, BundleMetadata> cached_files = is_partial ? m_partially_cached_asset_bundles : m_cached_asset_bundles;
      BundleMetadata cached_bundle_data = null;

      if ( cached_files.TryGetValue( bundle_data.BundleID, out cached_bundle_data ) ) {
         // Determine which version is greater, discarded the cached version or the bundle data.
         if ( is_partial ) {
            // For partial files the newer version wins. At equal versions, the higher chunk wins
            // because it holds more data.
            if ( bundle_data.VersionFloat > cached_bundle_data.VersionFloat ) {
               image_prune = true;
            }
            else if ( bundle_data.VersionFloat == cached_bundle_data.VersionFloat && bundle_data.CurrentChunk > cached_bundle_data.CurrentChunk ) {
               image_prune = true;
            }
         }
         else {
            // For complete files, only a strictly higher version replaces the recorded one. Equal
            // or lower versions are deleted.
            image_prune = ( bundle_data.VersionFloat > cached_bundle_data.VersionFloat );
         }

         // Prune the loser and keep the new winner.
         if ( image_prune ) {
            // Cannot touch a loaded bundle, so tell the system to recheck the files afterwards.
            // This can only happen on startup.
            if ( !is_partial && m_loaded_asset_bundles.ContainsKey( bundle_data.BundleID ) ) {
               return true;
            }

            delete_file( cached_bundle_data.FileInfo );
            cached_files[bundle_data.BundleID] = bundle_data;
         }
         else {
            delete_file( bundle_data.FileInfo );
         }
      }
      else {
         cached_files[bundle_data.BundleID] = bundle_data;
      }

      return false;
   }

   private void process_cached_complete_files_against_cached_partial_files() {
      foreach ( KeyValuePair<string, BundleMetadata> kvp in m_cached_asset_bundles ) {
         string key = kvp.Key;
         BundleMetadata bundle_data = kvp.Value;

         BundleMetadata partial_file_data = null;
         if ( !m_partially_cached_asset_bundles.TryGetValue( key, out partial_file_data ) ) {
            continue;
         }

         // A partial download at the same or an older version than a complete file is redundant
         // and is removed.
         if ( bundle_data.VersionFloat >= partial_file_data.VersionFloat ) {
            delete_file( partial_file_data.FileInfo );
            m_partially_cached_asset_bundles.Remove( key );
         }
      }
   }

   private void on_application_resume_listener( bool should_start_new_session ) {
      try_download_server_manifest();
   }

   private void on_network_connected_listener( bool is_connected ) {
      if ( is_connected ) {
         try_download_server_manifest();
      }
   }
   #endregion // System Init

   #region Manifest / Server Communication
   /// <summary>
   /// Load the manifest from the cache if it exists, otherwise use the bundled default manifest.
   /// If the bundled default manifest is newer than the cached one, it is used and written to the cache.
   /// </summary>
   private void load_cached_manifest() {
      // Default to the cached manifest.
      string manifest_text = null;
      try {
         manifest_text = File.ReadAllText( Path.Combine( CacheDirectory, MANIFEST_SAVE_FILENAME ) );
      }
      catch ( Exception ) {
         // Ignore this error.
      }

      // If the manifest doesn't exist, then use the bundled manifest.
      // The bundled manifest will only exist in ios or android.
      string path = string.Format( "DLC/{0}/default-manifest-{1}", AppIDs.InternalGameID, Platform );
      TextAsset default_manifest_text_asset = Resources.Load( path ) as TextAsset;
      // Without a bundled default, the cached manifest text is used if it exists.
      if ( default_manifest_text_asset == null ) {
         if ( !string.IsNullOrEmpty( manifest_text ) ) {
            m_download_manifest = DownloadManifest.parse_manifest( manifest_text, true );
         }
         return;
      }
      string default_manifest_text = default_manifest_text_asset.text;
      DownloadManifest default_manifest = DownloadManifest.parse_manifest( default_manifest_text, true );
      m_download_manifest = default_manifest;

      // Check to see if the cached manifest is newer than the bundled one.
      // This can happen if the cache persists after an app update and the bundled manifest is newer.
      bool write_default_manifest = true;
      if ( !string.IsNullOrEmpty( manifest_text ) ) {
         DownloadManifest cached_manifest = DownloadManifest.parse_manifest( manifest_text, true );
         // The cached manifest is kept unless the bundled one has a strictly higher
         // manifest_file_version. This covers an app update that ships a newer default manifest.
         if ( cached_manifest != null && cached_manifest.ManifestBaseInfo.manifest_file_version >= default_manifest.ManifestBaseInfo.manifest_file_version ) {
            m_download_manifest = cached_manifest;
            write_default_manifest = false;
         }
      }

      // Cache the default manifest.
      if ( write_default_manifest ) {
         try {
            File.WriteAllText( Path.Combine( CacheDirectory, MANIFEST_SAVE_FILENAME ), default_manifest_text );
         }
         catch ( Exception ) {
            // Ignore this error.
         }
      }
   }

   /// <summary>
   /// This method always downloads a fresh manifest from the server.
   /// This method is useful in automated tests.
   /// </summary>
   public void force_download_server_manifest() {
      IsForceManifest = true;
      determine_and_prune_files_on_disk();
      download_server_manifest();
   }

   /// <summary>
   /// Try downloading the server manifest again.
   /// </summary>
   private void try_download_server_manifest() {
      // If the manifest url was received, and we don't need to redownload it due to time, return immediately.
      if ( !m_ever_received_manifest_url || DateTime.UtcNow > m_last_manifest_check_time.AddSeconds( MANIFEST_CHECK_INTERVAL_SECONDS ) ) {
         download_server_manifest();
      }
   }

   private void download_server_manifest() {
      // Only one manifest fetch runs at a time. handle_get_manifest_finished clears the flag on
      // every completion path.
      if ( m_is_downloading_manifest ) {
         return;
      }
      m_is_downloading_manifest = true;

      // The first request returns the real manifest URL, not the manifest itself.
      string manifest_url = string.Format( "{0}?key=v{1}/{2}/{3}", ManifestDownloadUrl, DLC_SYSTEM_VERSION, AppIDs.InternalGameID, Platform );
      DownloadRequest req = new DownloadRequest( manifest_url, NUM_MANIFEST_RETRIES );
      req.on_succeeded_event += on_get_manifest_url_succeeded_listener;
      req.on_failed_event += on_get_manifest_url_failed_listener;
      req.send();
   }

   private void on_get_manifest_url_succeeded_listener( DownloadRequest request ) {
      // Unhook listeners.
      request.on_succeeded_event -= on_get_manifest_url_succeeded_listener;
      request.on_succeeded_event -= on_get_manifest_url_failed_listener;

      // Make sure the response text is not empty.
      string real_manifest_url = request.Text;
      if ( string.IsNullOrEmpty( real_manifest_url ) ) {
         // do not track metric
         handle_get_manifest_finished( false );
         return;
      }

      // Extract the version number from the real URL with a string search.
      int version_index = real_manifest_url.LastIndexOf( VERSION_PREFIX, StringComparison.OrdinalIgnoreCase );
      if ( version_index < 0 ) {
         // do not track metric
         handle_get_manifest_finished( false );
         return;
      }
      // The version is the number after the last "-v" with ".json" removed. For example,
      // "...manifest-v12.json" gives 12.
      string new_version_string = real_manifest_url.Substring( version_index ).Replace( VERSION_PREFIX, null ).Replace( ".json", null );

      // Parse the new version number.
      int new_version = 0;
      if ( !int.TryParse( new_version_string, out new_version ) ) {
         // do not track metric
         handle_get_manifest_finished( false );
         return;
      }

      // This is a successful request, so suppress manifest checks for 5 minutes.
      m_ever_received_manifest_url = true;
      m_last_manifest_check_time = System.DateTime.UtcNow;

      // If we should force download a new manifest(testing) or if the new version is greater than the current version, download the new manifest.
      if ( IsForceManifest || new_version > m_download_manifest.ManifestBaseInfo.manifest_file_version ) {
         if ( IsForceManifest ) {
            IsForceManifest = false;
         }
         DownloadRequest manifest_request = new DownloadRequest( real_manifest_url, NUM_MANIFEST_RETRIES );
         manifest_request.on_succeeded_event += on_download_manifest_succeeded_listener;
         manifest_request.on_failed_event += on_download_manifest_failed_listener;
         manifest_request.send();
      }
      else {
         // No new manifest, we can proceed as is.
         handle_get_manifest_finished( false );
      }
   }

   private void on_get_manifest_url_failed_listener( DownloadRequest request ) {
      request.on_succeeded_event -= on_get_manifest_url_succeeded_listener;
      request.on_succeeded_event -= on_get_manifest_url_failed_listener;

      Dictionary<string, string> additional_data = new Dictionary<string, string> {
                { "Uri", request.Uri },
                { "ResponseCode", request.ResponseCode.ToString() },
                { ERROR_DATA_KEY, request.ErrorMessage }
            };
      Metrics.track_event( new MetricEventData(
         "GetManifestUrlFailed",
         "CyleBex",
         "DLC",
         new Dictionary<string, string> { { ADDITIONAL_DATA_KEY, additional_data.to_json() } }
      ), MetricsLevel.Normal );

      handle_get_manifest_finished( false );
   }

   private void on_download_manifest_succeeded_listener( DownloadRequest request ) {
      request.on_succeeded_event -= on_download_manifest_succeeded_listener;
      request.on_failed_event -= on_download_manifest_failed_listener;

      string manifest_text = request.Text;
      DownloadManifest new_manifest = DownloadManifest.parse_manifest( manifest_text, true );
      if ( new_manifest == null ) {
         handle_get_manifest_finished( false );
         return;
      }

      // Save the new manifest to the cache.
      try {
         // The in-memory manifest is replaced only after the text is written to disk, so memory
         // and cache agree.
         File.WriteAllText( Path.Combine( CacheDirectory, MANIFEST_SAVE_FILENAME ), request.Text );
         m_download_manifest = new_manifest;

         handle_get_manifest_finished( true );
      }
      catch ( Exception ) {
         handle_get_manifest_finished( false );
      }
   }

   /// <summary>
   /// Continue with no new manifest when manifest download failed.
   /// </summary>
   private void on_download_manifest_failed_listener( DownloadRequest request ) {
      request.on_succeeded_event -= on_download_manifest_succeeded_listener;
      request.on_failed_event -= on_download_manifest_failed_listener;

      Dictionary<string, string> additional_data = new Dictionary<string, string> {
                { "Uri", request.Uri },
                { "ResponseCode", request.ResponseCode.ToString() },
                { ERROR_DATA_KEY, request.ErrorMessage }
            };
      Metrics.track_event( new MetricEventData(
         "GetManifestFileFailed",
         "CyleBex",
         "DLC",
         new Dictionary<string, string> { { ADDITIONAL_DATA_KEY, additional_data.to_json() } }
      ), MetricsLevel.Normal );

      handle_get_manifest_finished( false );
   }

   private void handle_get_manifest_finished( bool did_download_new_manifest ) {
      // This should always proceed, whether the manifest is downloaded from the server, loaded from the cache, or not downloaded or loaded at all (manifest is in memory).

      // Determine which bundles are available for use.
      determine_available_bundles_for_download();

      // Remove any outdated bundles according to the manifest.
      prune_bundles_using_manifest_info();

      // Flip the bool that the system is ready.
      m_is_downloading_manifest = false;
      // on_system_ready_event fires only on the first completion, even when that completion failed
      // to get a new manifest.
      if ( !IsSystemReady ) {
         IsSystemReady = true;
         if ( on_system_ready_event != null ) {
            on_system_ready_event();
         }
      }

      if ( did_download_new_manifest && on_new_manifest_downloaded_event != null ) {
         on_new_manifest_downloaded_event();
      }
   }

   /// <summary>
   /// Determine what bundles can be downloaded using the current app version, manifest version, and hard-coded app id.
   /// This method sets a member variable so that the bundle ids are accessible elsewhere.
   /// </summary>
   private void determine_available_bundles_for_download() {
      if ( m_available_bundle_infos == null || m_download_manifest == null ) {
         return;
      }
      m_available_bundle_infos.Clear();

      // Go through the bundles in the manifest.
      foreach ( DownloadManifest.BundleInfo bundle in m_download_manifest.BundleInfoList ) {
         // Go through the major bundle versions in descending order.
         foreach ( KeyValuePair<int, DownloadManifest.IndividualBundleInfo> kvp in bundle.major_bundle_versions ) {
            // Determine the bundle's minimum app version.
            float bundle_min_app_version = 0.0f;
            if ( !float.TryParse( kvp.Value.min_app_version, out bundle_min_app_version ) ) {
               continue;
            }

            // Store the highest major bundle info that meets the app version requirement.
            if ( bundle_min_app_version <= AppInfo.Instance.Version ) {
               m_available_bundle_infos[bundle.bundle_id] = kvp.Value;
               break;
            }
         }
      }
   }

   /// <summary>
   /// Using the manifest, prune any cached asset bundle that needs to be re-downloaded.
   /// This can happen if the bundle is no longer in the manifest, or if a partial download is outdated or has an unexpected size.
   /// Loaded bundles will be done at the next app launch.
   /// </summary>
   private void prune_bundles_using_manifest_info() {
      // Collect the bundle ids of bundles to be removed.
      List<string> cached_removal = new List<string>();
      List<string> partial_removal = new List<string>();

      // Partial removal before load to avoid the risk of loading a partial file.
      foreach ( KeyValuePair<string, BundleMetadata> kvp in m_cached_asset_bundles ) {
         string bundle_id = kvp.Key;
         BundleMetadata cache_data = kvp.Value;

         // Check for a bundle id in the manifest.
         DownloadManifest.IndividualBundleInfo manifest_bundle_info;
         // A cached bundle missing from the manifest is deleted, unless it is loaded. In that
         // case, deletion waits for the rescan after unload.
         if ( !m_available_bundle_infos.TryGetValue( bundle_id, out manifest_bundle_info ) ) {
            if ( m_loaded_asset_bundles.ContainsKey( bundle_id ) ) {
               m_need_to_recheck_files_on_disk = true;
            }
            // Bundle not in the memory, delete from the cache and mark it for removal.
            else {
               delete_file( cache_data.FileInfo );
               cached_removal.Add( bundle_id );
            }
            continue;
         }

         // Check for a bundle version in the manifest that is greater than the one that's cached.
         if ( manifest_bundle_info.VersionFloat <= cache_data.VersionFloat ) {
            continue;
         }
         if ( m_loaded_asset_bundles.ContainsKey( bundle_id ) ) {
            m_need_to_recheck_files_on_disk = true;
         }
         else {
            delete_file( cache_data.FileInfo );
            cached_removal.Add( bundle_id );
         }
      }

      // Completely remove partially downloaded bundles that are outdated or not in the manifest.
      foreach ( KeyValuePair<string, BundleMetadata> kvp in m_partially_cached_asset_bundles ) {
         string bundle_id = kvp.Key;
         BundleMetadata bundle_data = kvp.Value;

         // Check for a bundle id in the manifest.
         DownloadManifest.IndividualBundleInfo manifest_bundle_info;
         if ( !m_available_bundle_infos.TryGetValue( bundle_id, out manifest_bundle_info ) ) {
            delete_file( bundle_data.FileInfo );
            partial_removal.Add( bundle_id );
            continue;
         }

         // Check for a manifest bundle version that is newer than the partial bundle.
         if ( manifest_bundle_info.VersionFloat > bundle_data.VersionFloat ) {
            delete_file( bundle_data.FileInfo );
            partial_removal.Add( bundle_id );
            continue;
         }

         // Check for a manifest bundle version that is older than the partial bundle where it won't be removed by the cache reconstruction utility.
         // This is to clean things up after botched QA tests.
         if ( manifest_bundle_info.VersionFloat < bundle_data.VersionFloat ) {
            continue;
         }

         // Determine the expected file size of the partial bundle.
         bool invalid_index = false;
         long expected_file_size = 0;
         // The expected size of a partial file is the sum of chunk sizes 0 through CurrentChunk
         // inclusive. For example, chunk sizes 100, 100 and 50 with CurrentChunk 1 give 200 bytes.
         for ( int chunk_number = 0; chunk_number <= bundle_data.CurrentChunk; chunk_number++ ) {
            if ( manifest_bundle_info.chunk_info.is_index_valid( chunk_number ) ) {
               expected_file_size += manifest_bundle_info.chunk_info[chunk_number].size_in_bytes;
            }
            else {
               invalid_index = true;
               break;
            }
         }

         // Check for a bad index.
         if ( invalid_index ) {
            delete_file( bundle_data.FileInfo );
            partial_removal.Add( bundle_id );
            continue;
         }

         // Check to make sure the partial file size is the same as the expected file size.
         if ( bundle_data.FileInfo.Length != expected_file_size ) {
            delete_file( bundle_data.FileInfo );
            partial_removal.Add( bundle_id );
            continue;
         }
      }

      // Remove the outdated/invalid cached bundles from the data structures.
      foreach ( string bundle_id in cached_removal ) {
         m_cached_asset_bundles.Remove( bundle_id );
      }

      // Remove the outdated/invalid partial bundles from the data structures.
      foreach ( string bundle_id in partial_removal ) {
         m_partially_cached_asset_bundles.Remove( bundle_id );
      }
   }
   #endregion // Manifest / Server Communication

   #region Queue / Download
   /// <summary>
   /// Get a float in the range [0, 1] for how far along the download process the bundle id is.
   /// This information is available for cached bundles, active and queued download requests, and for previously cached bundles after the cache has been loaded.
   /// </summary>
   /// <returns>Float in the range [0, 1]; 0 is not started or not available; 1 is fully downloaded and cached.</returns>
   public float get_download_progress( string bundle_id ) {
      if ( bundle_id == null ) {
         return 0.0f;
      }

      // Cached is always 100%.
      if ( m_cached_asset_bundles.ContainsKey( bundle_id ) ) {
         return 1.0f;
      }

      // Bundle is not cached but might be partially cached or actively downloading or queued for download.
      ChunkedDownloadRequest cdr = null;

      // Active requests.
      if ( m_active_download_requests.TryGetValue( bundle_id, out cdr ) ) {
      }
      // Download queue.
      else if ( m_download_request_queue.TryGetValue( bundle_id, out cdr ) ) {
         // CDR found in download queue
      }

      // CDR found, either in active requests or in the queue.
      if ( cdr != null ) {
         return cdr.TotalProgress;
      }

      // Partially downloaded bundles.
      BundleMetadata partial_metadata = null;
      if ( m_partially_cached_asset_bundles.TryGetValue( bundle_id, out partial_metadata ) ) {
         DownloadManifest.IndividualBundleInfo bundle_info;
         if ( !m_available_bundle_infos.TryGetValue( bundle_id, out bundle_info ) ) {
            return 0.0f;
         }
         int total_chunks = bundle_info.chunk_info.Count;
         // Progress counts the chunks fully stored. For example, CurrentChunk 1 of 3 chunks
         // returns 2/3. The manifest's current chunk count is used, so this is only meaningful
         // while the partial file matches that manifest entry.
         return ( (float) ( partial_metadata.CurrentChunk + 1 ) / (float) total_chunks );
      }

      // Bundle appears to not be cached.
      return 0.0f;
   }

   /// <summary>
   /// Returns whether the bundle id has a new version available for download.
   /// </summary>
   public bool has_new_version( string bundle_id ) {
      DownloadManifest.IndividualBundleInfo bundle_info;
      if ( !m_available_bundle_infos.TryGetValue( bundle_id, out bundle_info ) ) {
         return false;
      }

      BundleMetadata cached_bundle_data;
      if ( !m_cached_asset_bundles.TryGetValue( bundle_id, out cached_bundle_data ) ) {
         return true;
      }

      if ( bundle_info.VersionFloat > cached_bundle_data.VersionFloat ) {
         return true;
      }

      return false;
   }

   /// <summary>
   /// Download the specified bundle if it is available.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <param name="wifi_only">Download over WiFi only</param>
   /// <param name="auto_resume">Pause the download instead of cancelling it when going out of WiFi, if wifi_only is true.</param>
   /// <param name="auto_load">Load the bundle immediately after download</param>
   /// <param name="num_retries">Number of retries per chunk.</param>
   public void download_bundle( string bundle_id, bool wifi_only = false, bool auto_resume = false, bool auto_load = false, int num_retries = 0 ) {
      if ( !IsSystemReady ) {
         invoke_bundle_download_failed_event( bundle_id, ErrorStatus.SystemNotReady );
         return;
      }

      if ( bundle_id == null ) {
         invoke_bundle_download_failed_event( bundle_id, ErrorStatus.UnavailableBundleId );
         return;
      }

      // Return early if the bundle is already available on disk.
      if ( m_cached_asset_bundles.ContainsKey( bundle_id ) ) {
         if ( on_bundle_download_succeeded_event != null ) {
            on_bundle_download_succeeded_event( bundle_id );
         }

         if ( auto_load ) {
            load_bundle_async( bundle_id );
         }

         return;
      }

      // If the bundle download is already active or in the queue, just override the request params and return.
      ChunkedDownloadRequest cdr = null;
      if ( m_active_download_requests.TryGetValue( bundle_id, out cdr ) ) {
         // CDR found in active requests
      }
      else if ( m_download_request_queue.TryGetValue( bundle_id, out cdr ) ) {
         // CDR found in queue
      }
      // A duplicate request updates only WifiOnly and AutoResume. AutoLoad and the retry count
      // keep the values of the first request.
      if ( cdr != null ) {
         if ( cdr.WifiOnly != wifi_only ) {
            cdr.WifiOnly = wifi_only;
         }
         if ( cdr.AutoResume != auto_resume ) {
            cdr.AutoResume = auto_resume;
         }
         return;
      }

      // Stop processing if the requested bundle id is not available in the manifest.
      DownloadManifest.IndividualBundleInfo bundle_info = null;
      if ( !m_available_bundle_infos.TryGetValue( bundle_id, out bundle_info ) ) {
         invoke_bundle_download_failed_event( bundle_id, ErrorStatus.UnavailableBundleId );
         return;
      }

      // Do an initial disk space check.
      if ( !DeviceUtilities.is_enough_space_available( CacheDirectory, bundle_info.size_in_bytes ) ) {
         invoke_bundle_download_failed_event( bundle_id, ErrorStatus.NotEnoughDiskSpace );
         return;
      }

      // Using the current manifest data, create a ChunkedDownloadRequest.
      List<string> chunk_hashes = new List<string>( bundle_info.chunk_info.Select( x => x.md5 ) );
      int current_chunk = 0;

      // If the bundle has already been at least partially downloaded, resume the download from where it left off.
      BundleMetadata partial_metadata = null;
      if ( m_partially_cached_asset_bundles.TryGetValue( bundle_id, out partial_metadata ) ) {

         // Check to see if the partial download should be discarded.
         bool discard_partial = false;
         // Resume starts at the chunk after the last one stored in the partial file.
         current_chunk = partial_metadata.CurrentChunk + 1;

         // Check for a bad chunk index.
         if ( !bundle_info.chunk_info.is_index_valid( current_chunk ) ) {
            discard_partial = true;
         }

         // Check if the partial bundle is the wrong version.
         else if ( partial_metadata.VersionString != bundle_info.VersionString ) {
            discard_partial = true;
         }

         // Discard the partial download.
         if ( discard_partial ) {
            delete_file( partial_metadata.FileInfo );
            m_partially_cached_asset_bundles.Remove( bundle_id );
            current_chunk = 0;
         }
      }

      // Create the chunked download request.
      ChunkedDownloadRequest chunked_download_request = new ChunkedDownloadRequest();
      chunked_download_request.BundleID = bundle_id;
      chunked_download_request.VersionString = bundle_info.VersionString;
      chunked_download_request.VersionFloat = bundle_info.VersionFloat;
      chunked_download_request.NumRetriesPerChunk = num_retries;
      chunked_download_request.TotalChunks = chunk_hashes.Count;
      chunked_download_request.CurrentChunk = current_chunk;
      chunked_download_request.ChunkHashes = chunk_hashes;
      chunked_download_request.TotalSizeInBytes = bundle_info.size_in_bytes;
      chunked_download_request.WifiOnly = wifi_only;
      chunked_download_request.AutoResume = auto_resume;
      chunked_download_request.AutoLoad = auto_load;

      // Add it to the queue and initiate the download if the active downloads are below the maximum.
      m_download_request_queue[bundle_id] = chunked_download_request;
      refresh_download_queue();

      // Will not be tracked if the metrics system has not yet been initialized.
      if ( !Singleton<Metrics>.Instance.Initialized ) {
         return;
      }

      Metrics.track_event( new MetricEventData(
         "DownloadRequested",
         "CyleBex",
         "DLC",
         new Dictionary<string, string> {
                { NAME_DATA_KEY, chunked_download_request.BundleID },
                { VERSION_DATA_KEY, bundle_info.VersionString },
                { WIFI_ONLY_DATA_KEY, chunked_download_request.WifiOnly.ToString() },
                { AUTO_RESUME_DATA_KEY, chunked_download_request.AutoResume.ToString() }
            }
      ), MetricsLevel.Normal );
   }

   /// <summary>
   /// Chunk was successfully downloaded.
   /// </summary>
   private void on_chunk_succeeded_listener( ChunkedDownloadRequest cdr ) {
      // Chunk files are named "<id>-v<version>-part<n>", where n is the highest chunk already in
      // the file. Each new chunk is appended to the part(n-1) file, which is then renamed to part
      // n. For example, with a three-chunk bundle "pack" at version 1.5, chunk 0 creates
      // pack-v1.5-part0. Chunk 1 is appended to that file, which becomes pack-v1.5-part1. After
      // chunk 2, the file is renamed to pack-v1.5.
      int last_successful_chunk_number = cdr.CurrentChunk - 1;

      // Move the newly downloaded file to the cache.
      string last_partial_file_name = cdr.BundleID + VERSION_PREFIX + cdr.VersionString + PARTIAL_PREFIX + last_successful_chunk_number;
      string last_partial_file_path = Path.Combine( CacheDirectory, last_partial_file_name );
      string current_partial_file_name = cdr.BundleID + VERSION_PREFIX + cdr.VersionString + PARTIAL_PREFIX + cdr.CurrentChunk;
      string current_partial_file_path = Path.Combine( CacheDirectory, current_partial_file_name );

      // Determine if the previous bundle is there.
      if ( cdr.CurrentChunk > 0 && !File.Exists( last_partial_file_path ) ) {
         handle_disk_write_error( cdr, "Previous chunk is missing!", last_partial_file_path );
         return;
      }

      // Determine the write path depending on if this is the first chunk of a download.
      string write_path = current_partial_file_path;
      // For chunk 0 the "last" path ends in part-1 and never exists, so the data goes straight
      // into the part0 file.
      if ( File.Exists( last_partial_file_path ) ) {
         write_path = last_partial_file_path;
      }

      // Append the current chunk into the file path.
      try {
         using ( FileStream fs = new FileStream( write_path, FileMode.Append, FileAccess.Write ) ) {
            fs.Write( cdr.Request.Data, 0, cdr.Request.Data.Length );
         }
      }
      catch ( Exception e ) {
         handle_disk_write_error( cdr, e.Message, write_path );
         return;
      }

      // Only move the partially downloaded file for all but the first chunk.
      if ( cdr.CurrentChunk > 0 ) {
         try {
            File.Move( last_partial_file_path, current_partial_file_path );
         }
         catch ( Exception e ) {
            handle_disk_write_error( cdr, e.Message, current_partial_file_path );
            return;
         }
      }

      // This partially cached file can be used by the cache reconstruction algorithm to resume partial downloads later on.
      BundleMetadata partial_metadata = null;
      if ( m_partially_cached_asset_bundles.TryGetValue( cdr.BundleID, out partial_metadata ) ) {
         partial_metadata.CurrentChunk = cdr.CurrentChunk;
         partial_metadata.FileInfo = new FileInfo( current_partial_file_path );
      }
      else {
         partial_metadata = new BundleMetadata();
         partial_metadata.BundleID = cdr.BundleID;
         partial_metadata.VersionString = cdr.VersionString;
         partial_metadata.VersionFloat = cdr.VersionFloat;
         partial_metadata.CurrentChunk = cdr.CurrentChunk;
         partial_metadata.FileInfo = new FileInfo( current_partial_file_path );
         m_partially_cached_asset_bundles[cdr.BundleID] = partial_metadata;
      }

      // Handle more chunks, if there are any.
      if ( cdr.CurrentChunk < cdr.TotalChunks - 1 ) {
         cdr.CurrentChunk++;

         // Check for a non-mobile network and a wifi_only restriction.  This race condition can happen after a successful use of UIWebView.
         DeviceUtilities.NetworkType network_type = DeviceUtilities.get_current_network_type();
         // Only a NonMobile network satisfies a Wi-Fi-only request. The network is rechecked
         // between chunks because it can change mid-download.
         if ( network_type != DeviceUtilities.NetworkType.NonMobile && cdr.WifiOnly ) {
            // With auto resume, the request goes back to the queue with its advanced CurrentChunk,
            // and refresh_download_queue restarts it when Wi-Fi returns. Without auto resume, the
            // request is dropped, but its partial file stays on disk.
            if ( cdr.AutoResume ) {
               // Add the cdr back to the queue.
               m_active_download_requests.Remove( cdr.BundleID );
               m_download_request_queue[cdr.BundleID] = cdr;

               // Unhook from the cdr listeners.
               cdr.on_chunk_succeeded_event -= on_chunk_succeeded_listener;
               cdr.on_chunk_failed_event -= on_chunk_failed_listener;
            }
            else {
               m_active_download_requests.Remove( cdr.BundleID );
               cdr.on_chunk_succeeded_event -= on_chunk_succeeded_listener;
               cdr.on_chunk_failed_event -= on_chunk_failed_listener;
               invoke_bundle_download_failed_event( cdr.BundleID, ErrorStatus.WifiUnavailable, cdr );
            }

            return;
         }

         // Regular case, download the next chunk
         cdr.download_current_chunk();
      }
      else {
         // The bundle leaves the partial and active maps before the final rename. Even if the
         // rename fails, it is no longer tracked as resumable or active.
         m_partially_cached_asset_bundles.Remove( cdr.BundleID );
         m_active_download_requests.Remove( cdr.BundleID );

         // Unhook from the cdr listeners.
         cdr.on_chunk_succeeded_event -= on_chunk_succeeded_listener;
         cdr.on_chunk_failed_event -= on_chunk_failed_listener;

         // Move the partially downloaded file to its final location.
         string final_file_name = cdr.BundleID + VERSION_PREFIX + cdr.VersionString;
         string final_file_path = Path.Combine( CacheDirectory, final_file_name );
         try {
            File.Move( current_partial_file_path, final_file_path );
         }
         catch ( Exception e ) {
            handle_disk_write_error( cdr, e.Message, final_file_path );
            return;
         }

         // Update the metadata and store it in the cache data structure.
         BundleMetadata cached_metadata = partial_metadata;
         // A CurrentChunk of -1 marks complete-bundle metadata, the same value
         // parse_bundle_filename gives a file with no "-part" suffix.
         cached_metadata.CurrentChunk = -1;
         cached_metadata.FileInfo = new FileInfo( final_file_path );

         // Do a final check to make sure the final file size is expected.
         if ( cached_metadata.FileInfo.Length != cdr.TotalSizeInBytes ) {
            delete_file( cached_metadata.FileInfo );
            invoke_bundle_download_failed_event( cdr.BundleID, ErrorStatus.FilesizeMismatch, cdr );
            return;
         }

         // Save the bundle in the cache metadata structure, unless an already-loaded bundle needs to be pruned from the cache (at next app launch).
         if ( m_loaded_asset_bundles.ContainsKey( cdr.BundleID ) ) {
            m_need_to_recheck_files_on_disk = true;
         }
         else {
            m_cached_asset_bundles[cdr.BundleID] = cached_metadata;
         }

         if ( on_bundle_download_succeeded_event != null ) {
            on_bundle_download_succeeded_event( cdr.BundleID );
         }
         Metrics.track_event( new MetricEventData(
            "DownloadSucceeded",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> {
                    { NAME_DATA_KEY, cdr.BundleID },
                    { VERSION_DATA_KEY, cached_metadata.VersionString },
                    { WIFI_ONLY_DATA_KEY, cdr.WifiOnly.ToString() },
                    { AUTO_RESUME_DATA_KEY, cdr.AutoResume.ToString() }
                }
         ), MetricsLevel.Normal );

         if ( cdr.AutoLoad ) {
            if ( !m_loaded_asset_bundles.ContainsKey( cdr.BundleID ) ) {
               load_bundle_async( cdr.BundleID );
            }
         }
      }
   }

   /// <summary>
   /// Chunk failed to download.
   /// </summary>
   private void on_chunk_failed_listener( ChunkedDownloadRequest cdr ) {
      cdr.on_chunk_succeeded_event -= on_chunk_succeeded_listener;
      cdr.on_chunk_failed_event -= on_chunk_failed_listener;
      m_active_download_requests.Remove( cdr.BundleID );

      // Place the chunked download request back into the queue for later retry if auto resume is enabled and we have retries left.
      if ( cdr.AutoResume && cdr.NumHashFailuresOnCurrentChunk < cdr.NumRetriesPerChunk + 1 ) {
         m_download_request_queue[cdr.BundleID] = cdr;
      }

      // Report network error.
      else {
         invoke_bundle_download_failed_event( cdr.BundleID, ErrorStatus.DownloadError, cdr );
      }
   }

   /// <summary>
   /// Handle disk write errors.
   /// On Android, disk full exceptions hit this error path.
   /// </summary>
   private void handle_disk_write_error( ChunkedDownloadRequest cdr, string error_message, string path ) {
      // The request is dropped from the active map but its listeners stay attached. Its partial
      // file is left on disk for a later resume.
      m_active_download_requests.Remove( cdr.BundleID );

      ErrorStatus error_status = ErrorStatus.DiskWriteError;

      // Treat "disk full" errors as a lack of disk space.
      if ( error_message.IndexOf( "disk full", StringComparison.OrdinalIgnoreCase ) >= 0 ) {
         error_status = ErrorStatus.NotEnoughDiskSpace;
      }

      invoke_bundle_download_failed_event( cdr.BundleID, error_status, cdr );

      // Collect some additional data about disk strings.
      long free_space = DeviceUtilities.get_available_space( CacheDirectory );
      Dictionary<string, string> additional_data = new Dictionary<string, string> {
                { PATH_DATA_KEY, path }
            };
      Metrics.track_event( new MetricEventData(
         "DiskWriteError",
         "CyleBex",
         "DLC",
         new Dictionary<string, string> {
                { NAME_DATA_KEY, cdr.BundleID },
                { VERSION_DATA_KEY, cdr.VersionString },
                { WIFI_ONLY_DATA_KEY, cdr.WifiOnly.ToString() },
                { AUTO_RESUME_DATA_KEY, cdr.AutoResume.ToString() },
                { DISK_SPACE_AVAILABLE_KEY, free_space.ToString() },
                { ERROR_DATA_KEY, error_message },
                { ADDITIONAL_DATA_KEY, additional_data.to_json() }
            }
      ), MetricsLevel.Normal );
   }

   private void invoke_bundle_download_failed_event( string bundle_id, ErrorStatus error_status, ChunkedDownloadRequest cdr = null ) {
      if ( on_bundle_download_failed_event != null ) {
         on_bundle_download_failed_event( bundle_id, error_status );
      }

      Metrics.track_event( new MetricEventData(
         "DownloadFailed",
         "CyleBex",
         "DLC",
         new Dictionary<string, string> {
                { NAME_DATA_KEY, bundle_id },
                { VERSION_DATA_KEY, cdr != null ? cdr.VersionString : string.Empty },
                { WIFI_ONLY_DATA_KEY, cdr != null ? cdr.WifiOnly.ToString() : string.Empty },
                { AUTO_RESUME_DATA_KEY, cdr != null ? cdr.AutoResume.ToString() : string.Empty },
                { ERROR_DATA_KEY, error_status.ToString() }
            }
      ), MetricsLevel.Normal );
   }

   private IEnumerator download_queue_poll_coroutine() {
      while ( true ) {
         refresh_download_queue();
         yield return DOWNLOAD_QUEUE_POLL_YIELD;
      }
   }

   /// <summary>
   /// Check for new downloads in the queue and download them if applicable.
   /// </summary>
   private void refresh_download_queue() {
      // Early-out if there's nothing to download.
      if ( m_download_request_queue.Count == 0 ) {
         return;
      }

      // Determine whether another download request can be added to the active queue: check against the max limit.
      if ( m_active_download_requests.Count < MAX_CONCURRENT_DOWNLOADS ) {
         // Determine the current network.
         DeviceUtilities.NetworkType network_type = DeviceUtilities.get_current_network_type();

         // Go through the download queue to see if a legal download request can be made (wifi constraint vs cellular).
         ChunkedDownloadRequest cdr = null;
         // Only the first queued request allowed on the current network is started per call. The
         // 1-second poll then ramps active downloads up to MAX_CONCURRENT_DOWNLOADS.
         foreach ( KeyValuePair<string, ChunkedDownloadRequest> kvp in m_download_request_queue ) {
            // Constraint not met.
            if ( network_type != DeviceUtilities.NetworkType.NonMobile && kvp.Value.WifiOnly ) {
               continue;
            }

            // Constraint was met or there are no constraints.
            cdr = kvp.Value;
            break;
         }

         // Move a request from the queue if possible.
         if ( cdr != null ) {
            // Move from the queue to the active downloads.
            m_download_request_queue.Remove( cdr.BundleID );
            m_active_download_requests[cdr.BundleID] = cdr;

            // Hook up actions.
            cdr.on_chunk_succeeded_event += on_chunk_succeeded_listener;
            cdr.on_chunk_failed_event += on_chunk_failed_listener;

            // Download the next chunk.
            cdr.download_current_chunk();
         }
      }
   }
   #endregion // Queue / Download

   #region Load
   /// <summary>
   /// Load the cached asset bundle into memory synchronously.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>AssetBundle if ready, null on error or if load is async</returns>
   public AssetBundle load_bundle( string bundle_id ) {
      if ( bundle_id == null ) {
         return null;
      }

      AssetBundle asset_bundle;

      // Bundle is already loaded, just return it.
      if ( m_loaded_asset_bundles.TryGetValue( bundle_id, out asset_bundle ) ) {
         return asset_bundle;
      }

      // Bail early if the bundle is async loading.
      if ( m_active_load_bundle_requests.Contains( bundle_id ) ) {
         return null;
      }

      // If the bundle has been cached, load it into memory and cache the result.
      BundleMetadata bundle_data = null;
      if ( m_cached_asset_bundles.TryGetValue( bundle_id, out bundle_data ) ) {
         // Invoke AssetBundle's "decompress and load" functionality to write the asset bundle to memory.
         string bundle_path = Path.Combine( CacheDirectory, bundle_id + VERSION_PREFIX + bundle_data.VersionString );

         // Collect some metrics about bundle size and load time.
         Stopwatch metrics_watch = Stopwatch.StartNew();

         try {
            asset_bundle = AssetBundle.LoadFromFile( bundle_path );
         }
         // On Android, Unity will throw a SecurityException when it's outta space.
         catch ( Exception ) {
            asset_bundle = null;
         }

         // Other AssetBundle bugs cause LoadFromFile to occasionally return null.
         if ( asset_bundle == null ) {
            delete_file( bundle_path );
            m_cached_asset_bundles.Remove( bundle_id );
            Metrics.track_event( new MetricEventData(
               "LoadFailed",
               "CyleBex",
               "DLC",
               new Dictionary<string, string> {
                        { NAME_DATA_KEY, bundle_id },
                        { VERSION_DATA_KEY, bundle_data.VersionString }
                    }
            ), MetricsLevel.Normal );
            return null;
         }

         metrics_watch.Stop();

         // Cache the loaded bundle in memory.
         m_loaded_asset_bundles[bundle_id] = asset_bundle;
      }

      return asset_bundle;
   }

   /// <summary>
   /// Load the cached asset bundle into memory asynchronously.
   /// Additional async requests are not allowed while the main thread is blocked for potentially long periods of time.
   /// During the couroutine, we wait for the initial async load to finish and then wait for the end of the frame before proceeding (required in Android, not in iOS).
   /// Another frame is required before async requests are allowed.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   public void load_bundle_async( string bundle_id ) {
      if ( bundle_id == null ) {
         if ( on_bundle_load_failed_event != null ) {
            on_bundle_load_failed_event( bundle_id );
         }
         return;
      }

      StartCoroutine( load_bundle_coroutine( bundle_id ) );
   }

   private IEnumerator load_bundle_coroutine( string bundle_id ) {
      // Bail early if we're already loading the bundle.
      if ( m_active_load_bundle_requests.Contains( bundle_id ) ) {
         yield break;
      }

      m_active_load_bundle_requests.Add( bundle_id );

      // Check to see if it's already loaded.  This is superfluous because of the above check, but is kept around for forwards-compatibility.
      AssetBundle asset_bundle;
      if ( m_loaded_asset_bundles.TryGetValue( bundle_id, out asset_bundle ) ) {
         m_active_load_bundle_requests.Remove( bundle_id );
         // The success event is delayed to the end of a later frame, the same as a fresh load.
         yield return null;
         yield return new WaitForEndOfFrame();

         if ( on_bundle_load_succeeded_event != null ) {
            on_bundle_load_succeeded_event( bundle_id, asset_bundle );
         }
         yield break;
      }

      // If the bundle has been cached, load it into memory and cache the result.
      BundleMetadata bundle_data = null;
      if ( !m_cached_asset_bundles.TryGetValue( bundle_id, out bundle_data ) ) {
         m_active_load_bundle_requests.Remove( bundle_id );

         if ( on_bundle_load_failed_event != null ) {
            on_bundle_load_failed_event( bundle_id );
         }
         yield break;
      }

      string bundle_path = Path.Combine( CacheDirectory, bundle_id + VERSION_PREFIX + bundle_data.VersionString );

      // Invoke AssetBundle's "decompress and load" functionality to write the asset bundle to memory.
      Stopwatch watch = Stopwatch.StartNew();
      AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync( bundle_path );
      yield return request;

      // Attempt to fetch the loaded bundle.
      try {
         asset_bundle = request.assetBundle;
      }
      catch ( Exception ) {
         asset_bundle = null;
      }

      // Other AssetBundle bugs cause LoadFromFileAsync to occasionally return null on Android.
      if ( asset_bundle == null ) {
         m_active_load_bundle_requests.Remove( bundle_id );

         // Clean up the bad bundle and inform the user of failure.
         delete_file( bundle_path );
         m_cached_asset_bundles.Remove( bundle_id );
         if ( on_bundle_load_failed_event != null ) {
            on_bundle_load_failed_event( bundle_id );
         }
         Metrics.track_event( new MetricEventData(
            "LoadAsyncFailed",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> {
                    { NAME_DATA_KEY, bundle_id },
                    { VERSION_DATA_KEY, bundle_data.VersionString }
                }
         ), MetricsLevel.Normal );
         yield break;
      }
      watch.Stop();

      // Additionally wait two frames to protect underlying engine loading code running on the main thread from an async request.
      yield return GameHelper.WAIT_FOR_END_OF_FRAME;
      yield return GameHelper.WAIT_FOR_END_OF_FRAME;

      // Cache the loaded bundle in memory.
      m_loaded_asset_bundles[bundle_id] = asset_bundle;
      m_active_load_bundle_requests.Remove( bundle_id );

      // Trigger the load callback.
      yield return null;
      yield return new WaitForEndOfFrame();
      if ( on_bundle_load_succeeded_event != null ) {
         on_bundle_load_succeeded_event( bundle_id, asset_bundle );
      }
   }

   /// <summary>
   /// Get the loaded bundle, if it exists.
   /// </summary>
   public AssetBundle get_loaded_bundle( string bundle_id ) {
      if ( bundle_id == null ) {
         return null;
      }

      AssetBundle bundle;
      m_loaded_asset_bundles.TryGetValue( bundle_id, out bundle );
      return bundle;
   }
   #endregion // Load

   #region Bundle Info
   /// <summary>
   /// Use the current manifest to get all bundle ids that are available to download.
   /// </summary>
   /// <returns>List of bundle ids</returns>
   public List<string> get_available_bundle_ids() {
      return m_available_bundle_infos.Keys.ToList();
   }

   /// <summary>
   /// Use the cache manifest to get all the bundle ids that are cached.
   /// </summary>
   /// <returns>List of bundle ids</returns>
   public List<string> get_cached_bundle_ids() {
      return m_cached_asset_bundles.Keys.ToList();
   }

   /// <summary>
   /// Whether the bundle id is actively downloading.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>True if the bundle is actively downloading, false otherwise</returns>
   public bool is_bundle_download_active( string bundle_id ) {
      if ( bundle_id == null ) {
         return false;
      }
      return m_active_download_requests.ContainsKey( bundle_id );
   }

   /// <summary>
   /// Whether the bundle is queued for download.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>True if the bundle has a queued chunked download request, false otherwise</returns>
   public bool is_bundle_download_queued( string bundle_id ) {
      if ( bundle_id == null ) {
         return false;
      }
      return m_download_request_queue.ContainsKey( bundle_id );
   }

   /// <summary>
   /// Whether the cached bundle is actively downloading or queued for download.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>True if the bundle has an active or queued chunked download request, false otherwise</returns>
   public bool is_bundle_download_active_or_queued( string bundle_id ) {
      return is_bundle_download_active( bundle_id ) || is_bundle_download_queued( bundle_id );
   }

   /// <summary>
   /// Whether the cached bundle has been downloaded to disk.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>True if the bundle has been cached, false otherwise</returns>
   public bool is_bundle_downloaded( string bundle_id ) {
      if ( bundle_id == null ) {
         return false;
      }
      return m_cached_asset_bundles.ContainsKey( bundle_id );
   }

   /// <summary>
   /// Whether a loaded bundle is in memory.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   /// <returns>True if the bundle is loaded, false otherwise</returns>
   public bool is_bundle_loaded( string bundle_id ) {
      if ( bundle_id == null ) {
         return false;
      }
      return m_loaded_asset_bundles.ContainsKey( bundle_id );
   }

   /// <summary>
   /// Get the bundle size in bytes, or -1.
   /// </summary>
   /// <param name="bundle_id">Bundle ID</param>
   public long get_bundle_size_in_bytes( string bundle_id ) {
      if ( bundle_id == null ) {
         return -1;
      }
      DownloadManifest.IndividualBundleInfo bundle_info = null;
      if ( !m_available_bundle_infos.TryGetValue( bundle_id, out bundle_info ) ) {
         return -1;
      }
      return bundle_info.size_in_bytes;
   }

   /// <summary>
   /// Get the manifest additional data for a bundle, or null.
   /// </summary>
   /// <param name="bundle_id"></param>
   public Dictionary<string, object> get_bundle_additional_data( string bundle_id ) {
      if ( bundle_id == null ) {
         return null;
      }
      DownloadManifest.IndividualBundleInfo bundle_info = null;
      if ( !m_available_bundle_infos.TryGetValue( bundle_id, out bundle_info ) ) {
         return null;
      }
      return bundle_info.additional_data;
   }
   #endregion // Bundle Info

   #region Cache / Delete
   /// <summary>
   /// Unload an AssetBundle with the option to destroy all Objects loaded from it, including in-use ones.
   /// </summary>
   public void unload_bundle( string bundle_id, bool unload_all_loaded_objects ) {
      if ( bundle_id == null ) {
         return;
      }
      AssetBundle bundle;
      if ( m_loaded_asset_bundles.TryGetValue( bundle_id, out bundle ) ) {
         bundle.Unload( unload_all_loaded_objects );
         m_loaded_asset_bundles.Remove( bundle_id );
      }

      // With only one bundle loaded at a time, we can do extra safe cache checking by deleting the previous versions after a bundle is unloaded.
      // If we don't do this, any files that couldn't be deleted on startup because the bundle was loaded before the cache reconstruction code ran can just stick around on disk for a while.
      if ( m_need_to_recheck_files_on_disk ) {
         determine_and_prune_files_on_disk();
      }
   }

   /// <summary>
   /// Delete a cached bundle of the specified bundle id, if it exists.
   /// </summary>
   /// <returns>true if the bundle was deleted, false otherwise</returns>
   public bool delete_bundle( string bundle_id ) {
      if ( bundle_id == null ) {
         return false;
      }
      BundleMetadata bundle_metadata = null;
      if ( !m_cached_asset_bundles.TryGetValue( bundle_id, out bundle_metadata ) ) {
         return false;
      }

      // A loaded bundle is never deleted, and false is returned.
      if ( is_bundle_loaded( bundle_id ) ) {
         return false;
      }

      if ( !File.Exists( bundle_metadata.FileInfo.FullName ) ) {
         return false;
      }

      try {
         File.Delete( bundle_metadata.FileInfo.FullName );
         m_cached_asset_bundles.Remove( bundle_id );
         return true;
      }
      catch ( Exception e ) {
         Dictionary<string, string> additional_data = new Dictionary<string, string> {
                    { PATH_DATA_KEY, bundle_metadata.FileInfo.FullName }
                };
         Metrics.track_event( new MetricEventData(
            "DeleteBundleError",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> {
                    { NAME_DATA_KEY, bundle_id },
                    { ERROR_DATA_KEY, e.Message },
                    { ADDITIONAL_DATA_KEY, additional_data.to_json() }
                }
         ), MetricsLevel.Normal );
         return false;
      }
   }

   /// <summary>
   /// Safe delete of a file that may or may not exist.
   /// </summary>
   private void delete_file( string path ) {
      try {
         File.Delete( path );
      }
      catch ( Exception e ) {
         Dictionary<string, string> additional_data = new Dictionary<string, string> {
                { PATH_DATA_KEY, path }
            };
         Metrics.track_event( new MetricEventData(
            "DeleteFileError",
            "CyleBex",
            "DLC",
            new Dictionary<string, string> {
                { ERROR_DATA_KEY, e.Message },
                { ADDITIONAL_DATA_KEY, additional_data.to_json() }
            }
         ), MetricsLevel.Normal );
      }
   }

   /// <summary>
   /// Safe delete of a file that may or may not exist.
   /// </summary>
   private void delete_file( FileInfo fi ) {
      delete_file( fi.FullName );
   }

   /// <summary>
   /// Delete all the files in the download cache, irrespective of whether they're in use ot not.
   /// If a bundle is active, there will be OS-level protection and it will not be deleted if it's being used.
   /// Bundles that cannot be deleted due to being loaded into memory will be cleaned up the next time the cache is loaded.
   /// </summary>
   /// <returns>Whether an error occurred.</returns>
   public bool clear_cache() {
      bool error_occurred = false;

      DirectoryInfo directory = new DirectoryInfo( CacheDirectory );
      FileInfo[] file_info_array = directory.GetFiles();
      foreach ( FileInfo fi in file_info_array ) {
         try {
            // Do not delete the metadata files.  This is a special case where metrics would have been desirable but is not currently supported.
            if ( fi.Name.EndsWith( ".json" ) ) {
               continue;
            }

            // The file is deleted before its name is parsed. Files without "-v" are removed from
            // disk but touch no bookkeeping.
            fi.Delete();
            int versionIndex = fi.Name.LastIndexOf( VERSION_PREFIX, StringComparison.OrdinalIgnoreCase );
            if ( versionIndex < 0 ) {
               continue;
            }
            string bundle_id = fi.Name.Substring( 0, versionIndex );

            // Evict instances of the bundles from the cache.
            m_cached_asset_bundles.Remove( bundle_id );
            m_partially_cached_asset_bundles.Remove( bundle_id );
            // Clearing the cache also unloads the matching bundle, keeping objects already loaded
            // from it.
            unload_bundle( bundle_id, false );
         }
         catch ( Exception ) {
            // One failed file does not stop the loop. The return value reports that any file
            // failed.
            error_occurred = true;
         }
      }

      // The cleared event fires even when some files could not be deleted.
      if ( on_cache_cleared_event != null ) {
         on_cache_cleared_event();
      }

      return error_occurred;
   }
   #endregion // Cache / Delete

   #region Convenience Methods
   /// <summary>
   /// Convenience method for loading an asset from a bundle in the cache synchronously.
   /// </summary>
   /// <returns>The loaded asset or null.</returns>
   public T load_asset<T>( string bundle_id, string asset_name ) where T : UnityEngine.Object {
      return load_asset<T>( get_loaded_bundle( bundle_id ), asset_name );
   }

   /// <summary>
   /// Convenience method for loading an asset from a bundle in the cache synchronously.
   /// </summary>
   /// <returns>The loaded asset or null.</returns>
   public T load_asset<T>( AssetBundle bundle, string asset_name ) where T : UnityEngine.Object {
      if ( bundle == null ) {
         return null;
      }
      // The cast returns null when the asset is missing or of another type.
      return bundle.LoadAsset( asset_name ) as T;
   }

   /// <summary>
   /// Convenience method for loading an asset from a bundle in the cache asynchronously.
   /// The callback is sent three params: bundle name, asset name, and asset.
   /// </summary>
   public void load_asset_async<T>( string bundle_id, string asset_name, Action<string, string, T> callback ) where T : UnityEngine.Object {
      load_asset_async<T>( get_loaded_bundle( bundle_id ), asset_name, callback );
   }

   /// <summary>
   /// Convenience method for loading an asset bundle in the cache asynchronously.
   /// The callback is sent three params: bundle name, asset name, and asset.
   /// </summary>
   public void load_asset_async<T>( AssetBundle bundle, string asset_name, Action<string, string, T> callback ) where T : UnityEngine.Object {
      if ( bundle == null ) {
         if ( callback != null ) {
            // When the bundle is not loaded, the callback still runs, with a null bundle name and
            // a null asset.
            callback( null, asset_name, null );
         }
         return;
      }
      StartCoroutine( load_asset_async_coroutine( bundle, asset_name, callback ) );
   }

   private IEnumerator load_asset_async_coroutine<T>( AssetBundle bundle, string asset_name, Action<string, string, T> callback ) where T : UnityEngine.Object {
      Stopwatch watch = Stopwatch.StartNew();
      AssetBundleRequest request = bundle.LoadAssetAsync( asset_name );
      yield return request;
      watch.Stop();

      T asset = request.asset as T;
      if ( callback != null ) {
         // The callback receives bundle.name, the AssetBundle's name, which may differ from the
         // bundle id used elsewhere.
         callback( bundle.name, asset_name, asset );
      }
   }
   #endregion // Convenience Methods
}
