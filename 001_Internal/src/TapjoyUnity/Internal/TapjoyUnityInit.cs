/*
 * On the first Awake of any instance, installs the Android binding and wires Unity's scene loaded,
 * unloaded and active-changed events, and its scene queries and JSON serializer, into
 * UnityDependency, wrapping each Scene as a SceneCompat. A static flag makes every later Awake
 * skip this, so the handlers are added only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
		private static bool initialized = false;
		
		private void Awake()
		{
			if (!initialized)
			{
				initialized = true;
				
				ApiBindingAndroid.Install();
				
				SceneManager.activeSceneChanged += (oldScene, newScene) =>
					UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
				SceneManager.sceneLoaded += (scene, mode) =>
					UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
				SceneManager.sceneUnloaded += scene =>
					UnityDependency.OnSceneUnloaded(Wrap(scene));

				UnityDependency.sceneCount = () => SceneManager.sceneCount;
				UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
				UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));
				
				UnityDependency.ToJson = JsonUtility.ToJson;
			}
		}

		/// <summary>
		/// Copies the scene's validity, build index, name and path into a new SceneCompat.
		/// </summary>
		private static SceneCompat Wrap(Scene scene) =>
				new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
	}
}
