// Stand-in for the game engine's QueueMode (Animation.PlayQueued / CrossFadeQueued).
namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}
}
