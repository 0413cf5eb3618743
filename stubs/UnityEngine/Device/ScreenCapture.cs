// Stand-in for the game engine's ScreenCapture: nothing is drawn here, so a screenshot is only logged.
namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Debug.Log("[ScreenCapture] CaptureScreenshot " + filename + " x" + superSize + " (nothing drawn: no file written)");
		}

		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
	}
}
