// Stand-in for the game engine's AndroidJNIHelper: only its debug switch is kept.
namespace UnityEngine
{
	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
	}
}
