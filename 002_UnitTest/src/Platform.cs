/// <summary>
/// The device platform the build runs on; see Platforms.platform.
/// </summary>
public enum Platform
{
	Android,
	iPad
}
