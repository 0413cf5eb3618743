/*
 * Forwards the app-launch and installed checks to a Java class through a lazily created
 * AndroidJavaObject. The update check and the update-dialog methods do no real work here.
 */
using UnityEngine;

public class MarketUtilities
{
    static AndroidJavaObject s_plugin = null;
    static AndroidJavaObject Instance
    {
        get
        {
            if (s_plugin == null){s_plugin = new AndroidJavaObject("com.dalratec.MarketUtilities");}
            
            return s_plugin;
        }
    }
    
    public static void launch_application(string package_name, string market_url)
    {
        // Only the package name is forwarded, followed by the fixed values true and false.
        Instance.CallStatic("launch_application", package_name, true, false);
    }
    
    public static bool is_application_installed(string package_name)
    {
        return Instance.CallStatic<bool>("is_application_installed", package_name);
    }
    
    /// <summary>
    /// When a callback manager exists, it is sent versionCheckFailed with a message saying the
    /// check is not supported; without one, nothing happens.
    /// </summary>
    public static void perform_update_check()
    {
        if (NativeUtilitiesCallbackManager.Instance != null)
        {
            NativeUtilitiesCallbackManager.Instance.SendMessage("versionCheckFailed", "Update checking not currently supported on Android!");
            return;
        }
    }
    
    #region iOS only methods go here for backwards compatibility and pretty much do nothing (passed as delegates)
    #pragma warning disable 0169
    /// <summary>
    /// Empty stubs; get_ignored_version always returns null.
    /// </summary>
    public static void set_use_native_update_dialog(bool should_use_native_dialog)
    {
    }
    
    public static string get_ignored_version()
    {
        return null;
    }
    
    public static void reset_ignored_version()
    {
    }
    #pragma warning restore 0169
    #endregion
}
