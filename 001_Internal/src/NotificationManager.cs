/*
 * Holds the notification definitions found under the manager object and persists a scheduled fire
 * date for each of them. Fire dates are recomputed through NotificationScheduler whenever a
 * definition is fetched with update_fire_times, and each result is saved under a per-type key.
 * Incoming game notifications are batched for one frame, ordered by saved fire date and turned
 * into currency rewards. On unpause, any pending push-notification reward is read and routed to
 * the matching popup. setup must run first, because it fills s_notifications and sizes the
 * scheduler output to match it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NotificationManager : ManagerSingleton<NotificationManager>
{
    public const double CURRENCY_PREMIUM_AMOUNT = 10.0;

    private const string SAVE_KEY_FIRE_TIME = "NotificationManager::FireTime";

    /// <summary>
    /// Receives the batch of game notifications after rewards are granted; the list is cleared
    /// right after the call, so listeners that need it later must copy it.
    /// </summary>
    public static Action<List<NotificationBase>> on_game_notifications_processed_event = null;
    public static Action<PushNotificationType> on_push_notification_processed_event = null;

    /// <summary>
    /// Caches save keys per notification type so each key string is built only once.
    /// </summary>
    private static Dictionary<NotificationType, string> s_save_key_fire_time = new Dictionary<NotificationType, string>(new EnumEqualityComparer<NotificationType>());

    private static NotificationBase[] s_notifications = null;
    /// <summary>
    /// Notifications received since the last batch, without duplicates, consumed by
    /// process_notifications_coroutine.
    /// </summary>
    private static List<NotificationBase> s_notifications_processing = new List<NotificationBase>(8);
    /// <summary>
    /// Parallel to s_notifications: index i holds the scheduled date for s_notifications[i].
    /// </summary>
    private static DateTime[] s_scheduler_output = null;

    private static Coroutine s_coroutine_process_notifications = null;
    private static Coroutine s_wait_to_complete = null;
    /// <summary>
    /// Set while a schedule pass is pending completion, so repeated requests before then do not
    /// recompute.
    /// </summary>
    private static bool s_is_updating = false;

    /// <summary>
    /// Inspector settings copied into NotificationScheduler.Settings on every schedule pass.
    /// </summary>
    [SerializeField] private float m_blackout_period_start_hour;
    [SerializeField] private float m_blackout_period_duration_hours;
    [SerializeField] private int m_daily_limit;
    [SerializeField] private float m_min_delay;

    public static void setup()
    {
        add_listeners();

        NotificationManager data = ManagerSingleton<NotificationManager>.Data;
        // The child order found here fixes the index order used by the scheduler output array.
        s_notifications = data.GetComponentsInChildren<NotificationBase>();
        s_scheduler_output = new DateTime[s_notifications.Length];
    }

    public static void check_for_push_notifications()
    {
        if (NotificationsManager.Instance == null)
        {
            return;
        }

        // Expected as a type name, optionally followed by a colon and an amount.
        string push_notification_info = GCPushNotifications.get_push_notification_reward_information();
        if (string.IsNullOrEmpty(push_notification_info))
        {
            return;
        }

        int refund_amount = 0;
        int parse_index = push_notification_info.IndexOf(':');
        // A value such as "name:50" splits into type "name" and refund 50; with no colon, or a
        // colon at index 0, the whole string is used as the type and the refund stays 0.
        if (0 < parse_index)
        {
            string amount = push_notification_info.Substring(parse_index + 1).Trim();
            push_notification_info = push_notification_info.Substring(0, parse_index);
            // An amount that does not parse leaves refund_amount at 0.
            int.TryParse(amount, out refund_amount);
        }
        // Clearing before dispatch means the same reward is not handled again on the next unpause.
        GCPushNotifications.clear_reward_information();

        PushNotificationType type = EnumHelper.get_push_notification_type(push_notification_info);
        switch (type)
        {
            case PushNotificationType.ChurnIncentivized:
                {
                    PopupNotificationRewardCurrencyPremium.IsPending = true;
                    break;
                }
            case PushNotificationType.ChurnSale:
            case PushNotificationType.PremiumSale:
                {
                    PopupCurrencyPremiumSale.IsPending = true;
                    break;
                }
            case PushNotificationType.PremiumRefund:
                {
                    PopupCurrencyPremiumRefund.Pending = refund_amount;
                    break;
                }
            default:
                {
                    break;
                }
        }

        // Raised for every parsed type, including ones that match no case.
        if (on_push_notification_processed_event != null)
        {
            on_push_notification_processed_event.Invoke(type);
        }
    }

    /// <summary>
    /// With update_fire_times, the whole schedule is recomputed before the lookup. Returns the
    /// first definition of the given type, or null before setup or when none matches.
    /// </summary>
    public static NotificationBase get_notification(
        NotificationType type,
        bool update_fire_times = false)
    {
        if (update_fire_times)
        {
            update_notification_fire_times();
        }

        if (ZooHelper.is_null_empty(s_notifications))
        {
            return null;
        }

        return s_notifications.FirstOrDefault(x => (x.NotificationType == type));
    }

    /// <summary>
    /// Returns the last saved scheduled date, or TimeHelper.DEFAULT_DATE when nothing was saved or
    /// the definition is null.
    /// </summary>
    public static DateTime get_date_fired(NotificationBase definition)
    {
        if (definition == null)
        {
            return TimeHelper.DEFAULT_DATE;
        }

        string key = get_fire_time_save_key(definition.NotificationType);
        return SaveSystem.get_date(key, TimeHelper.DEFAULT_DATE);
    }

    public static DateTime get_date_fired(NotificationType notification_type)
    {
        string key = get_fire_time_save_key(notification_type);
        return SaveSystem.get_date(key, TimeHelper.DEFAULT_DATE);
    }

    /// <summary>
    /// Clearing the handles lets process_notification and wait_to_call start fresh coroutines after
    /// all coroutines are stopped.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        s_coroutine_process_notifications = null;
        s_wait_to_complete = null;
    }

    /// <summary>
    /// Notifications arriving in the same frame are collected into one batch, and a new coroutine
    /// starts only when none is running. Calls with null custom_data or an unknown type are
    /// ignored.
    /// </summary>
    public static void process_notification(
        NotificationType type,
        Hashtable custom_data)
    {
        if (custom_data == null)
        {
            return;
        }

        NotificationBase notification = NotificationManager.get_notification(type);
        if (notification == null)
        {
            return;
        }

        s_notifications_processing.add_unique(notification);
        if (s_coroutine_process_notifications == null)
        {
            start_coroutine(process_notifications_coroutine(), ref s_coroutine_process_notifications);
        }
    }

    private static void add_listeners()
    {
        // Removing first keeps a repeated setup from subscribing the listener twice.
        remove_listeners();
        Main.on_main_unpause_event += on_main_unpause_listener;
    }

    private static void remove_listeners()
    {
        Main.on_main_unpause_event -= on_main_unpause_listener;
    }

    private static string get_fire_time_save_key(NotificationType notification_type)
    {
        string key = null;
        if (!s_save_key_fire_time.TryGetValue(notification_type, out key))
        {
            // The key is the fixed prefix followed by the cached enum name for the type.
            key = (SAVE_KEY_FIRE_TIME + EnumCache.NOTIFICATION_TYPE[notification_type]);
            s_save_key_fire_time[notification_type] = key;
        }
        return key;
    }

    private static void set_date_fired(NotificationType notification_type, DateTime date)
    {
        string key = get_fire_time_save_key(notification_type);
        SaveSystem.set_date(key, date);
    }

    private static void on_update_complete()
    {
        s_is_updating = false;
    }

    private static void on_wait_to_complete()
    {
        s_wait_to_complete = null;
        on_update_complete();
    }

    /// <summary>
    /// Runs the scheduler over all definitions and saves each result. Unschedulable ones are saved
    /// as DateTime.MinValue. s_is_updating is cleared only when on_wait_to_complete runs through
    /// wait_to_call, so calls before then return without recomputing.
    /// </summary>
    private static void update_notification_fire_times()
    {
        if (s_is_updating)
        {
            return;
        }

        s_is_updating = true;

        NotificationManager data = ManagerSingleton<NotificationManager>.Data;
        NotificationScheduler.Settings scheduler_settings = new NotificationScheduler.Settings()
        {
            BlackoutStartHour = data.m_blackout_period_start_hour,
            BlackoutDurationHours = data.m_blackout_period_duration_hours,
            DailyLimit = data.m_daily_limit,
            MinDelay = data.m_min_delay,
            MinSecondsBetween = ABVariables.NOTIFICATIONS_LOCAL_MIN_TIME_BETWEEN.Value
        };

        NotificationScheduler.schedule(s_notifications, ref s_scheduler_output, Main.Date.ToLocalTime(), scheduler_settings);
        for (int i = 0; i < s_notifications.Length; ++i)
        {
            set_date_fired(s_notifications[i].NotificationType, s_scheduler_output[i]);
        }

        wait_to_call(on_wait_to_complete, ref s_wait_to_complete, 0.0f, true);
    }

    private static IEnumerator process_notifications_coroutine()
    {
        // Waiting one frame lets every process_notification call made this frame join the batch.
        yield return null;

        if (s_notifications_processing.Count == 0)
        {
            yield break;
        }

        Dictionary<CurrencyType, double> rewards_earned = new Dictionary<CurrencyType, double>();
        // Sorting uses the saved fire dates, so earlier-scheduled notifications come first in the
        // list handed to listeners.
        s_notifications_processing.Sort((x, y) => get_date_fired(x).CompareTo(get_date_fired(y)));

        NotificationBase notification;
        for (int i = 0; i < s_notifications_processing.Count; ++i)
        {
            notification = s_notifications_processing[i];
            if (notification == null)
            {
                continue;
            }

            // For each currency type, only the largest single amount is kept, not the sum. Two
            // notifications worth 5 and 10 premium grant 10 in total.
            if ((notification.CurrencyDelta != null) && (notification.CurrencyDelta.CurrencyType != CurrencyType.Invalid) && (notification.CurrencyDelta.Amount > 0.0))
            {
                double earned_so_far = 0.0;
                if (rewards_earned.TryGetValue(notification.CurrencyDelta.CurrencyType, out earned_so_far))
                {
                    if (notification.CurrencyDelta.Amount > earned_so_far)
                    {
                        rewards_earned[notification.CurrencyDelta.CurrencyType] = notification.CurrencyDelta.Amount;
                    }
                }
                else
                {
                    rewards_earned[notification.CurrencyDelta.CurrencyType] = notification.CurrencyDelta.Amount;
                }
            }
        }

        foreach (KeyValuePair<CurrencyType, double> kv in rewards_earned)
        {
            CurrencyManager.add_amount(kv.Key, kv.Value, CurrencySource.Notifications);
        }

        if (on_game_notifications_processed_event != null)
        {
            on_game_notifications_processed_event.Invoke(s_notifications_processing);
        }
        s_notifications_processing.Clear();

        s_coroutine_process_notifications = null;
    }

    private static void on_main_unpause_listener()
    {
        check_for_push_notifications();
    }
}
