// Stand-in for the Google Play Games plugin for Unity's client configuration
// (GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder). The stand-in has no
// service to ask for saved games or scopes, so the configuration holds nothing.
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public Builder AddOauthScope(string scope)
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}
