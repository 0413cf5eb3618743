/*
 * Runs a thirty-day premium currency subscription. start opens or extends the window, and collect
 * pays one day's amount whenever CanCollect holds, then moves the next collect time to
 * Main.Midnight until the days run out. EndTime, CollectTime and the running totals are stored in
 * SaveSystem, so the schedule persists between sessions. Events fire when a subscription starts
 * and when the last day is collected.
 */
using UnityEngine;
using System;

public static class CurrencyPremiumSubscription
{
	public static event Action on_currency_premium_subscription_start_event;
	public static event Action on_currency_premium_subscription_end_event;
	public static double BASE_AMOUNT_DAILY = 75;

	private const string SAVE_KEY_COLLECTED_AMOUNT = "PremiumSubscription::CollectedAmount";
	private const string SAVE_KEY_COLLECTED_DAYS = "PremiumSubscription::CollectedDays";
	private const string SAVE_KEY_COLLECT_TIME = "PremiumSubscription::CollectTime";
	private const string SAVE_KEY_TIME_END = "PremiumSubscription::EndTime";
	private const int LEVEL_REQUIREMENT = 5;
	private const int NUM_DAYS = 30;

	/// <summary>
	/// True from level 5 up, so the offer waits until the player reaches the level requirement.
	/// </summary>
	public static bool IsAvailable
	{
		get { return PlayerManager.Level >= LEVEL_REQUIREMENT; }
	}
	public static double SecondsRemaining
	{
		get { return EndTime - Main.CurrentTime; }
	}
	public static double SecondsUntilCollect
	{
		get { return CollectTime - Main.CurrentTime; }
	}
	public static int DaysRemaining
	{
		// Whole days left, rounded down; for example, 1.5 days of remaining seconds give 1.
		get { return (int)Math.Floor(SecondsRemaining / TimeHelper.SECONDS_IN_DAY); }
	}
	/// <summary>
	/// The VIP bonus is added to the base and the sum is rounded up; with a coefficient of 0.1 this
	/// gives ceil(75 + 7.5) = 83.
	/// </summary>
	public static double AmountPerDay
	{
		get
		{
			double vip_coefficient = VIPManager.CoefficientCurrencyPremium;
			double amount = BASE_AMOUNT_DAILY;
			return Math.Ceiling(amount + (amount * vip_coefficient));
		}
	}
	public static double AmountTotal
	{
		// Uses the current per-day amount, so the total changes with the VIP coefficient.
		get { return (AmountPerDay * NUM_DAYS); }
	}
	public static double AmountCollected
	{
		get { return SaveSystem.get_double(SAVE_KEY_COLLECTED_AMOUNT); }
		private set { SaveSystem.set_double(SAVE_KEY_COLLECTED_AMOUNT, value); }
	}
	public static bool CanCollect
	{
		// Both bounds are inclusive, so a collect is allowed exactly at CollectTime and exactly at
		// EndTime.
		get { return Main.CurrentTime <= EndTime && Main.CurrentTime >= CollectTime; }
	}
	public static double CollectedDays
	{
		get { return SaveSystem.get_double(SAVE_KEY_COLLECTED_DAYS); }
		private set { SaveSystem.set_double(SAVE_KEY_COLLECTED_DAYS, value); }
	}
	public static double CollectTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_COLLECT_TIME); }
		private set { SaveSystem.set_double(SAVE_KEY_COLLECT_TIME, value); }
	}
	public static double EndTime
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_END); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_END, value); }
	}

	public static void collect()
	{
		if (!CanCollect)
			return;

		double amount = AmountPerDay;
		AmountCollected += amount;
		CollectedDays++;

		// The same amount is credited to both the premium IAP currency and the VIP currency.
		CurrencyManager.add_amount(CurrencyType.PremiumIAP, amount, CurrencySource.IAPSubscription);
        CurrencyManager.add_amount(CurrencyType.VIP, amount, CurrencySource.IAPSubscription);

        // With days left, the next collect waits for Main.Midnight. Otherwise both times are
        // cleared and the end event fires.
        if (DaysRemaining > 0)
			CollectTime = Main.Midnight;
		else
		{
			CollectTime = EndTime = 0d;
			if (on_currency_premium_subscription_end_event != null)
				on_currency_premium_subscription_end_event();
		}
	}
	public static void start()
	{
		// An expired or never-started subscription gets a fresh window ending NUM_DAYS - 1 days
		// after Main.Midnight, with collection open immediately. An active one is extended by
		// NUM_DAYS more days.
		if (EndTime < Main.CurrentTime)
		{
			EndTime = Main.Midnight + (TimeHelper.SECONDS_IN_DAY * (NUM_DAYS - 1));
			CollectTime = Main.CurrentTime;
		}
		else
			EndTime += (TimeHelper.SECONDS_IN_DAY * NUM_DAYS);

		if (on_currency_premium_subscription_start_event != null)
			on_currency_premium_subscription_start_event();
	}
}
