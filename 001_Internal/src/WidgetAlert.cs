/*
 * Alert badge widget that asks the alert manager how many alerts of its configured types are
 * active for its habitat. It shows the active or inactive object to match and writes either that
 * count or "!" to an optional label. It refreshes whenever the alert manager raises its alert
 * event or the alert types are replaced.
 */
using UnityEngine;

public class WidgetAlert : WidgetBase
{
  #region Protected Serialized Inspector Fields
  [SerializeField]
  private GameObject m_display_active;
  [SerializeField]
  private GameObject m_display_inactive;
  [SerializeField]
  private UILabel m_label;
  [SerializeField]
  private bool m_is_bang_for_one;
  [SerializeField]
  private bool m_is_bang_for_all;
  [SerializeField]
  private AlertType[] m_alert_types;
  #endregion Protected Serialized Inspector Fields
  #region Public Properties
  /// <summary>
  /// Setting this does not refresh; call refresh afterwards to show the new habitat's count.
  /// </summary>
  public HabitatType HabitatType { get; set; }
  #endregion Public Properties
  #region Public Accessors
  public override void refresh()
  {
    base.refresh();
    
    int num_active = AlertManager.get_num_active(HabitatType, m_alert_types);
    
    bool state = num_active > 0;

    NGUITools.SetActive(m_display_active, state);
    NGUITools.SetActive(m_display_inactive, !state);

    if (m_label == null)
      return;
    
    string value = string.Empty;

    // With bang-for-one set, 1 active shows "!" and 3 active shows "3"; bang-for-all shows "!" for
    // every count, even 0.
    if (m_is_bang_for_one && num_active == 1)
      value = "!";
    else if (m_is_bang_for_all)
      value = "!";
    else
      value = num_active.ToString();

    UIHelper.set_value(m_label, value);
  }
  #endregion Public Accessors
  #region Public Mutators
  public void set_alert_types(params AlertType[] alert_types)
  {
    m_alert_types = alert_types;

    refresh();
  }
  #endregion Public Mutators
  #region Event Handlers
  private void on_alert_active_listener(AlertType alert_type, int num_active)
  {
    refresh();
  }
  #endregion Event Handlers
  #region Protected Mutators
  protected override void add_listeners()
  {
    base.add_listeners();

    AlertManager.on_alert_active_event += on_alert_active_listener;
  }
  protected override void remove_listeners()
  {
    base.remove_listeners();

    AlertManager.on_alert_active_event -= on_alert_active_listener;
  }
  #endregion Protected Mutators
}
