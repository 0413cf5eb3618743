using UnityEngine;

/// <summary>
/// Base of the component singletons: Instance finds the component in the scene, or creates a
/// GameObject named after the type that holds it and lives across scene loads. A subclass may
/// set Instance itself, e.g. in Awake.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance = null;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<T>();
			}

			if (s_instance == null)
			{
				GameObject game_object = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(game_object);
				s_instance = game_object.AddComponent<T>();
			}

			return s_instance;
		}
		protected set
		{
			s_instance = value;
		}
	}
}
