// Stand-in for the engine's UnityEngine.SocialPlatforms (the user and platform interfaces that the
// Google Play Games stand-in implements) and Social (the active social platform, which a plugin's
// activation sets; the engine's own default on Android has no service behind it).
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

	public interface ISocialPlatform
	{
		void ShowAchievementsUI();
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
		/// <summary>The platform that Social's calls go to, once a plugin activates itself.</summary>
		public static SocialPlatforms.ISocialPlatform Active { get; set; }

		/// <summary>The engine's local platform (no plugin active) shows nothing on Android.</summary>
		public static void ShowAchievementsUI()
		{
			if (Active != null)
			{
				Active.ShowAchievementsUI();
				return;
			}

			Debug.Log("Social.ShowAchievementsUI: no achievements UI on this platform");
		}
	}
}
