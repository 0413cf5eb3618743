// Stand-in for the Tapjoy SDK for Unity's scene wrapper (TapjoyUnity.Internal.UnityCompat.SceneCompat):
// the engine's scene, kept as an object, with its validity, build index, name and path.
namespace TapjoyUnity.Internal.UnityCompat
{
	public sealed class SceneCompat
	{
		public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
		{
			Scene = scene;
			IsValid = isValid;
			BuildIndex = buildIndex;
			Name = name;
			Path = path;
		}

		public object Scene { get; private set; }
		public bool IsValid { get; private set; }
		public int BuildIndex { get; private set; }
		public string Name { get; private set; }
		public string Path { get; private set; }
	}
}
