// Stand-in for the Tapjoy SDK for Unity's engine bridge (TapjoyUnity.Internal.UnityDependency): the
// slots through which TapjoyUnityInit hands the SDK the scene queries, the JSON writer and the scene
// events. The stand-in keeps them and has nothing to do with the scene events.
using System;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<SceneCompat> GetActiveScene;
		public static Func<int, SceneCompat> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnActiveSceneChanged(SceneCompat previousActiveScene, SceneCompat newActiveScene)
		{
		}

		public static void OnSceneLoaded(SceneCompat scene, int loadSceneMode)
		{
		}

		public static void OnSceneUnloaded(SceneCompat scene)
		{
		}
	}
}
