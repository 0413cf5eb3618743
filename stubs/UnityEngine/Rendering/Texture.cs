// Stand-in for the game engine's Texture: the base of textures (size and sampling settings).
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
