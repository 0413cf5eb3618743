/*
 * Asks an Android Java class, through Unity's bridge, whether Google Play services is available
 * and whether the user declined installing it. Both properties call static Java methods on one
 * shared class handle.
 */
using UnityEngine;

public class GooglePlayServices
{
    private const string CLASS_NAME = "com.dalratec.GooglePlayServicesActivityListener";
    private const string IS_AVAILABLE_METHOD_NAME = "is_google_play_available";
    private const string HAS_DECLINED_INSTALL_METHOD_NAME = "has_user_declined_install";

    private static AndroidJavaClass s_plugin_class = null;

    public bool IsInstalled {
        get {
            return ClassInstance.CallStatic<bool>(IS_AVAILABLE_METHOD_NAME);
        }
    }

    public bool HasUserDeclinedInstall {
        get {
            return ClassInstance.CallStatic<bool>(HAS_DECLINED_INSTALL_METHOD_NAME);
        }
    }

    static private AndroidJavaClass ClassInstance {
        get {
            // The handle is created on first access and then reused by every instance, because the
            // field is static.
            if (s_plugin_class == null)
            {
                s_plugin_class = new AndroidJavaClass(CLASS_NAME);
            }
            return s_plugin_class;
        }
    }
}
