// Stand-in for the game engine's AnimatorControllerParameter: a parameter's name and kind.
namespace UnityEngine
{
	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}
}
