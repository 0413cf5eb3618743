/*
 * Tracks whether a premium currency sale is running. setup fixes the end time from END_DATE, and
 * check_requirements gates the sale on player level and a week since install; the check reruns
 * whenever the level changes. Nothing here is saved, and before setup the requirement flag is
 * false, so IsAvailable reads false.
 */
using System;

public static class CurrencyPremiumSale
{
	public const double SECONDS_NEW_USER_RESTRICTION = TimeHelper.SECONDS_IN_DAY * 7d; //604800d;
	public const double SECONDS_PULSE_UI = 30d;
	public const double SECONDS_WARNING = 900d;
	public const int LEVEL_REQUIREMENT = 9;

	public static event Action on_currency_premium_sale_start_event;
	private static readonly DateTime END_DATE = TimeHelper.DEFAULT_DATE;

	public static bool AreRequirementsMet { get; private set; }
	public static DateTime EndDate { get; private set; }
	public static double EndTime { get; private set; }

	public static bool IsAvailable
	{
		get { return SecondsRemaining > 0d; }
	}
	public static double SecondsRemaining
	{
		get
		{
			if (AreRequirementsMet)
				return EndTime - Main.CurrentTime;
			else
				return 0d;
		}
    }

	public static void setup()
	{
		add_listeners();
		EndDate = END_DATE;
		EndTime = (EndDate - Main.BASE_DATE).TotalSeconds;
		check_requirements();
		if (IsAvailable && on_currency_premium_sale_start_event != null)
			on_currency_premium_sale_start_event();
	}

	public static void check_requirements()
	{
		// Cleared first so that any failed gate leaves the sale unavailable.
		AreRequirementsMet = false;

		if (PlayerManager.Level < LEVEL_REQUIREMENT)
			return;

		if (Main.SecondsSinceInstall < SECONDS_NEW_USER_RESTRICTION)
			return;

		AreRequirementsMet = true;
	}

	#region Listeners

	private static void add_listeners()
	{
		// Unsubscribing first keeps repeated setup calls from adding the listener twice.
		remove_listeners();
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
	}
	private static void remove_listeners()
	{
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
	}
	private static void on_player_level_changed_listener(int level_previous, int level_new)
	{
		check_requirements();		
	}
	#endregion
}
