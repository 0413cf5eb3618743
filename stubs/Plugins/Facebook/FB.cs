// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a sign-in service with no network.
// It answers as signed out: logins come back cancelled, dialogs cancelled, graph calls with an
// error. Only a test's own call signs a user in (TestLoginAnswer, or AccessToken.CurrentAccessToken),
// and only a test's GraphResponder answers graph calls. A login answers half a second later, when the
// player comes back from the SDK's login activity; the other callbacks run before the call returns.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		private const string CANCELLED_RAW_RESULT = "{\"cancelled\":true}";
		private const float LOGIN_ACTIVITY_SECONDS = 0.5f;

		/// <summary>Test hook: when set, a login signs in with this token and answers success.</summary>
		public static AccessToken TestLoginAnswer { get; set; }

		/// <summary>
		/// Test hook: answers a graph call made while signed in, as raw JSON; null answers an error.
		/// Without it every graph call answers an error.
		/// </summary>
		public static Func<string, HttpMethod, string> GraphResponder { get; set; }

		private static bool IsInitialized { get; set; }

		public static bool IsLoggedIn
		{
			get { return IsInitialized && AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(string appId, string clientToken, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests,
			string authResponse, string javascriptSDKLocale, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			PluginFrames.after(LOGIN_ACTIVITY_SECONDS, () => {
				Result result;
				if (TestLoginAnswer != null)
				{
					AccessToken.CurrentAccessToken = TestLoginAnswer;
					result = new Result(null, "{\"access_token\":\"" + escape(TestLoginAnswer.TokenString) + "\",\"user_id\":\"" + escape(TestLoginAnswer.UserId) + "\"}");
				}
				else
				{
					result = new Result(null, CANCELLED_RAW_RESULT);
				}

				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			string raw = null;
			string error = "Not signed in";
			if (IsLoggedIn)
			{
				raw = GraphResponder != null ? GraphResponder(query, method) : null;
				error = raw == null ? "No graph service in the stand-in" : null;
			}

			if (callback != null)
			{
				callback(new Result(error, raw ?? string.Empty));
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			if (callback != null)
			{
				callback(new Result(null, CANCELLED_RAW_RESULT));
			}
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture,
			string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			if (callback != null)
			{
				callback(new Result(null, CANCELLED_RAW_RESULT));
			}
		}

		private static string escape(string value)
		{
			return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		private sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
		{
			public Result(string error, string raw_result)
			{
				Error = error;
				RawResult = raw_result;
			}

			public string Error { get; private set; }
			public string RawResult { get; private set; }
		}
	}
}
