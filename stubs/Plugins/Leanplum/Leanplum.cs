// Stand-in for the Leanplum SDK for Unity's static API (LeanplumSDK.Leanplum), a metrics and A/B
// testing service. Every call goes to the binding in LeanplumFactory.SDK, as in the SDK.
using System.Collections.Generic;

namespace LeanplumSDK
{
	public delegate void StartHandler(bool success);

	public delegate void VariablesChangedHandler();

	public delegate void VariablesChangedAndNoDownloadsPendingHandler();

	public static class Leanplum
	{
		public static event StartHandler Started
		{
			add { LeanplumFactory.SDK.Started += value; }
			remove { LeanplumFactory.SDK.Started -= value; }
		}

		public static event VariablesChangedHandler VariablesChanged
		{
			add { LeanplumFactory.SDK.VariablesChanged += value; }
			remove { LeanplumFactory.SDK.VariablesChanged -= value; }
		}

		public static event VariablesChangedAndNoDownloadsPendingHandler VariablesChangedAndNoDownloadsPending
		{
			add { LeanplumFactory.SDK.VariablesChangedAndNoDownloadsPending += value; }
			remove { LeanplumFactory.SDK.VariablesChangedAndNoDownloadsPending -= value; }
		}

		public static void SetAppVersion(string version)
		{
			LeanplumFactory.SDK.SetAppVersion(version);
		}

		public static void SetDeviceId(string deviceId)
		{
			LeanplumFactory.SDK.SetDeviceId(deviceId);
		}

		public static void SetGcmSenderId(string senderId)
		{
			LeanplumFactory.SDK.SetGcmSenderId(senderId);
		}

		public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
		{
			LeanplumFactory.SDK.SetAppIdForDevelopmentMode(appId, accessKey);
		}

		public static void SetAppIdForProductionMode(string appId, string accessKey)
		{
			LeanplumFactory.SDK.SetAppIdForProductionMode(appId, accessKey);
		}

		public static void SetNetworkTimeout(int seconds, int downloadSeconds)
		{
			LeanplumFactory.SDK.SetNetworkTimeout(seconds, downloadSeconds);
		}

		public static void Start(IDictionary<string, object> attributes)
		{
			LeanplumFactory.SDK.Start(null, attributes);
		}

		public static void Start(string userId, IDictionary<string, object> attributes)
		{
			LeanplumFactory.SDK.Start(userId, attributes);
		}

		public static void SetUserId(string newUserId)
		{
			LeanplumFactory.SDK.SetUserId(newUserId);
		}

		public static void SetUserAttributes(IDictionary<string, object> newAttributes)
		{
			LeanplumFactory.SDK.SetUserAttributes(newAttributes);
		}

		public static void ForceContentUpdate()
		{
			LeanplumFactory.SDK.ForceContentUpdate();
		}

		public static void Track(string eventName, double value, IDictionary<string, object> parameters)
		{
			LeanplumFactory.SDK.Track(eventName, value, null, parameters);
		}

		public static void TrackGooglePlayPurchase(string item, long priceMicros, string currencyCode, string purchaseData, string dataSignature,
			IDictionary<string, object> parameters)
		{
			LeanplumFactory.SDK.TrackGooglePlayPurchase(item, priceMicros, currencyCode, purchaseData, dataSignature, parameters);
		}

		public static void AdvanceTo(string state)
		{
			LeanplumFactory.SDK.AdvanceTo(state, null, null);
		}

		public static void AdvanceTo(string state, IDictionary<string, object> parameters)
		{
			LeanplumFactory.SDK.AdvanceTo(state, null, parameters);
		}

		public static void AdvanceTo(string state, string info)
		{
			LeanplumFactory.SDK.AdvanceTo(state, info, null);
		}

		public static void AdvanceTo(string state, string info, IDictionary<string, object> parameters)
		{
			LeanplumFactory.SDK.AdvanceTo(state, info, parameters);
		}

		public static void PauseState()
		{
			LeanplumFactory.SDK.PauseState();
		}

		public static void ResumeState()
		{
			LeanplumFactory.SDK.ResumeState();
		}
	}
}
