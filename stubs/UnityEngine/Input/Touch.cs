// Stand-in for the game engine's Touch: one finger on the screen, as Input.GetTouch answers it.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}
}
