/*
 * Lazily loads a single URLData asset from a Resources folder and answers lookups of URLs and
 * package names keyed by AppType. The asset holds a list of per-platform entries, each an array of
 * AppData records. A lookup first picks the entry whose platform id matches PlatformName, ignoring
 * case, then scans that entry's records for the requested AppType. The many static URL properties
 * all route through Instance and get_url_by_app_type, so they always answer for the asset's own
 * PlatformName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URLData : ScriptableObject
{
  /// <summary>
  /// One serialized record pairing an AppType with its URL and package string; both strings default
  /// to empty, so an unset record never yields null.
  /// </summary>
  [Serializable]
  internal class AppData
  {
    [SerializeField] private AppType m_app_type;

    [SerializeField] private string m_url = string.Empty;

    [SerializeField] private string m_package = string.Empty;

    public AppType AppType
    {
      get { return m_app_type; }
    }

    public string URL
    {
      get { return m_url; }
    }

    public string Package
    {
      get { return m_package; }
    }
  }

  /// <summary>
  /// Groups the AppData records for one platform; m_platform_id is compared case-insensitively
  /// against a platform name during lookups.
  /// </summary>
  [Serializable]
  internal class PlatformAppData
  {
    [SerializeField] private AppData[] m_app_data;

    [SerializeField] private string m_platform_id = string.Empty;

    public string Platform
    {
      get { return m_platform_id; }
    }

    public AppData[] AppData
    {
      get { return m_app_data; }
    }
  }

  /// <summary>
  /// Project-relative location of the asset; Resources.Load below uses only ASSET_FILE_NAME, which
  /// is relative to a Resources folder and carries no extension.
  /// </summary>
  public static readonly string ASSET_FILE_PATH = "Assets/Resources/URLData.asset";
  public static readonly string ASSET_FILE_NAME = "URLData";

  private static URLData s_instance;

  /// <summary>
  /// Loads on first access and caches the result; if no asset named URLData is found, load_asset
  /// returns null, the cache stays empty and the next access tries to load again.
  /// </summary>
  public static URLData Instance
  {
    get
    {
      if (s_instance == null)
        s_instance = load_asset();
      return s_instance;
    }
  }

  /// <summary>
  /// Each static URL property resolves through Instance, so it yields null when the asset has no
  /// entry for PlatformName and an empty string when that entry lacks the AppType.
  /// </summary>
  public static string BrickBreakerHeroURL
  {
    get { return Instance.get_url_by_app_type(AppType.BrickBreakerHero); }
  }

  public static string DogRacerURL
  {
    get { return Instance.get_url_by_app_type(AppType.DogRacer); }
  }

  public static string HorseFrenzyURL
  {
    get { return Instance.get_url_by_app_type(AppType.HorseFrenzy); }
  }

  public static string ClashTacticsURL
  {
    get { return Instance.get_url_by_app_type(AppType.ClashTactics); }
  }

  public static string CoinDozerMarketplaceURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozer); }
  }

  public static string CoinDozerProURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerPro); }
  }

  public static string CoinDozerHalloweenURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerHalloween); }
  }

  public static string CoinDozerHalloweenProURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerHalloweenPro); }
  }

  public static string CoinDozerSeasonsURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerSeasons); }
  }

  public static string CoinDozerSeasonsProURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerSeasonsPro); }
  }

  public static string CoinDozerWorldTourURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerWorldTour); }
  }

  public static string CoinDozerWorldTourProURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerWorldTourPro); }
  }

  public static string CookieDozerURL
  {
    get { return Instance.get_url_by_app_type(AppType.CookieDozer); }
  }

  public static string CookieDozerProURL
  {
    get { return Instance.get_url_by_app_type(AppType.CookieDozerPro); }
  }

  public static string CookieDozerThanksgiving
  {
    get { return Instance.get_url_by_app_type(AppType.CookieDozerThanksgiving); }
  }

  public static string FrogTossURL
  {
    get { return Instance.get_url_by_app_type(AppType.FrogToss); }
  }
    
  public static string PaplinkoURL
  {
    get { return Instance.get_url_by_app_type(AppType.Paplinko); }
  }

  public static string PrizeClawURL
  {
    get { return Instance.get_url_by_app_type(AppType.PrizeClaw); }
  }

  public static string PrizeClawTwoURL
  {
    get { return Instance.get_url_by_app_type(AppType.PrizeClawTwo); }
  }
  public static string PrizeClawSeasonsURL
  {
    get { return Instance.get_url_by_app_type(AppType.PrizeClawSeasons); }
  }

  public static string SongzURL
  {
    get { return Instance.get_url_by_app_type(AppType.Songz); }
  }

  public static string MoviezURL
  {
    get { return Instance.get_url_by_app_type(AppType.Moviez); }
  }

  public static string SlotzURL
  {
    get { return Instance.get_url_by_app_type(AppType.Slotz); }
  }

  public static string CoinDozerCasinoURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerCasino); }
  }

  public static string CoinDozerHauntedURL
  {
    get { return Instance.get_url_by_app_type(AppType.CoinDozerHaunted); }
  }

  public static string TapsToRichesURL
  {
    get { return Instance.get_url_by_app_type(AppType.TapsToRiches); }
  }

  public static string TermsOfServiceURL
  {
    get { return Instance.get_url_by_app_type(AppType.TermsOfService); }
  }

  public static string PrivacyPolicyURL
  {
    get { return Instance.get_url_by_app_type(AppType.PrivacyPolicy); }
  }

  [SerializeField] private string m_spreadsheet_name = "Uninitialized";

  [SerializeField] private List<PlatformAppData> m_app_data = new List<PlatformAppData>();

  /// <summary>
  /// Serialized but hidden from the Inspector; it selects which PlatformAppData entry the
  /// single-argument lookups use.
  /// </summary>
  [SerializeField] [HideInInspector] private string m_platform_name = string.Empty;
  public string PlatformName
  {
    get { return m_platform_name; }
  }

  private static URLData load_asset()
  {
    if (null == s_instance)
    {
      s_instance = Resources.Load(ASSET_FILE_NAME) as URLData;

      if (null == s_instance)
        return null;
    }

    return s_instance;
  }

  /// <summary>
  /// Returns null when no platform entry matches PlatformName (e.g. PlatformName "ios" against
  /// entries "Android" only), the first matching record's URL when the AppType is present, or an
  /// empty string when the platform has no record of that AppType.
  /// </summary>
  public string get_url_by_app_type(AppType id)
  {
    var platform_app_data = m_app_data.Find(x => x.Platform.Equals(PlatformName, StringComparison.OrdinalIgnoreCase));
    if (platform_app_data == null)
      return null;
    foreach (var item in platform_app_data.AppData)
    {
      if (item.AppType == id)
        return item.URL;
    }
    return string.Empty;
  }
  
  /// <summary>
  /// Shortcut for the two-argument overload, using this asset's PlatformName.
  /// </summary>
  public string get_package_by_app_type(AppType id)
  {
    return get_package_by_app_type(id, PlatformName);
  }
  /// <summary>
  /// Same search as get_url_by_app_type but for any platform name, returning Package instead; null
  /// means no platform entry, empty means no record for id, and the first record with id wins if
  /// several share it.
  /// </summary>
  public string get_package_by_app_type(AppType id, string platform_name)
  {
    var platform_app_data = m_app_data.Find(x => x.Platform.Equals(platform_name, StringComparison.OrdinalIgnoreCase));
    if (platform_app_data == null)
      return null;
    foreach (var item in platform_app_data.AppData)
    {
      if (item.AppType == id)
        return item.Package;
    }
    return string.Empty;
  }
}
