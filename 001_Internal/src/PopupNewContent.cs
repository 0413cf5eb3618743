/*
 * Shows a new-content popup once per content version, keeping the last version shown in SaveSystem
 * and recording it when the popup starts dismissing.
 */
using UnityEngine;

public class PopupNewContent : PopupBase {
    #region Constant

    private const string SAVE_KEY_VERSION = "PopupNewContent::Version";

    private const float VERSION = 2.29f; //NOTE: Must be updated for each new version! (Also, PopupNewContentManager Contents variable!)

    #endregion Constant

    #region Static Variables

    public static bool IsPending {
        get;
        set;
    }

    public static float VersionShown {
        get { return SaveSystem.get_float(SAVE_KEY_VERSION, 0f); }
        private set { SaveSystem.set_float(SAVE_KEY_VERSION, value); }
    }

    #endregion Static Variables

    #region Static Functions

    public static bool show_if_pending(UISource source) {
        // With VERSION 2.29 and nothing saved (read as 0), an app at 2.29 passes; once 2.29 is
        // saved, or when the app is older than 2.29, the flag is cleared.
        if (AppInfo.Instance.Version <= VersionShown || AppInfo.Instance.Version < VERSION || VersionShown == VERSION) IsPending = false; //ignore if we've already shown this or old version event
        // Sessions 0 and 1 never show it.
        if (Main.Session < 2) IsPending = false;
        if (!IsPending) return false;
        PopupManager.show<PopupNewContent>(source);
        IsPending = false;
        return true;
    }

    #endregion Static Functions

    protected override void on_dismiss_start() {
        base.on_dismiss_start();
        VersionShown = VERSION;
    }
}
