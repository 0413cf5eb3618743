// Stand-in for the game engine's AnimationBlendMode.
namespace UnityEngine
{
	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}
}
