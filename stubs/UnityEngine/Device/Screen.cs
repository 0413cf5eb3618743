// Stand-in for the game engine's Screen: the device screen's size and settings. A phone held upright
// (1080 x 1920) unless the start program or a test sets another size with SetResolution.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_width = 1080;
		static int s_height = 1920;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_width = width;
			s_height = height;
			fullScreen = fullscreen;
		}
	}
}
