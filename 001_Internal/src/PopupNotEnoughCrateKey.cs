/*
 * Crate key popup: its request button asks for CrateKey currency, its IronSource button can lead
 * to the reward vault, and on each show its social-login button groups are switched to match the
 * login state.
 */
using UnityEngine;

public class PopupNotEnoughCrateKey : PopupBase {
    #region Prefab Data Variables

    [SerializeField]
    private GameObject[] m_display_facebook_connect;

    [SerializeField]
    private GameObject[] m_display_facebook_inbox;

    [SerializeField]
    private GameObject[] m_display_facebook_request;

    #endregion Prefab Data Variables

    #region Prefab Data Callbacks

    public void on_facebook_request_click() {
        show_facebook_request(CurrencyType.CrateKey);
    }

    #endregion Prefab Data Callbacks

    #region Properties

    protected override UISource UISourceIronSource { get { return UISource.PopupNotEnoughCrateKeyButtonIronSource; } }

    #endregion Properties

    #region Popup Overrides

    /// <summary>
    /// With IronSource points available, this popup closes and the reward vault opens for that
    /// incent type; otherwise the base handling runs.
    /// </summary>
    public override void on_iron_source_click() {
        if (IncentivizeManager.has_points(IncentType.IronSource)) {
            dismiss(UISourceIronSource);
            PopupManager.show<PopupRewardVault>(IncentType.IronSource, UISourceIronSource);
            return;
        }
        base.on_iron_source_click();
    }

    protected override void on_show_start() {
        base.on_show_start();
        //facebook
        NGUITools.SetActive(m_display_facebook_connect, !GCFacebookManager.Instance.IsLoggedIn);
        NGUITools.SetActive(m_display_facebook_inbox, GCFacebookManager.Instance.IsLoggedIn && GCFacebookManager.Instance.AreRequestsPending);
        NGUITools.SetActive(m_display_facebook_request, GCFacebookManager.Instance.IsLoggedIn && !GCFacebookManager.Instance.AreRequestsPending);
    }

    #endregion Popup Overrides
}
