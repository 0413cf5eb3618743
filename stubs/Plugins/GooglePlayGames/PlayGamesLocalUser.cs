// Stand-in for the Google Play Games plugin for Unity's local user (GooglePlayGames.PlayGamesLocalUser),
// the engine's ILocalUser for the signed-in player. A test builds one (id, name, access token,
// friends) and hands it to PlayGamesPlatform.TestSignInAnswer to sign in.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
	{
		private readonly IUserProfile[] m_friends;

		public PlayGamesLocalUser(string id, string userName, string accessToken, params IUserProfile[] friends) : base(id, userName)
		{
			AccessToken = accessToken;
			m_friends = friends ?? new IUserProfile[0];
		}

		public string AccessToken { get; private set; }

		public IUserProfile[] friends
		{
			get { return m_friends; }
		}
	}
}
