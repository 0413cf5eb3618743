// Stand-in for the game engine's SleepTimeout: the two special values of Screen.sleepTimeout.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}
}
