/*
 * Drives the reward crate screen. refresh toggles the Facebook connect and invite panels and the
 * inbox and request overlays from login and pending-request state, then starts a midnight
 * countdown. On show, each product widget is filled from the matching ProductRewardCrate, and at
 * most one affordable tween plays. Login and logout events call refresh, and dismissing the screen
 * suppresses alerts for crates the player can afford.
 */
using UnityEngine;

public class ScreenRewardCrates : ScreenBase {
  #region Serialized members
  [SerializeField]
  private WidgetCurrency m_widget_crate_key;

  [SerializeField]
  private UILabel m_label_timer;

  [SerializeField]
  private GameObject m_display_facebook_connect;

  [SerializeField]
  private GameObject m_display_facebook_invite;

  [SerializeField]
  private GameObject m_display_products;

  [SerializeField]
  private GameObject[] m_display_inbox_overlay;

  [SerializeField]
  private GameObject[] m_display_request_overlay;

  [SerializeField]
  private WidgetProductRewardCrate[] m_widgets_product;
  #endregion

  public Transform DisplayFacebookConnectTransform { get { return m_display_facebook_connect.transform; } }
  public Transform DisplayProductTransform { get { return m_display_products.transform; } }
  public WidgetCurrency WidgetCrateKey { get { return m_widget_crate_key; } }

  /// <summary>
  /// Checks connectivity first, then login state, and shows the first popup whose condition
  /// applies.
  /// </summary>
  public void on_facebook_invite_click() {
    // Recheck is important.
    if (!NetworkStateManager.isConnected) {
      PopupManager.show<PopupNoInternet>(UISource.ScreenRewardCratesButtonInvite);
    } else if (!GCFacebookManager.Instance.IsLoggedIn) {
      PopupManager.show<PopupFacebookInfo>(UISource.ScreenRewardCratesButtonInvite);
    } else {
      PopupManager.show<PopupFacebookInvite>(UISource.ScreenRewardCratesButtonInvite);
    }
  }

  public void on_facebook_request_click() {
    show_facebook_request(CurrencyType.CrateKey);
  }

  public override void on_iron_source_click() {
    // The screen is dismissed before either branch runs. The vault popup is shown only when
    // IronSource points exist; otherwise the base flow handles the click.
    dismiss(UISource.ScreenRewardCratesButtonIronSource);

    if (IncentivizeManager.has_points(IncentType.IronSource)) {
      PopupManager.show<PopupRewardVault>(IncentType.IronSource, UISource.ScreenRewardCratesButtonIronSource);
      return;
    }

    base.on_iron_source_click();
  }

  public override void refresh() {
    base.refresh();

    // Without a Facebook manager, refresh stops after the base call and leaves the panels and the
    // timer untouched.
    if (GCFacebookManager.Instance == null) {
      return;
    }

    NGUITools.SetActive(m_display_facebook_connect, !GCFacebookManager.Instance.IsLoggedIn);
    // Reads the connect panel just set above, so the invite panel shows exactly when the connect
    // panel is hidden.
    NGUITools.SetActive(m_display_facebook_invite, !ZooHelper.is_active(m_display_facebook_connect, false));

    NGUITools.SetActive(m_display_inbox_overlay, GCFacebookManager.Instance.AreRequestsPending);
    NGUITools.SetActive(m_display_request_overlay, !GCFacebookManager.Instance.AreRequestsPending);

    start_timer(m_label_timer);
  }

  #region Listeners

  protected override void add_listeners() {
    base.add_listeners();

    GCFacebookManager.on_login_complete_event += on_login_complete_listener;
    GCFacebookManager.on_logout_complete_event += on_logout_complete_listener;
  }

  protected override void remove_listeners() {
    base.remove_listeners();

    GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
    GCFacebookManager.on_logout_complete_event -= on_logout_complete_listener;
  }

  #endregion

  protected override double get_timer_seconds(UILabel label) {
    return Main.SecondsUntilMidnight;
  }

  protected override void on_show_start() {
    base.on_show_start();

    FacebookRewardManager.clean_up_requests();

    bool already_affordable = false;
    ProductRewardCrate[] products = ProductManager.get<ProductRewardCrate>();
    // Walks backward, so only the highest-index affordable crate plays its tween. For example, if
    // crates 0 and 1 are affordable, widget 1 plays and widget 0 is reset. Products are indexed by
    // widget position, so there must be at least as many products as widgets.
    for (int i = m_widgets_product.Length - 1; i >= 0; i--) {
      ProductRewardCrate crate = products[i];
      crate.update_price();

      WidgetProductRewardCrate widget = m_widgets_product[i];
      widget.populate(crate);

      if (!already_affordable && CurrencyManager.has_amount(crate.Price)) {
        UIHelper.play(widget.TweenAffordable);
        already_affordable = true;
      } else {
        UIHelper.reset(widget.TweenAffordable, true);
      }
    }

    refresh();
  }

  protected override void on_dismiss_start() {
    base.on_dismiss_start();

    ProductRewardCrate[] products = ProductManager.get<ProductRewardCrate>();
    // Uses the same index pairing between widgets and products as on_show_start.
    for (int i = 0; i < m_widgets_product.Length; ++i) {
      ProductRewardCrate crate = products[i];
      if (CurrencyManager.has_amount(crate.Price)) {
        AlertManager.set_reward_crate_suppressed(crate.TierType, true);
      }
    }
  }

  private void on_login_complete_listener() {
    refresh();
  }

  private void on_logout_complete_listener() {
    refresh();
  }
}
