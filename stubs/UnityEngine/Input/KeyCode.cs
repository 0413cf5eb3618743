// Stand-in for the game engine's KeyCode: the keys the game reads, with the engine's numbers.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		F = 102,
		P = 112,
		KeypadEnter = 271,
		F12 = 293,
		RightControl = 305,
		LeftControl = 306,
		Menu = 319
	}
}
