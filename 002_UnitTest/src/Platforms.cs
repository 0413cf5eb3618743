using System;

/// <summary>
/// Which platform and store the build is for. The platform comes from the build's defines; the
/// store is Amazon when the AppIDs asset is the Amazon platform's.
/// </summary>
public static class Platforms
{
	private const string AMAZON_PLATFORM_NAME = "Amazon";

	public static Platform platform
	{
		get
		{
#if UNITY_IOS
			return Platform.iPad;
#else
			return Platform.Android;
#endif
		}
	}

	public static bool IsiOS
	{
		get
		{
#if UNITY_IOS
			return true;
#else
			return false;
#endif
		}
	}

	/// <summary>
	/// False when no AppIDs asset is loaded.
	/// </summary>
	public static bool IsAmazon
	{
		get
		{
			AppIDs app_ids = AppIDs.Instance;
			return platform == Platform.Android && app_ids != null && string.Equals(app_ids.PlatformName, AMAZON_PLATFORM_NAME, StringComparison.OrdinalIgnoreCase);
		}
	}
}
