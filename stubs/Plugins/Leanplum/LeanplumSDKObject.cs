// Stand-in for the Leanplum SDK's platform binding base (LeanplumSDK.LeanplumSDKObject), with no
// service behind it. Start succeeds on the next engine frame with no content, so every variable
// keeps its default and no downloads are pending; as in the SDK, a handler added to Started,
// VariablesChanged or VariablesChangedAndNoDownloadsPending after that runs at once. Tracked
// events and purchases (TrackedEvents) are recorded in order for tests to read, as are the user
// attributes.
using System.Collections.Generic;

namespace LeanplumSDK
{
	public class LeanplumSDKObject
	{
		/// <summary>One recorded call to Track, TrackGooglePlayPurchase (named "Purchase") or AdvanceTo (named as the state).</summary>
		public sealed class TrackedEvent
		{
			public TrackedEvent(string name, double value, string info, IDictionary<string, object> parameters)
			{
				Name = name;
				Value = value;
				Info = info;
				Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			}

			public string Name { get; private set; }
			public double Value { get; private set; }
			public string Info { get; private set; }
			public Dictionary<string, object> Parameters { get; private set; }
		}

		private StartHandler m_started;
		private VariablesChangedHandler m_variables_changed;
		private VariablesChangedAndNoDownloadsPendingHandler m_variables_changed_and_no_downloads_pending;
		private bool m_start_called;

		private readonly List<TrackedEvent> m_tracked_events = new List<TrackedEvent>();
		private readonly Dictionary<string, object> m_user_attributes = new Dictionary<string, object>();

		public bool HasStarted { get; private set; }

		/// <summary>Test hook: every event and purchase recorded so far, oldest first.</summary>
		public List<TrackedEvent> TrackedEvents
		{
			get { return m_tracked_events; }
		}

		public Dictionary<string, object> UserAttributes
		{
			get { return m_user_attributes; }
		}

		public event StartHandler Started
		{
			add
			{
				m_started += value;
				if (HasStarted)
				{
					value(true);
				}
			}
			remove { m_started -= value; }
		}

		public event VariablesChangedHandler VariablesChanged
		{
			add
			{
				m_variables_changed += value;
				if (HasStarted)
				{
					value();
				}
			}
			remove { m_variables_changed -= value; }
		}

		public event VariablesChangedAndNoDownloadsPendingHandler VariablesChangedAndNoDownloadsPending
		{
			add
			{
				m_variables_changed_and_no_downloads_pending += value;
				if (HasStarted)
				{
					value();
				}
			}
			remove { m_variables_changed_and_no_downloads_pending -= value; }
		}

		public virtual void SetAppVersion(string version)
		{
		}

		public virtual void SetDeviceId(string deviceId)
		{
		}

		public virtual void SetGcmSenderId(string senderId)
		{
		}

		public virtual void SetAppIdForDevelopmentMode(string appId, string accessKey)
		{
		}

		public virtual void SetAppIdForProductionMode(string appId, string accessKey)
		{
		}

		public virtual void SetNetworkTimeout(int seconds, int downloadSeconds)
		{
		}

		public virtual void Start(string userId, IDictionary<string, object> attributes)
		{
			if (m_start_called)
			{
				return;
			}

			m_start_called = true;
			SetUserAttributes(attributes);
			PluginFrames.next_frame(finish_start);
		}

		public virtual void SetUserId(string newUserId)
		{
		}

		public virtual void SetUserAttributes(IDictionary<string, object> newAttributes)
		{
			if (newAttributes == null)
			{
				return;
			}

			foreach (KeyValuePair<string, object> pair in newAttributes)
			{
				m_user_attributes[pair.Key] = pair.Value;
			}
		}

		/// <summary>There is no content to fetch, so the variables keep their values.</summary>
		public virtual void ForceContentUpdate()
		{
		}

		public virtual void Track(string eventName, double value, string info, IDictionary<string, object> parameters)
		{
			m_tracked_events.Add(new TrackedEvent(eventName, value, info, parameters));
		}

		public virtual void TrackGooglePlayPurchase(string item, long priceMicros, string currencyCode, string purchaseData, string dataSignature,
			IDictionary<string, object> parameters)
		{
			var purchase_parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
			purchase_parameters["item"] = item;
			purchase_parameters["currencyCode"] = currencyCode;
			m_tracked_events.Add(new TrackedEvent("Purchase", priceMicros / 1000000.0, item, purchase_parameters));
		}

		public virtual void AdvanceTo(string state, string info, IDictionary<string, object> parameters)
		{
		}

		public virtual void PauseState()
		{
		}

		public virtual void ResumeState()
		{
		}

		private void finish_start()
		{
			HasStarted = true;

			if (m_started != null)
			{
				m_started(true);
			}

			if (m_variables_changed != null)
			{
				m_variables_changed();
			}

			if (m_variables_changed_and_no_downloads_pending != null)
			{
				m_variables_changed_and_no_downloads_pending();
			}
		}
	}
}
