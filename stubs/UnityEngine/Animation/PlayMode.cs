// Stand-in for the game engine's PlayMode (Animation.Play / CrossFade).
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}
