// Stand-in for the Google Play Games plugin for Unity's player profile (GooglePlayGames.PlayGamesUserProfile),
// the engine's IUserProfile for a Play Games player.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesUserProfile : IUserProfile
	{
		public PlayGamesUserProfile(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
		}

		public string id { get; private set; }
		public string userName { get; private set; }
	}
}
