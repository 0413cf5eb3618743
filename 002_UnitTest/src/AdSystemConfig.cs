using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// This class is a serialized container for all the
/// parts of the process that tell the system which
/// wrappers to load and what environment modes to have.
/// It doesn't contain any resources so it's not too heavy
/// to keep resident on every scene.
/// </summary>
public class AdSystemConfig : ScriptableObject
{
	public const string ASSET_FILE_PATH = "Assets/Resources/AdSystemConfig.asset";
	public const string ASSET_FILE_NAME = "AdSystemConfig";

	/// <summary>
	/// Returns the config file.  Lazily loads it if necessary
	/// </summary>
	public static AdSystemConfig Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Resources.Load uses the name under a Resources folder with no extension, which
				// is why ASSET_FILE_NAME differs from ASSET_FILE_PATH. If the asset is missing
				// this stays null and is retried on every access.
				s_instance = Resources.Load(ASSET_FILE_NAME) as AdSystemConfig;
			}

			return s_instance;
		}
	}

	public static int BannerCycleRefreshFrequency
	{
		get { return Instance.m_banner_cycle_frequency_in_seconds; }
	}

	public static ReadOnlyCollection<AdWrapperBase> AdSDKs
	{
		// A new read-only wrapper over the live list is made on each access; callers cannot modify
		// it, but they see later changes to the underlying list.
		get { return new ReadOnlyCollection<AdWrapperBase>(Instance.m_ad_sdks); }
	}

	private static AdSystemConfig s_instance = null;

	/// <summary>
	/// Ninety seconds unless the asset overrides it.
	/// </summary>
	[SerializeField]
	private int m_banner_cycle_frequency_in_seconds = 90;

	// this is a set of all ad sdks that this project supports
	// note that usually we have an in-house sdk and then a gesture of thirdparty connections.
	[SerializeField]
	private List<AdWrapperBase> m_ad_sdks = new List<AdWrapperBase>();
}
