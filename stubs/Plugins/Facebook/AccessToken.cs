// Stand-in for the Facebook SDK for Unity's Facebook.Unity.AccessToken: the signed-in user's token.
// CurrentAccessToken is null (signed out) until a test sets it or a login through FB.TestLoginAnswer.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		/// <summary>Settable so a test can sign a user in; FB.LogOut clears it.</summary>
		public static AccessToken CurrentAccessToken { get; set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}
}
