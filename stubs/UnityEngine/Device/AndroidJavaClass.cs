// Stand-in for the game engine's AndroidJavaClass: a handle to a Java class (static calls), as AndroidJavaObject.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
