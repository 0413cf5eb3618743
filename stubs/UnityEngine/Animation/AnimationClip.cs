// Stand-in for the game engine's AnimationClip: a clip's name, length and wrap mode; there are no
// curves here. The length, read-only in the engine, can be set so scenes built in code can give it.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}
}
