// Stand-in for the game engine's MeshFilter: the game only asks whether a component is one.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
	}
}
