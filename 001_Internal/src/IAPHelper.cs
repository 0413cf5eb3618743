/*
 * Wraps the IAPManager singleton in static calls and re-raises its events. The manager is fetched
 * lazily on the first access to Manager, and that same access subscribes the relay listeners, so
 * the helper's events fire only after restore_transactions or get_offer has been called. Each
 * listener forwards a manager event to the subscribers of the matching helper event, and the
 * initialization listener also sets PluginInitialized.
 */
using System;

public static class IAPHelper
{
  private static IAPManager m_iap_manager_instance = (IAPManager) null;

  public static event Action on_iap_initialized_event;

  public static event Action<string> on_iap_purchase_failed_event;

  public static event Action<string> on_iap_purchase_initiated_event;

  public static event Action<IAPOffer> on_iap_purchase_successful_event;

  public static bool PluginInitialized { get; private set; }

  public static bool IsSaleActive { get; private set; }

  public static event Action OnIAPRestoreTransactionsFinishedEvent
  {
    add
    {
    }
    remove
    {
    }
  }

  public static event Action<string> OnIAPRestoreTransactionsFailedEvent
  {
    add
    {
    }
    remove
    {
    }
  }

  private static IAPManager Manager
  {
    get
    {
      if ((UnityEngine.Object) IAPHelper.m_iap_manager_instance == (UnityEngine.Object) null)
      {
        IAPHelper.m_iap_manager_instance = IAPManager.Instance;
        IAPHelper.init();
      }
      return IAPHelper.m_iap_manager_instance;
    }
  }

  private static void init()
  {
    IAPManager.on_initialized_event += new Action(IAPHelper.on_initialized_listener);
    IAPManager.on_purchase_successful_event += new Action<IAPOffer>(IAPHelper.on_purchase_successful_listener);
    IAPManager.on_purchase_failed_event += new Action<string>(IAPHelper.on_purchase_failed_listener);
    IAPManager.on_purchase_initiated_event += new Action<string>(IAPHelper.on_purchase_initiated_listener);
  }

  public static void restore_transactions()
  {
    IAPHelper.Manager.restore_transactions();
  }

  /// <summary>
  /// Looks up offer_name first and returns null if it is not found, even when override_name is
  /// given. A non-empty override_name replaces the result only after that first lookup succeeds,
  /// and the override lookup may itself return null.
  /// </summary>
  public static IAPOffer get_offer(string offer_name, string override_name = null)
  {
    IAPOffer byName = IAPHelper.Manager.get_offer_by_name(offer_name);
    if ((UnityEngine.Object) byName == (UnityEngine.Object) null)
      return (IAPOffer) null;
    if (!string.IsNullOrEmpty(override_name))
      byName = IAPHelper.Manager.get_offer_by_name(override_name);
    return byName;
  }

  private static void on_initialized_listener()
  {
    IAPHelper.PluginInitialized = true;
    // The flag is set before subscribers are notified, so a handler already reads
    // PluginInitialized as true.
    if (IAPHelper.on_iap_initialized_event == null)
      return;
    IAPHelper.on_iap_initialized_event();
  }

  private static void on_purchase_successful_listener(IAPOffer offer)
  {
    if (IAPHelper.on_iap_purchase_successful_event == null)
      return;
    IAPHelper.on_iap_purchase_successful_event(offer);
  }

  private static void on_purchase_failed_listener(string reason)
  {
    if (IAPHelper.on_iap_purchase_failed_event == null)
      return;
    IAPHelper.on_iap_purchase_failed_event(reason);
  }

  private static void on_purchase_initiated_listener(string sku)
  {
    if (IAPHelper.on_iap_purchase_initiated_event == null)
      return;
    IAPHelper.on_iap_purchase_initiated_event(sku);
  }
}
