/*
 * Holds the list of achievement adapters configured as a Unity asset. Instance loads the asset
 * from a Resources folder by name on first read and caches it in a static field.
 * AchievementsAdapters reads through Instance and wraps the serialized list in a new read-only
 * view on every call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

public class AchievementsAdapterConfig : ScriptableObject
{
    public const string ASSET_FILE_NAME = "AchievementsAdapterConfig";
    /// <summary>
    /// Resources.Load takes only ASSET_FILE_NAME, so the asset must sit directly in a Resources
    /// folder for Instance to find it.
    /// </summary>
    public const string ASSET_FILE_PATH = "Assets/Resources/" + ASSET_FILE_NAME + ".asset";

    #region Instance
    private static AchievementsAdapterConfig s_instance = null;
    public static AchievementsAdapterConfig Instance
    {
        get
        {
            // While no asset is found, the cache stays null and the load is tried again on every
            // access.
            if( s_instance == null )
            {
                s_instance = Resources.Load( ASSET_FILE_NAME ) as AchievementsAdapterConfig;
            }
            return s_instance;
        }
    }
    #endregion

    [SerializeField]
    List<AchievementsAdapterBase> m_achievements_adapters = new List<AchievementsAdapterBase>();
    public static ReadOnlyCollection<AchievementsAdapterBase> AchievementsAdapters
    {
        get { return new ReadOnlyCollection<AchievementsAdapterBase>( Instance.m_achievements_adapters ); }
    }
}
