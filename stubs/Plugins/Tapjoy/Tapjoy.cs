// Stand-in for the Tapjoy SDK for Unity's static API (TapjoyUnity.Tapjoy), an offer-wall ad service
// with no service behind it. Connect succeeds; there is never content to show and no currency
// service, so placement requests fail and balance and spend requests answer with a failure. As in
// the SDK, results arrive on the next engine frame through the events. The pay-per-action ids that
// the game completes are kept in order (CompletedActions), for a test or play to read.
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
	public delegate void OnConnectSuccessHandler();

	public delegate void OnConnectFailureHandler();

	public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);

	public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);

	public delegate void OnGetCurrencyBalanceResponseFailureHandler(string error);

	public delegate void OnSpendCurrencyResponseHandler(string currencyName, int balance);

	public delegate void OnSpendCurrencyResponseFailureHandler(string error);

	public static class Tapjoy
	{
		private const string NO_CURRENCY_SERVICE = "No currency service in the stand-in";

		public static event OnConnectSuccessHandler OnConnectSuccess;
		public static event OnConnectFailureHandler OnConnectFailure;
		public static event OnEarnedCurrencyHandler OnEarnedCurrency;
		public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
		public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
		public static event OnSpendCurrencyResponseHandler OnSpendCurrencyResponse;
		public static event OnSpendCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;

		public static bool IsConnected { get; private set; }

		public static readonly List<string> CompletedActions = new List<string>();

		public static void Connect(string sdkKey)
		{
			PluginFrames.next_frame(() =>
			{
				IsConnected = true;
				if (OnConnectSuccess != null)
				{
					OnConnectSuccess();
				}
			});
		}

		public static void SetDebugEnabled(bool enabled)
		{
		}

		public static void SubjectToGDPR(bool gdprApplicable)
		{
		}

		public static void SetUserConsent(string consent)
		{
		}

		public static void SetUserID(string userId)
		{
		}

		public static void SetUserLevel(int userLevel)
		{
		}

		public static void ActionComplete(string actionID)
		{
			CompletedActions.Add(actionID);
		}

		public static string GetSupportURL()
		{
			return string.Empty;
		}

		public static float GetCurrencyMultiplier()
		{
			return 1f;
		}

		public static void GetCurrencyBalance()
		{
			PluginFrames.next_frame(() =>
			{
				if (OnGetCurrencyBalanceResponseFailure != null)
				{
					OnGetCurrencyBalanceResponseFailure(NO_CURRENCY_SERVICE);
				}
			});
		}

		public static void SpendCurrency(int amount)
		{
			PluginFrames.next_frame(() =>
			{
				if (OnSpendCurrencyResponseFailure != null)
				{
					OnSpendCurrencyResponseFailure(NO_CURRENCY_SERVICE);
				}
			});
		}
	}
}
