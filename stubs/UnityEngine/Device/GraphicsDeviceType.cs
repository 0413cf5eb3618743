// Stand-in for the game engine's Rendering.GraphicsDeviceType (the members that SystemInfo answers).
namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Null = 4,
		Vulkan = 21
	}
}
