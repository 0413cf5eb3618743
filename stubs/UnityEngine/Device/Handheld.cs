// Stand-in for the game engine's Handheld: the phone's vibrator and activity indicator. Nothing
// vibrates or spins here; each call is logged and the indicator's state is kept.
namespace UnityEngine
{
	public static class Handheld
	{
		static AndroidActivityIndicatorStyle s_style = AndroidActivityIndicatorStyle.DontShow;

		public static bool IsActivityIndicatorShown { get; private set; }

		public static void Vibrate()
		{
			Debug.Log("[Handheld] Vibrate");
		}

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
			s_style = style;
		}

		public static void StartActivityIndicator()
		{
			IsActivityIndicatorShown = s_style != AndroidActivityIndicatorStyle.DontShow;
		}

		public static void StopActivityIndicator()
		{
			IsActivityIndicatorShown = false;
		}
	}
}
