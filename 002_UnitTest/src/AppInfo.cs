using UnityEngine;

/// <summary>
/// Scriptable object that contains information about the current build of the game.
/// This is to be used with the BuildProcess to update the app info before each build,
/// with version numbers that are tied into the build revision number.
/// </summary>
public class AppInfo : ScriptableObject
{
    /// <summary>
    /// The asset must sit under a Resources folder so Resources.Load can find it by
    /// APP_INFO_FILENAME at runtime.
    /// </summary>
    public const string APP_INFO_PATH = "Assets/Resources/AppInfo.asset";
    public const string APP_INFO_FILENAME = "AppInfo";




    // Singleton accessor.
    private static AppInfo s_instance = null;

	[SerializeField]
    float	m_version;

    [SerializeField]
    string	m_version_string;

    [SerializeField]
    int		m_revision;

    [SerializeField]
    string	m_revision_string;

    [SerializeField]
    string	m_build_suffix;

    [SerializeField]
    string m_product_name;

    [SerializeField]
    string m_product_name_suffix;
	
	/// <summary>
	/// Loads once and caches; returns null if no AppInfo asset is in Resources, and later calls
	/// retry the load.
	/// </summary>
	public static AppInfo Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Resources.Load(APP_INFO_FILENAME) as AppInfo;
			}

			return s_instance;
		}
	}

    /// <summary>
    /// These fields are only read here; values are written into the asset at build time.
    /// </summary>
    public float Version { get { return m_version; } }

    public string VersionString { get { return m_version_string; } }

    public int Revision { get { return m_revision; } }

    public string RevisionString { get { return m_revision_string; } }

    public string BuildSuffix { get { return m_build_suffix; } }

    public string ProductName { get { return m_product_name; } }

    public string ProductNameSuffix { get { return m_product_name_suffix; } }


}
