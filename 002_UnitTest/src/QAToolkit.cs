/*
 * Singleton that finds a QA toolkit folder for the current platform and, when one is available,
 * loads its settings file into a map of system name to enabled flag. In the editor the folder is
 * the project root, and on Android a Java plugin supplies both availability and path. On other
 * platforms the toolkit is reported unavailable with an empty path. is_qatoolkit_system_enabled
 * then answers from that map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// The QA toolkit is a global folder that exists on the studio's QA computers for helping to automate or
/// provide special functionality to our games.
/// </summary>
public class QAToolkit : Singleton<QAToolkit>
{
    private const string QATOOLKIT_SETTINGS_FILE_NAME = "QAToolkit.settings";
    private Dictionary<string, bool> qatoolkit_enabled_system_map = new Dictionary<string, bool>();

    public QAToolkit()
    {
        IsAvailable = false;

        if( Application.isEditor )
        {
            IsAvailable = true;
            // Application.dataPath is the Assets folder, so its parent directory is the project
            // folder.
            QAToolkitPath = Path.GetDirectoryName(Application.dataPath);
        }
        else if( Platforms.platform == Platform.Android )
        {
            AndroidJavaObject plugin = new AndroidJavaObject("com.dalratec.GCAutomation");
            IsAvailable = plugin.CallStatic<bool>("is_qatoolkit_available");
            QAToolkitPath = plugin.CallStatic<string>("get_qatoolkit_path");
        }
        else
        {
            IsAvailable = _is_qatoolkit_available();
            QAToolkitPath = _get_qatoolkit_path();
        }

        // The settings path is built before the availability check, so it is set even when the
        // toolkit is unavailable.
        QAToolkitSettingsPath = Path.Combine(QAToolkitPath, QATOOLKIT_SETTINGS_FILE_NAME);

        if( IsAvailable )
        {
            // Load in the settings.
            Dictionary<string, object> settings = read_json_file(QAToolkitSettingsPath);
            foreach( KeyValuePair<string, object> pair in settings )
            {
                // Each value goes through Convert.ToBoolean, so JSON booleans and "True"/"False"
                // strings become flags. A value it cannot convert throws out of the constructor.
                qatoolkit_enabled_system_map.Add(pair.Key, Convert.ToBoolean(pair.Value));
            }
        }
    }

    public string QAToolkitPath { get; private set; }

    public string QAToolkitSettingsPath { get; private set; }

    public bool IsAvailable { get; private set; }

    private static string _get_qatoolkit_path()
    {
        return string.Empty;
    }

    private static bool _is_qatoolkit_available()
    {
        return false;
    }

    public bool is_qatoolkit_system_enabled(string system_enabled_key)
    {
        bool is_enabled = false;
        // TryGetValue leaves is_enabled false for unknown keys, so a system missing from the
        // settings counts as disabled.
        qatoolkit_enabled_system_map.TryGetValue(system_enabled_key, out is_enabled);
        return is_enabled;
    }

    private static Dictionary<string, object> read_json_file(string file_path)
    {
        Dictionary<string, object> ret_val = new Dictionary<string, object>();

        // Any read or parse exception is swallowed and the empty dictionary is returned, so a
        // missing or malformed settings file leaves every system disabled.
        try
        {
            string json_str = File.ReadAllText(file_path);

            Dictionary<string, object> file_dictionary = MiniJsonExtensions.dictionary_from_json(json_str);

            // A null parse result also falls back to the empty dictionary.
            if( file_dictionary != null )
            {
                ret_val = file_dictionary;
            }
        }
        catch( Exception )
        {
        }

        return ret_val;
    }
}
