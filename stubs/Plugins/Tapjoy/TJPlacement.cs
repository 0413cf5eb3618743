// Stand-in for the Tapjoy SDK for Unity's placements (TapjoyUnity.TJPlacement, TJActionRequest).
// There is never content: a content request fails on the next engine frame with OnRequestFailure,
// content is never ready, and ShowContent shows nothing.
using System;

namespace TapjoyUnity
{
	public delegate void OnRequestSuccessHandler(TJPlacement placement);

	public delegate void OnRequestFailureHandler(TJPlacement placement, string error);

	public delegate void OnContentReadyHandler(TJPlacement placement);

	public delegate void OnContentShowHandler(TJPlacement placement);

	public delegate void OnContentDismissHandler(TJPlacement placement);

	public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);

	public delegate void OnRewardRequestHandler(TJPlacement placement, TJActionRequest request, string itemId, int quantity);

	public class TJPlacement
	{
		private const string NO_CONTENT = "No content available";

		public static event OnRequestSuccessHandler OnRequestSuccess;
		public static event OnRequestFailureHandler OnRequestFailure;
		public static event OnContentReadyHandler OnContentReady;
		public static event OnContentShowHandler OnContentShow;
		public static event OnContentDismissHandler OnContentDismiss;
		public static event OnPurchaseRequestHandler OnPurchaseRequest;
		public static event OnRewardRequestHandler OnRewardRequest;

		private readonly string m_name;

		private TJPlacement(string name)
		{
			m_name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			return new TJPlacement(placementName);
		}

		public string GetName()
		{
			return m_name;
		}

		public void RequestContent()
		{
			PluginFrames.next_frame(() =>
			{
				if (OnRequestFailure != null)
				{
					OnRequestFailure(this, NO_CONTENT);
				}
			});
		}

		public bool IsContentReady()
		{
			return false;
		}

		public void ShowContent()
		{
		}
	}

	public class TJActionRequest
	{
	}
}
