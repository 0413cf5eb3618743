// Stand-in for the engine's UnityEngine.SocialPlatforms (the user interfaces that the Google Play
// Games stand-in implements) and Social (the engine's default social platform, which on Android
// has no service behind it).
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		IUserProfile[] friends { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>The iOS platform; the Android player never uses it.</summary>
	public class GameCenterPlatform
	{
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>The engine's local platform shows nothing on Android.</summary>
		public static void ShowAchievementsUI()
		{
			Debug.Log("Social.ShowAchievementsUI: no achievements UI on this platform");
		}
	}
}
