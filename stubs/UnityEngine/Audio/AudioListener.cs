// Stand-in for the game engine's AudioListener: the master volume and pause, kept as set.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
