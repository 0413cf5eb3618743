/*
 * In the editor, when the loading scene has not been shown yet, destroys every other GameObject
 * and loads build index 0. Otherwise it only removes itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneRedirect : MonoBehaviour
{
	private void Awake()
	{
		if (LoadingSceneLogic.LoadingSceneShown || Application.isEditor == false)
		{
			GameHelper.destroy_component(this);
			return;
		}

		{
			GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			for (int i = 0; i < objects.Length; ++i)
			{
				if (objects[i] == this.gameObject)
				{
					continue;
				}

				DestroyImmediate(objects[i]);
			}

	        SceneManager.LoadScene(0);
		}
	}
}
