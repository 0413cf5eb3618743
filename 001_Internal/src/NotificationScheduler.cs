/*
 * Computes final fire dates for a set of notification inputs. The rules are a minimum delay, a
 * minimum spacing between fires, a daily cap and a daily blackout window. Entries that cannot be
 * scheduled are moved to the tail, and the rest are sorted by date and priority. They are then
 * walked in order, each pushed to no earlier than the last fire plus the spacing and out of the
 * blackout. Results go back into the output array by original input index, and excluded entries
 * get DateTime.MinValue.
 */
using System;
using UnityEngine;

public interface INotificationSchedulerInput
{
    bool IsSchedulable { get; }
    DateTime DateToFire { get; }
    int Priority { get; }
}

public struct NotificationSchedulerData : IComparable<NotificationSchedulerData>
{
    public int InputIndex;
    /// <summary>
    /// DateOriginal keeps the delayed requested time for tie-breaking, while DateScheduled is moved
    /// later as constraints apply.
    /// </summary>
    public DateTime DateOriginal;
    public DateTime DateScheduled;
    public int Priority;

    public int CompareTo(NotificationSchedulerData other)
    {
        int result = DateScheduled.CompareTo(other.DateScheduled);

        // higher priority in lower index
        if (result == 0)
        {
            result = other.Priority.CompareTo(Priority);
        }

        if (result == 0)
        {
            // Once scheduled date and priority tie, the requested date and then the input index
            // decide, so the order is total and repeatable.
            result = DateOriginal.CompareTo(other.DateOriginal);
        }

        if (result == 0)
        {
            result = InputIndex.CompareTo(other.InputIndex);
        }

        return result;
    }
}

public static class NotificationScheduler
{
    public struct Settings
    {
        public float BlackoutStartHour;
        public float BlackoutDurationHours;
        public int DailyLimit;
        public float MinDelay;
        public float MinSecondsBetween;
    }

    public static bool schedule(
        INotificationSchedulerInput[] input_array,
        ref DateTime[] output_array,
        DateTime start_date,
        Settings settings)
    {
        // Returns false and leaves the output untouched when the array lengths differ.
        if (output_array.Length != input_array.Length)
        {
            return false;
        }

        float min_delay = Mathf.Max(0.0f, settings.MinDelay);
        float min_seconds_between = Mathf.Max(0.0f, settings.MinSecondsBetween);
        // Negative delays and spacing become zero, and a daily limit below 1 is treated as 1.
        int max_daily_limit = Math.Max(1, settings.DailyLimit);
        float blackout_start = Mathf.Clamp(settings.BlackoutStartHour, 0, 24.0f);
        // Capping the duration at 23 hours leaves at least one open hour each day.
        float blackout_duration = Mathf.Clamp(settings.BlackoutDurationHours, 0.0f, 23.0f);

        int length = input_array.Length;
        // Shrinks by one for each excluded entry swapped to the tail, so indices below it are the
        // schedulable prefix.
        int length_schedulable = length;
        NotificationSchedulerData[] sort_array = new NotificationSchedulerData[length];

        INotificationSchedulerInput input;
        // Walking backwards means the slot swapped into i already holds a processed schedulable
        // entry, or is i itself, so nothing is skipped.
        for (int i = length - 1; 0 <= i; --i)
        {
            input = input_array[i];

            sort_array[i].InputIndex = i;
            sort_array[i].DateOriginal = sort_array[i].DateScheduled = DateTime.MinValue;
            sort_array[i].Priority = input.Priority;

            if (input.IsSchedulable)
            {
                DateTime date_to_fire = input.DateToFire;
                // Dates before the start, including DateTime.MinValue, count as not schedulable.
                if (start_date <= date_to_fire)
                {
                    sort_array[i].DateOriginal = sort_array[i].DateScheduled = date_to_fire.AddSeconds(min_delay);
                    continue;
                }
            }

            swap(ref sort_array[--length_schedulable], ref sort_array[i]);
        }

        Array.Sort(sort_array, 0, length_schedulable);

        DateTime previous_scheduled_day = DateTime.MinValue;
        int num_scheduled_today = 0;
        
        DateTime next_date = start_date;
        for (int i = 0; i < length_schedulable; ++i)
        {
            // next_date is the earliest allowed slot; an entry requested later than it keeps its
            // own time.
            if (next_date < sort_array[i].DateScheduled)
            {
                next_date = sort_array[i].DateScheduled;
            }

            next_date = schedule_around_blackout_period(next_date, blackout_start, blackout_duration);

            int j = i;
            // Every remaining entry earlier than the allowed slot is pulled up to it and then
            // re-sorted, so priority chooses among those now tied. Example: A at 10:00 with
            // priority 1 and B at 10:01 with priority 5, with the slot at 10:05, both move to
            // 10:05 and B fires first.
            while ((j < length_schedulable) && (sort_array[j].DateScheduled < next_date))
            {
                sort_array[j].DateScheduled = next_date;
                ++j;
            }

            Array.Sort(sort_array, i, length_schedulable - i);
            DateTime fire_date = sort_array[i].DateScheduled;

            DateTime curr_day = fire_date.Date;
            if (curr_day == previous_scheduled_day)
            {
                ++ num_scheduled_today;
            }
            else
            {
                num_scheduled_today = 1;
                previous_scheduled_day = curr_day;
            }

            next_date = fire_date.AddSeconds(min_seconds_between);
            // When the cap is reached and the next slot falls on the same day, it jumps to
            // midnight of the next day. With limit 2 and an hour's spacing, a second fire at 09:00
            // moves the next slot from 10:00 to the following midnight.
            if ((next_date.Date == previous_scheduled_day) && (num_scheduled_today >= max_daily_limit))
            {
                next_date = previous_scheduled_day.AddDays(1.0);
            }
        }

        // Runs over all entries, so the excluded tail writes its DateTime.MinValue back too.
        for (int i = 0; i < length; ++i)
        {
            output_array[sort_array[i].InputIndex] = sort_array[i].DateScheduled;
        }

        return true;
    }

    /// <summary>
    /// Checks both today's and yesterday's window, because a late window crosses midnight. With a
    /// 22:00 start and 8 hours duration, 03:00 falls in yesterday's 22:00 to 06:00 window and moves
    /// to 06:00.
    /// </summary>
    private static DateTime schedule_around_blackout_period(DateTime date, float start_hour, float duration)
    {
        long ticks_day = TimeSpan.FromDays(1.0).Ticks;
        long start_ticks = date.Date.Ticks + TimeSpan.FromHours(start_hour).Ticks;
        long end_ticks = start_ticks + TimeSpan.FromHours(duration).Ticks;
        long start_ticks_yesterday = start_ticks - ticks_day;
        long end_ticks_yesterday = end_ticks - ticks_day;

        long test = date.Ticks;
        if ((start_ticks_yesterday <= test) && (test < end_ticks_yesterday))
        {
            test = end_ticks_yesterday;
        }
        else if ((start_ticks <= test) && (test < end_ticks))
        {
            test = end_ticks;
        }

        // Clamps to the valid DateTime range, since window ticks near DateTime.MinValue or
        // MaxValue can fall outside it.
        return new DateTime(Math.Min(DateTime.MaxValue.Ticks, Math.Max(DateTime.MinValue.Ticks, test)));
    }

    private static void swap(ref NotificationSchedulerData a, ref NotificationSchedulerData b)
    {
        NotificationSchedulerData temp = a;
        a = b;
        b = temp;
    }
}
