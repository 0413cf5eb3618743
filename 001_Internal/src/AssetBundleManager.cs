/*
 * Decides when downloadable content bundles (twelve festivals and tournaments) are fetched,
 * refreshed, deleted and loaded, and passes the actual work to DownloadManager. The static tables
 * map each bundle type to its manifest ID, its asset path prefix, a minimum player level and, for
 * festivals, the ABVariable that names the current festival. setup subscribes to DownloadManager's
 * events; when the system reports ready, every bundle listed in the manifest that passes
 * is_ready_for_download is downloaded, and any downloaded bundle with a newer version is replaced.
 * Callers ask for a bundle with get_asset_bundle, which starts a forced download and returns null
 * until the bundle is on disk. Only one forced download is tracked at a time, in
 * s_pending_asset_bundle_type, and the success, failure and manifest listeners clear it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AssetBundleManager
{
  // Fields.
  private static int RETRY_COUNT = 3;
  /// <summary>
  /// Every festival type reads the same ABVariable, whose value names the festival that is
  /// currently active, so only the bundle matching that value qualifies for download.
  /// </summary>
  private static readonly Dictionary<AssetBundleType, ABVariableString> ASSET_BUNDLE_ABV = new Dictionary<AssetBundleType, ABVariableString>(default(EnumEqualityComparer<AssetBundleType>))
  {
    {
      AssetBundleType.FestivalChristmas,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalEaster,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalFathersDay,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalHalloween,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalIndependenceDay,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalLaborDay,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalSpring,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalStPatricks,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalSummer,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalSuperBowl,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalThanksgiving,
      ABVariables.FESTIVAL_TYPE
    },
    {
      AssetBundleType.FestivalValentines,
      ABVariables.FESTIVAL_TYPE
    }
  };
  /// <summary>
  /// Manifest bundle IDs. Invalid has an entry so the listeners can look up
  /// s_pending_asset_bundle_type even when nothing is pending; that lookup yields "invalid", which
  /// matches no real bundle.
  /// </summary>
  private static readonly Dictionary<AssetBundleType, string> ASSET_BUNDLE_ID = new Dictionary<AssetBundleType, string>(default(EnumEqualityComparer<AssetBundleType>))
  {
    {
      AssetBundleType.Invalid,
      "invalid"
    },
    {
      AssetBundleType.FestivalChristmas,
      "festival_christmas"
    },
    {
      AssetBundleType.FestivalEaster,
      "festival_easter"
    },
    {
      AssetBundleType.FestivalFathersDay,
      "festival_fathers_day"
    },
    {
      AssetBundleType.FestivalHalloween,
      "festival_halloween"
    },
    {
      AssetBundleType.FestivalIndependenceDay,
      "festival_independence_day"
    },
    {
      AssetBundleType.FestivalLaborDay,
      "festival_labor_day"
    },
    {
      AssetBundleType.FestivalSpring,
      "festival_spring"
    },
    {
      AssetBundleType.FestivalStPatricks,
      "festival_st_patricks"
    },
    {
      AssetBundleType.FestivalSummer,
      "festival_summer"
    },
    {
      AssetBundleType.FestivalSuperBowl,
      "festival_super_bowl"
    },
    {
      AssetBundleType.FestivalThanksgiving,
      "festival_thanksgiving"
    },
    {
      AssetBundleType.FestivalValentines,
      "festival_valentines"
    },
    {
      AssetBundleType.Tournaments,
      "tournaments"
    }
  };
  /// <summary>
  /// Asset path prefixes used by get_asset_bundle_type to tell which bundle an asset path belongs
  /// to.
  /// </summary>
  private static readonly Dictionary<AssetBundleType, string> ASSET_BUNDLE_PATH = new Dictionary<AssetBundleType, string>(default(EnumEqualityComparer<AssetBundleType>))
  {
    {
      AssetBundleType.FestivalChristmas,
      "Assets/DLC/Festivals/Christmas"
    },
    {
      AssetBundleType.FestivalEaster,
      "Assets/DLC/Festivals/Easter"
    },
    {
      AssetBundleType.FestivalFathersDay,
      "Assets/DLC/Festivals/FathersDay"
    },
    {
      AssetBundleType.FestivalHalloween,
      "Assets/DLC/Festivals/Halloween"
    },
    {
      AssetBundleType.FestivalIndependenceDay,
      "Assets/DLC/Festivals/IndependenceDay"
    },
    {
      AssetBundleType.FestivalLaborDay,
      "Assets/DLC/Festivals/LaborDay"
    },
    {
      AssetBundleType.FestivalSpring,
      "Assets/DLC/Festivals/Spring"
    },
    {
      AssetBundleType.FestivalStPatricks,
      "Assets/DLC/Festivals/StPatricks"
    },
    {
      AssetBundleType.FestivalSummer,
      "Assets/DLC/Festivals/Summer"
    },
    {
      AssetBundleType.FestivalSuperBowl,
      "Assets/DLC/Festivals/SuperBowl"
    },
    {
      AssetBundleType.FestivalThanksgiving,
      "Assets/DLC/Festivals/Thanksgiving"
    },
    {
      AssetBundleType.FestivalValentines,
      "Assets/DLC/Festivals/Valentines"
    },
    {
      AssetBundleType.Tournaments,
      "Assets/DLC/Tournaments"
    }
  };
  /// <summary>
  /// Minimum player level before a bundle is auto-downloaded: 9 for every festival, 16 for
  /// tournaments. Invalid has no entry, so it is rejected before this table is read.
  /// </summary>
  private static readonly Dictionary<AssetBundleType, int> ASSET_BUNDLE_PLAYER_LEVEL = new Dictionary<AssetBundleType, int>(default(EnumEqualityComparer<AssetBundleType>))
  {
    {
      AssetBundleType.FestivalChristmas,
      9
    },
    {
      AssetBundleType.FestivalEaster,
      9
    },
    {
      AssetBundleType.FestivalFathersDay,
      9
    },
    {
      AssetBundleType.FestivalHalloween,
      9
    },
    {
      AssetBundleType.FestivalIndependenceDay,
      9
    },
    {
      AssetBundleType.FestivalLaborDay,
      9
    },
    {
      AssetBundleType.FestivalSpring,
      9
    },
    {
      AssetBundleType.FestivalStPatricks,
      9
    },
    {
      AssetBundleType.FestivalSummer,
      9
    },
    {
      AssetBundleType.FestivalSuperBowl,
      9
    },
    {
      AssetBundleType.FestivalThanksgiving,
      9
    },
    {
      AssetBundleType.FestivalValentines,
      9
    },
    {
      AssetBundleType.Tournaments,
      16
    }
  };
  /// <summary>
  /// The one bundle whose forced download is in progress; Invalid means none, and while one is set
  /// further force_download_asset_bundle calls are ignored.
  /// </summary>
  private static AssetBundleType s_pending_asset_bundle_type = AssetBundleType.Invalid;
  /// <summary>
  /// Set by load_cached_bundles so the cached bundles are queued for loading once.
  /// </summary>
  private static bool s_is_cache_loaded = false;

  // Methods.
  public static void setup()
  {
    // Subscribing before initialize means ready or init-failed events raised during initialization
    // are not missed.
    AssetBundleManager.add_listeners();
    DownloadManager.Instance.initialize();
  }

  /// <summary>
  /// Unloads the bundle first if it is loaded, then removes it from disk. Invalid is ignored.
  /// </summary>
  public static void delete_asset_bundle(AssetBundleType asset_bundle_type)
  {
    if (asset_bundle_type == AssetBundleType.Invalid)
      return;
    string bundleID = AssetBundleManager.ASSET_BUNDLE_ID[asset_bundle_type];
    if (DownloadManager.Instance.is_bundle_loaded(bundleID))
      DownloadManager.Instance.unload_bundle(bundleID, true);
    DownloadManager.Instance.delete_bundle(bundleID);
  }

  public static void force_download_asset_bundle(AssetBundleType asset_bundle_type)
  {
    // Silently does nothing while another forced download is pending or before the download system
    // is ready, so a caller may have to ask again later.
    if (AssetBundleManager.s_pending_asset_bundle_type != AssetBundleType.Invalid || !DownloadManager.Instance.IsSystemReady)
      return;
    string bundleID = AssetBundleManager.ASSET_BUNDLE_ID[asset_bundle_type];
    List<string> availableBundleIds = DownloadManager.Instance.get_available_bundle_ids();
    // If the manifest is stale or does not list the bundle, the manifest is fetched first. The
    // new-manifest listener then downloads the pending bundle.
    if (DownloadManager.Instance.IsForceManifest || !availableBundleIds.Contains(bundleID))
    {
      AssetBundleManager.s_pending_asset_bundle_type = asset_bundle_type;
      DownloadManager.Instance.force_download_server_manifest();
    }
    else
    {
      // Deletes any old copy before downloading. This call differs from the auto-download calls
      // only in its fourth argument.
      AssetBundleManager.delete_asset_bundle(asset_bundle_type);
      DownloadManager.Instance.download_bundle(bundleID, false, true, true, AssetBundleManager.RETRY_COUNT);
    }
  }

  /// <summary>
  /// Returns the first bundle whose path prefix the asset path starts with; for example
  /// "Assets/DLC/Festivals/Easter/egg.prefab" gives FestivalEaster. Null, empty or unmatched paths
  /// give Invalid.
  /// </summary>
  public static AssetBundleType get_asset_bundle_type(string path)
  {
    if (string.IsNullOrEmpty(path))
      return AssetBundleType.Invalid;
    foreach (KeyValuePair<AssetBundleType, string> keyValuePair in AssetBundleManager.ASSET_BUNDLE_PATH)
    {
      if (path.StartsWith(keyValuePair.Value))
        return keyValuePair.Key;
    }
    return AssetBundleType.Invalid;
  }

  /// <summary>
  /// Has three outcomes: null while the bundle is not on disk (a forced download is requested), a
  /// synchronous load when it is on disk but not yet loaded, or the bundle that is already loaded.
  /// Callers must handle null and try again later.
  /// </summary>
  public static AssetBundle get_asset_bundle(AssetBundleType asset_bundle_type)
  {
    if (asset_bundle_type == AssetBundleType.Invalid)
      return null;
    string bundleID = AssetBundleManager.ASSET_BUNDLE_ID[asset_bundle_type];
    if (!DownloadManager.Instance.is_bundle_downloaded(bundleID))
    {
      AssetBundleManager.force_download_asset_bundle(asset_bundle_type);
      return null;
    }
    if (!DownloadManager.Instance.is_bundle_loaded(bundleID))
      return DownloadManager.Instance.load_bundle(bundleID);
    AssetBundle loadedBundle = DownloadManager.Instance.get_loaded_bundle(bundleID);
    return loadedBundle;
  }

  public static bool is_valid(AssetBundleType asset_bundle_type, string asset_path)
  {
    return asset_bundle_type != AssetBundleType.Invalid && !string.IsNullOrEmpty(asset_path);
  }

  public static bool is_available_on_disk(AssetBundleType asset_bundle_type, string asset_path)
  {
    // Also requires a non-empty asset path, unlike the overload that takes only a type.
    return AssetBundleManager.is_valid(asset_bundle_type, asset_path) && DownloadManager.Instance.is_bundle_downloaded(AssetBundleManager.ASSET_BUNDLE_ID[asset_bundle_type]);
  }

  public static bool is_available_on_disk(AssetBundleType asset_bundle_type)
  {
    bool flag = false;
    if (asset_bundle_type != AssetBundleType.Invalid)
      flag = DownloadManager.Instance.is_bundle_downloaded(AssetBundleManager.ASSET_BUNDLE_ID[asset_bundle_type]);
    return flag;
  }

  public static bool is_festival(AssetBundleType asset_bundle_type)
  {
    switch (asset_bundle_type)
    {
      case AssetBundleType.FestivalChristmas:
      case AssetBundleType.FestivalEaster:
      case AssetBundleType.FestivalFathersDay:
      case AssetBundleType.FestivalHalloween:
      case AssetBundleType.FestivalIndependenceDay:
      case AssetBundleType.FestivalLaborDay:
      case AssetBundleType.FestivalSpring:
      case AssetBundleType.FestivalStPatricks:
      case AssetBundleType.FestivalSummer:
      case AssetBundleType.FestivalSuperBowl:
      case AssetBundleType.FestivalThanksgiving:
      case AssetBundleType.FestivalValentines:
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Runs once the download system is ready. Skips Invalid and any bundle missing from the
  /// manifest. A bundle that is not yet downloaded waits for is_ready_for_download. A downloaded
  /// bundle with a newer version is deleted and downloaded again without that check.
  /// </summary>
  private static void auto_download_asset_bundles()
  {
    List<string> availableBundleIds = DownloadManager.Instance.get_available_bundle_ids();
    foreach (KeyValuePair<AssetBundleType, string> keyValuePair in AssetBundleManager.ASSET_BUNDLE_ID)
    {
      AssetBundleType key = keyValuePair.Key;
      string bundleID = keyValuePair.Value;
      if (string.IsNullOrEmpty(bundleID) || keyValuePair.Key == AssetBundleType.Invalid || !availableBundleIds.Contains(bundleID))
        continue;
      if (!DownloadManager.Instance.is_bundle_downloaded(bundleID))
      {
        if (AssetBundleManager.is_ready_for_download(key))
          DownloadManager.Instance.download_bundle(bundleID, false, true, false, AssetBundleManager.RETRY_COUNT);
      }
      else if (DownloadManager.Instance.has_new_version(bundleID))
      {
        AssetBundleManager.delete_asset_bundle(keyValuePair.Key);
        DownloadManager.Instance.download_bundle(bundleID, false, true, false, AssetBundleManager.RETRY_COUNT);
      }
    }
  }

  /// <summary>
  /// Checks are ordered. Level comes first, then tournaments defer to TournamentManager, then
  /// non-festival types pass. Festivals need a non-empty festival ABVariable. Habitat festivals
  /// defer to FestivalManager. Any other festival must be the one named by the ABVariable, its end
  /// date must not have passed, and its preview date must be past or less than 43200 seconds (12
  /// hours) away.
  /// </summary>
  private static bool is_ready_for_download(AssetBundleType asset_bundle_type)
  {
    if (asset_bundle_type == AssetBundleType.Invalid || PlayerManager.Level < AssetBundleManager.ASSET_BUNDLE_PLAYER_LEVEL[asset_bundle_type])
      return false;
    if (asset_bundle_type == AssetBundleType.Tournaments)
      return TournamentManager.IsWaitingForAssetBundle;
    if (!AssetBundleManager.is_festival(asset_bundle_type))
      return true;
    ABVariableString abvTotal;
    if (AssetBundleManager.ASSET_BUNDLE_ABV.TryGetValue(asset_bundle_type, out abvTotal) && abvTotal != null && string.IsNullOrEmpty(abvTotal.Value))
      return false;
    if (EnumHelper.is_habitat(asset_bundle_type))
      return FestivalManager.IsHabitatFestivalAvailable;
    // Only the text before the first "|" names the festival; "a|b" reads as "a", and a value with
    // no "|" is used whole.
    int length = abvTotal.Value.IndexOf("|");
    FestivalType festivalType = EnumHelper.get_festival_type(length != -1 ? abvTotal.Value.Substring(0, length) : abvTotal.Value);
    if (asset_bundle_type != EnumHelper.get_asset_bundle_type(festivalType))
      return false;
    DateTime date = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_END);
    if (Main.Date > date)
      return false;
    DateTime dateTime = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_PREVIEW);
    // Example: preview at 20:00 and the current time 09:00 leaves 11 hours, so the festival
    // qualifies; at 07:00 it is 13 hours away and does not.
    return Main.Date > dateTime || (dateTime - Main.Date).TotalSeconds < 43200.0;
  }

  private static void load_cached_bundles()
  {
    if (AssetBundleManager.s_is_cache_loaded)
      return;
    List<string> cachedBundleIds = DownloadManager.Instance.get_cached_bundle_ids();
    // Loads are only started here (async), so bundles may not be loaded yet when this returns.
    for (int index = 0; index < cachedBundleIds.Count; ++index)
      DownloadManager.Instance.load_bundle_async(cachedBundleIds[index]);
    AssetBundleManager.s_is_cache_loaded = true;
  }

  private static void add_listeners()
  {
    DownloadManager.on_bundle_download_failed_event += AssetBundleManager.on_bundle_download_failed_listener;
    DownloadManager.on_bundle_load_failed_event += AssetBundleManager.on_bundle_load_failed_listener;
    DownloadManager.on_bundle_download_succeeded_event += AssetBundleManager.on_bundle_download_succeeded_listener;
    DownloadManager.on_new_manifest_downloaded_event += AssetBundleManager.on_new_manifest_downloaded_listener;
    DownloadManager.on_system_ready_event += AssetBundleManager.on_system_ready_listener;
    DownloadManager.on_system_init_failed_event += AssetBundleManager.on_system_init_failed_listener;
  }

  /// <summary>
  /// Any load failure marks the manifest as needing a refresh, so the next forced download fetches
  /// it first. The pending slot is cleared only if the failure is for the pending bundle.
  /// </summary>
  private static void on_bundle_load_failed_listener(string bundle_id)
  {
    DownloadManager.Instance.IsForceManifest = true;
    if (!(AssetBundleManager.ASSET_BUNDLE_ID[AssetBundleManager.s_pending_asset_bundle_type] == bundle_id))
      return;
    AssetBundleManager.s_pending_asset_bundle_type = AssetBundleType.Invalid;
  }

  private static void on_bundle_download_failed_listener(
    string bundle_id,
    DownloadManager.ErrorStatus error_status)
  {
    // Same handling as a load failure: force a manifest refresh and free the pending slot if it
    // belongs to this bundle.
    DownloadManager.Instance.IsForceManifest = true;
    if (!(AssetBundleManager.ASSET_BUNDLE_ID[AssetBundleManager.s_pending_asset_bundle_type] == bundle_id))
      return;
    AssetBundleManager.s_pending_asset_bundle_type = AssetBundleType.Invalid;
  }

  private static void on_bundle_download_succeeded_listener(string bundle_id)
  {
    // Frees the pending slot so another forced download can start.
    if (!(AssetBundleManager.ASSET_BUNDLE_ID[AssetBundleManager.s_pending_asset_bundle_type] == bundle_id))
      return;
    AssetBundleManager.s_pending_asset_bundle_type = AssetBundleType.Invalid;
  }

  /// <summary>
  /// Finishes a forced download that was waiting for the manifest. If the new manifest still does
  /// not list the bundle, the request is dropped.
  /// </summary>
  private static void on_new_manifest_downloaded_listener()
  {
    if (AssetBundleManager.s_pending_asset_bundle_type == AssetBundleType.Invalid)
      return;
    AssetBundleType pendingType = AssetBundleManager.s_pending_asset_bundle_type;
    string bundleID = AssetBundleManager.ASSET_BUNDLE_ID[pendingType];
    if (!DownloadManager.Instance.get_available_bundle_ids().Contains(bundleID))
    {
      AssetBundleManager.s_pending_asset_bundle_type = AssetBundleType.Invalid;
      return;
    }
    AssetBundleManager.delete_asset_bundle(pendingType);
    DownloadManager.Instance.download_bundle(bundleID, false, true, true, AssetBundleManager.RETRY_COUNT);
  }

  private static void on_system_ready_listener()
  {
    // Both handlers are removed so whichever fires first runs once and the other never runs.
    DownloadManager.on_system_ready_event -= AssetBundleManager.on_system_ready_listener;
    DownloadManager.on_system_init_failed_event -= AssetBundleManager.on_system_init_failed_listener;
    AssetBundleManager.auto_download_asset_bundles();
  }

  private static void on_system_init_failed_listener()
  {
    DownloadManager.on_system_ready_event -= AssetBundleManager.on_system_ready_listener;
    DownloadManager.on_system_init_failed_event -= AssetBundleManager.on_system_init_failed_listener;
    // With no working system, a later forced download fetches the manifest before any bundle.
    DownloadManager.Instance.IsForceManifest = true;
  }
}
