using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static helpers shared by scene objects. The singleton registry and the pause flag are
/// process-wide static state, so they survive scene loads until the domain reloads.
/// </summary>
public static class GameHelper
{
	#region Constants
	private const float RAY_CAST_DISTANCE = 100.0f;
	private const string ASSET_DIRECTORY_PROJECT_PATH = "Assets/";
	private const string DIRECTORY_PATH_DLC = "Assets/DLC/";
	private const string DIRECTORY_PATH_RESOURCES = "Assets/Resources/";
	private const string META_FILE_EXTENSION = ".meta";
	private const string META_FILE_LABELS_KEY = "labels:\n";
	private const string META_FILE_LABELS_ELEMENT_INDICATOR = "- ";
	private const char NEW_LINE_CHAR = '\n';
	public static readonly YieldInstruction WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();
	public static readonly YieldInstruction WAIT_FOR_FIXED_UPDATE = new WaitForFixedUpdate();
	#endregion

	#region Member Variables
	/// <summary>
	/// Holds spawned singletons keyed by their object name with "(Clone)" removed. Entries whose
	/// object was destroyed compare equal to null under Unity's overloaded ==, and they are pruned
	/// on the next instantiate call.
	/// </summary>
	private static Dictionary<String, MonoBehaviour> s_instantiated_singletons = new Dictionary<String, MonoBehaviour>();
	private static bool m_world_paused = false;
	private static Action<GameObject> no = null;
	#endregion

	#region Member Properties
	/// <summary>
	/// Only lerp_position_coroutine reads this flag. While it is true, that tween freezes but keeps
	/// yielding every frame.
	/// </summary>
	public static bool IsWorldPaused { get { return m_world_paused; } set { m_world_paused = value; } }
	#endregion

	#region Instantiation Helper Functions

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Instantiate a singleton and/or return it if it was already instantiated
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T instantiate_singleton<T>(T script, bool show_errors = true) where T : MonoBehaviour
	{
		// Forwards the script's own game object as the prefab. A null script would throw here
		// before the null-prefab branch of the overload can be reached.
		return instantiate_singleton<T>(script.gameObject, show_errors);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Instantiate the required singleton from a prefab
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T instantiate_singleton<T>(GameObject prefab, bool show_errors = true) where T : MonoBehaviour
	{
		// check first if an instance of this singleton has already been spawned
		// if there are any null game objects, remove them from the list so I can re-instantiate them later
		List<String> null_game_object_keys = new List<String>();
		// Collects dead keys first and removes them after the loop, because removing from a
		// Dictionary while enumerating it throws.
		foreach(KeyValuePair<String , MonoBehaviour> element in s_instantiated_singletons)
		{
			
			// Unity's == reports a destroyed MonoBehaviour as null, so a singleton destroyed
			// elsewhere can be spawned again.
			if(element.Value == null)
			{
				// how did this get deleted?
				null_game_object_keys.Add(element.Key);
			}
			else if(element.Value.GetType() == typeof(T))
			{
				if(show_errors == true)
				{
					Debug.LogError("Duplicate Instantiation Detected! " + element.Key);
				}

				// An existing live instance of exactly type T makes this return null rather than
				// the instance. Callers must already hold their reference. Subclasses of T do not
				// count as matches, because the check uses exact GetType equality.
				return null;
			}
		}

		// remove all the keys with null values that I silently deleted, oh well
		foreach(String key in null_game_object_keys)
		{
			s_instantiated_singletons.Remove(key);
		}
		
		// create the singleton
		T instantiated_singleton = null;
		GameObject created_object = null;
		if(prefab == null)
		{
			// create a new base game object with the script attached
			created_object = new GameObject();
			// With no prefab, the object gets Unity's default name, and that name becomes the
			// registry key. Two different types created this way share a key, so the second entry
			// overwrites the first.
			instantiated_singleton = created_object.AddComponent<T>();
		}
		else
		{
			// spawn the game object from the prefab & get the script
			created_object = GameObject.Instantiate<GameObject>(prefab);
			// If the prefab has no T component, this is null. The object still spawns, and the
			// null is registered and returned, then pruned on the next call.
			instantiated_singleton = created_object.GetComponent<T>();
		}

		if(created_object != null)
		{
			// remove (Clone) from its name, so that its name is the same throughout levels
			created_object.name = created_object.name.Replace("(Clone)", null);
			// The indexer overwrites any entry with the same name rather than throwing the way Add
			// would.
			s_instantiated_singletons[created_object.name] = instantiated_singleton;
		}

		return instantiated_singleton;
	}
	#endregion

	#region Component Functions

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a behaviour game object (not recursive) for a
	/// specific component, returns null if none is found.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T get_component_in_direct_children<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
	{
		if (script == null) { return null; }
		return get_component_in_direct_children<T>(script.transform, include_inactive);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a transform (not recursive) for a specific component,
	/// returns null if none is found.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T get_component_in_direct_children<T>(this Transform transform, bool include_inactive = false) where T : Component
	{
		if (transform == null) { return null; }

		// Enumerating a Transform yields only its direct children, so the self check below is
		// purely defensive.
		foreach(Transform child in transform)
		{
			if(child == transform) { continue; } // skip ourselves

			// activeSelf checks only the child's own flag. A child under an inactive parent still
			// counts as active here.
			if(!child.gameObject.activeSelf && !include_inactive)
			{ continue;	}

			T component = child.GetComponent<T>();
			if(component != null)
			{
				return component;
			}
		}
		
		return null;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a behaviour game object (not recursive) for a
	/// specific component, returns an empty array if none is found.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_components_in_direct_children<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
	{
		if (script == null) { return new T[0]; }
		return get_components_in_direct_children<T>(script.transform, include_inactive);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a transform (not recursive) for a specific component,
	/// returns an empty array if none is found.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_components_in_direct_children<T>(this Transform transform, bool include_inactive = false) where T : Component
	{
		if (transform == null) { return new T[0]; }
		
		List<T> component_list = new List<T>(transform.childCount);
		foreach(Transform child in transform)
		{
			if(child == transform) { continue; } // skip ourselves

			if(!child.gameObject.activeSelf && !include_inactive)
			{ continue;	}

			T component = child.GetComponent<T>();
			if(component != null)
			{
				component_list.Add(component);
			}
		}
		
		return component_list.ToArray();
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a behaviour game object (not recursive) for a
	/// specific component, returns an empty array if none is found. The array is sorted alphabetically.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_components_in_direct_children<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
	{
		if (script == null) { return new T[0]; }
		return get_sorted_components_in_direct_children<T>(script.transform, include_inactive);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search all the direct children of a transform (not recursive) for a specific component,
	/// returns an empty array if none is found. The array is sorted alphabetically.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_components_in_direct_children<T>(this Transform transform, bool include_inactive = false) where T : Component
	{
		if (transform == null) { return new T[0]; }

		T[] sorted_children = get_components_in_direct_children<T>(transform, include_inactive);
		// Sorts by game object name with culture-sensitive string comparison. Components with
		// equal names have no guaranteed order.
		Array.Sort(sorted_children, (T x, T y) => x.name.CompareTo(y.name));
		return sorted_children;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search the children of a behaviour game object for a specific component, returns an empty
	/// array if none is found. The array is sorted alphabetically.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_components_in_children<T>(this MonoBehaviour script, int depth = 0, bool include_inactive = false) where T : Component
	{
		if (script == null) { return new T[0]; }
		return get_sorted_components_in_children<T>(script.transform, depth, include_inactive);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search the children of a transform for a specific component, returns an empty list if none
	/// is found. The list is sorted alphabetically. Depth 0 means only direct children, 1 means
	/// children of children, etc.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_components_in_children<T>(this Transform transform, int depth = 0, bool include_inactive = false) where T : Component
	{
		if (transform == null) { return new T[0]; }
		// Depth counts levels below this transform. For example, depth 1 skips the children and
		// returns components on the grandchildren only. The components of each intermediate level
		// are not included.
		if (depth == 0) { return get_sorted_components_in_direct_children<T>(transform, include_inactive); }

		List<T> component_list = new List<T>(transform.childCount);
		foreach(Transform child in transform)
		{
			if(child == transform) { continue; } // skip ourselves

			if(!child.gameObject.activeSelf && !include_inactive)
			{ continue;	}

			// Each recursive result is already sorted, but the merged list is sorted again below,
			// so intermediate sorting only costs time.
			component_list.AddRange(get_sorted_components_in_children<T>(child, depth - 1, include_inactive));
		}

		component_list.Sort((T x, T y) => x.name.CompareTo(y.name));
		return component_list.ToArray();
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search the hierarchy of a behaviour game object for a specific component, returns an empty
	/// array if none is found. The array is sorted alphabetically.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_component_list<T>(this MonoBehaviour script, bool include_inactive = false) where T : Component
	{
		if (script == null) { return new T[0]; }
		return get_sorted_component_list<T>(script.gameObject, include_inactive);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Search the hierarchy of a game object for a specific component, returns an empty array if
	/// none is found. The array is sorted alphabetically.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static T[] get_sorted_component_list<T>(this GameObject obj, bool include_inactive = false) where T : Component
	{
		if (obj == null) { return new T[0]; }

		// GetComponentsInChildren also includes components on obj itself, not only on its
		// descendants.
		T[] component_array = obj.GetComponentsInChildren<T>(include_inactive);
		Array.Sort(component_array, (T x, T y) => x.name.CompareTo(y.name));
		return component_array;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// For toggling all scripts in a list
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void set_enabled<T>(this IList<T> source, bool value) where T : MonoBehaviour
	{
		if (source == null) { return; }
		
		for(int i = 0; i < source.Count; ++i)
		{
			if (source[i] != null)
			{
				source[i].enabled = value;
			}
		}
	}
	#endregion
	
	#region GameObject Functions
	//--------------------------------------------------------------------------------------------
	/// <returns>The game objects in hierarchy.</returns>
	//--------------------------------------------------------------------------------------------
	public static List<GameObject> get_game_objects_in_hierarchy(GameObject parent)
	{
		// A pre-order walk that includes parent first and visits inactive children as well.
		if(parent == null) { return new List<GameObject>(); }

		List<GameObject> game_objects = new List<GameObject>() { parent };
		foreach(Transform child in parent.transform)
		{
			game_objects.AddRange(get_game_objects_in_hierarchy(child.gameObject));
		}

		return game_objects;
	}

	//--------------------------------------------------------------------------------------------
	/// <returns>True if the specified child is in the hierarchy of the parent</returns>
	//--------------------------------------------------------------------------------------------
	public static bool is_in_hierarchy(Transform parent, Transform child)
	{
		// Walks up from child. A child equal to parent returns false, because only strict
		// ancestors match.
		while(parent != null && child != null)
		{
			if(child.parent == null) { break; }
			if(child.parent == parent) { return true; }

			child = child.parent;
		}
		
		return false;
	}

	//--------------------------------------------------------------------------------------------
	// This function goes down the hierarchy of the game object passed in and deletes any
	// components that are not vital to presenting the object (physics / logic type components)
	// mainly used for inventory item icons
	//--------------------------------------------------------------------------------------------
	public static void strip_down_to_visual_only(GameObject obj)
	{
		if(obj == null) { return; }

		// Children are stripped first, so this object's childCount is checked only after the
		// recursion has run.
		foreach(Transform child in obj.transform)
		{
			strip_down_to_visual_only(child.gameObject);
		}

		Component[] components = obj.GetComponents<Component>();
		foreach(Component component in components)
		{
			// list of non-destroyable components
			if( component is Transform ||
			    component is MeshRenderer ||
			    component is SpriteRenderer ||
			    component is MeshFilter ||
			    component is Animator ||
			    component is Animation ||
			    component is ParticleSystem)
			{
				continue;
			}

			// Destroy is deferred until the end of the frame. Components whose removal another
			// remaining component requires may fail to destroy.
			UnityEngine.Object.Destroy(component);
		}
		
		// The deferred Destroy calls above have not run yet, so this count still includes the
		// MonoBehaviours just queued for removal.
		components = obj.GetComponents<MonoBehaviour>();
		// Destroy is deferred, so childCount still counts children queued for destruction during
		// this same frame. Only an object that was already a leaf can be removed here.
		if(components.Length == 1 && obj.transform.childCount == 0)
		{
			UnityEngine.Object.Destroy(obj);
		}
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Destroys all the child GameObjects of the parent
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void destroy_children(this Component parent)
	{
		if(parent == null) { return; }

		// collect all children first
		List<GameObject> child_objects = new List<GameObject>();
		// Children are gathered before destroying, because DestroyImmediate in edit mode would
		// detach them and skip entries of the live enumeration.
		foreach(Transform child in parent.transform)
		{
			child_objects.Add(child.gameObject);
		}
		child_objects.ForEach(delegate(GameObject child) { GameHelper.destroy(child); });
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Destroys all the child GameObjects of the script passed if they contain the type of
	/// component defined.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void destroy_children_with_component<T>(this Component parent) where T : Component
	{
		if(parent == null) { return; }

		// collect all children first
		List<GameObject> child_objects = new List<GameObject>();
		foreach(Transform child in parent.transform)
		{
			T component = child.GetComponent<T>();
			if(component != null) 
			{
				child_objects.Add(child.gameObject);
			}
		}
		child_objects.ForEach(delegate(GameObject child) { GameHelper.destroy(child); });
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Destroy a game object, need to use this since Destroy() doesn't work in the editor
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void destroy(GameObject game_object)
	{
		if(game_object == null) { return; }

		// Destroy is deferred and is not allowed in edit mode, and DestroyImmediate is avoided in
		// play mode, so the choice follows whether the game is running.
		if(Application.isPlaying == true)
		{
			UnityEngine.Object.Destroy(game_object);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(game_object);
		}
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Destroy a component, need to use this since Destroy() doesn't work in the editor
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void destroy_component(Component component)
	{
		if(component == null) { return; }
		
		if(Application.isPlaying == true)
		{
			UnityEngine.Object.Destroy(component);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(component);
		}
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Destroy the parent game object of specified component, need to use this since Destroy()
	/// doesn't work in the editor
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void destroy_object(Component component)
	{
		if(component == null) { return; }

		destroy(component.gameObject);
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Moves this object to be a child of another object
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void add_child_to_parent(Transform child, Transform parent, bool preserve_local = false)
	{
		// Returns early when the object is already under parent. In that case its locals are not
		// reset, even when preserve_local is false.
		if(child == null || child.parent == parent) { return; }

		if(child != null && parent != null)
		{
			Vector3 saved_local_position = Vector3.zero;
			Quaternion saved_local_rotation = Quaternion.identity;
			Vector3 saved_local_scale = Vector3.one;

			if(preserve_local == true)
			{
				saved_local_position = child.localPosition;
				saved_local_rotation = child.localRotation;
				saved_local_scale = child.localScale;
			}

			// Setting parent keeps the world pose. The locals are overwritten right after, either
			// restored or reset to identity.
			child.parent = parent;

			if(preserve_local == true)
			{
				child.localPosition = saved_local_position;
				child.localRotation = saved_local_rotation;
				child.localScale = saved_local_scale;
			}
			else
			{
				child.localPosition = Vector3.zero;
				child.localRotation = Quaternion.identity;
				child.localScale = Vector3.one;
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Raycast from the camera position in the screen position's direction and return the first
	/// object that hits the camera ray
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static GameObject get_object_from_screen_position(Vector2 screen_position, int layer_mask, Camera camera = null)
	{
		if(camera == null)
		{
			camera = Camera.main;
		}

		if(camera != null)
		{
			RaycastHit hit_obj = new RaycastHit();
			Ray ray = camera.ScreenPointToRay(screen_position);
			// Hits past RAY_CAST_DISTANCE (100 units) or outside layer_mask are ignored.
			if(Physics.Raycast(ray, out hit_obj, RAY_CAST_DISTANCE, layer_mask))
			{
				return hit_obj.collider.gameObject;
			}
		}
		
		return null;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Resets position, rotation, and scale to zero (identity rotation) 
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void reset_locals(this Transform transform)
	{
		if(transform == null) { return; }
		
		transform.localPosition = MathHelper.VECTOR3_ZERO;
		transform.localRotation = MathHelper.QUATERNION_IDENTITY;
		transform.localScale = MathHelper.VECTOR3_ONE;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Copies the local transform of another obj
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void set_locals(this GameObject copy_to, GameObject copy_from)
	{
		if(copy_to == null || copy_from == null) { return; }

		set_locals(copy_to.transform, copy_from.transform);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Copies the local transform of another obj
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void set_locals(this GameObject copy_to, Transform copy_from)
	{
		if(copy_to == null || copy_from == null) { return; }
		
		set_locals(copy_to.transform, copy_from);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Copies the local transform of another obj
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void set_locals(this Transform copy_to, GameObject copy_from)
	{
		if(copy_to == null || copy_from == null) { return; }
		
		set_locals(copy_to, copy_from.transform);
	}
	
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Copies the local transform of another obj
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static void set_locals(this Transform copy_to, Transform copy_from)
	{
		if(copy_to == null || copy_from == null) { return; }
		
		copy_to.localPosition = copy_from.localPosition;
		copy_to.localRotation = copy_from.localRotation;
		copy_to.localScale = copy_from.localScale;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Get the full path of the gameobject in the hierarchy, names only, no object references
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static string get_game_object_hierarchy(Transform transform)
	{
		if(transform == null) { return String.Empty; }

		String hierarchy = null;

		hierarchy = SceneManager.GetActiveScene().name;

		string parent_hierarchy = String.Empty;
		parent_hierarchy += get_game_object_scene_hierarchy(transform.parent);

		// For Root/Child in scene "Lvl", this gives "Lvl/Root/Child". The active scene is used
		// even when the object lives in another loaded scene.
		return hierarchy + parent_hierarchy + "/" + transform.name;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Get the full path of the gameobject in the hierarchy, does not include the scene name,
	/// names only, no object references
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static string get_game_object_scene_hierarchy(Transform transform)
	{
		if(transform == null) { return String.Empty; }
		
		String hierarchy = String.Empty;
		
		hierarchy += get_game_object_scene_hierarchy(transform.parent);
		
		// Each ancestor adds "/name". For example, a root named A with child B gives "/A/B", with
		// a leading slash.
		return hierarchy + "/" + transform.name;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Provides a technique for checking random percentage against a provided chance value.
	/// Ex: chance = 0.25f, so a random value below 0.25 returns true.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static bool chance_check(float chance, string system_identifier = "")
	{
		if(chance <= 0.0f) { return false; }
		// Values outside the range 0 to 1 short-circuit, so the random source is not consumed for
		// them.
		if(chance >= 1.0f) { return true; } // 100% guaranteed, early exit

		// This equals random_percent < chance. For example, a roll of 0.2 against a chance of 0.25
		// gives -0.05 and returns true.
		return (RandomHelper.random_percent(system_identifier) - chance) < 0.0f;
	}

	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// Find a transform given a name.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static Transform find_transform_in_children(this Transform source, string name, bool recursive = false)
	{
		if(source == null) { return null; }
		
		foreach (Transform child in source)
		{
			// A depth-first search that checks each child before descending into it. The first
			// match in sibling order wins, even when a shallower match exists later.
			if (child.name == name)
			{
				return child;
			}
			
			if (recursive == true)
			{
				Transform sub_child = child.find_transform_in_children(name, recursive);
				if(sub_child != null)
				{
					return sub_child;
				}
			}
		}
		
		return null;
	}

	#endregion

	#region Coroutine Functions

	/// <summary>
	/// Use routine to start a coroutine on any particular part of the game, useful for starting coroutines in levels.
	/// </summary>
	/// <param name="script"></param>
	/// <param name="routine"></param>
	public static void start_coroutine(this MonoBehaviour script, IEnumerator routine, bool stop_all_first)
	{
		if (script == null) { return; }
		if (stop_all_first == true)
		{ 
			// Stops every coroutine on this script, including ones started by other callers.
			script.StopAllCoroutines(); 
		}
		script.StartCoroutine(routine);
	}
	#endregion

	#region Create Child GameObject

	/// <summary>
	/// Creates a child game object within a parent and places it into the hierarchy.
	/// </summary>
	public static T add_child<T>(this MonoBehaviour parent, string child_name) where T : Component
	{
		if (parent == null) { return null; }
		
		GameObject child = new GameObject(child_name);
		child.transform.parent = parent.transform;
		// Parenting keeps the world pose, so locals are reset to make the child sit exactly on the
		// parent.
		child.transform.reset_locals();

		if (typeof(T) == typeof(Transform))
		{
			// Every GameObject already has a Transform, and AddComponent<Transform> would fail, so
			// the existing Transform is returned instead.
			return child.transform as T;
		}

		return child.AddComponent<T>();
	}
	#endregion

	#region Cloning

	/// <summary>
	/// Clone a component and all of the child game objects.
	/// This function is useful if you do not have a prefab defined in the editor, but still want to spawn something.
	/// </summary>
	/// <param name="comp">The component you want to clone. From the clone you can get information and data from this component.</param>
	/// <param name="in_place">True if you want to set the Transform Localization of the clone to the original. True by default.</param>
	/// <returns>Returns the Component of Type T.</returns>
	public static T clone<T>(this T comp, bool in_place = true) where T : Component
	{
		if (comp == null) { return null; }
		
		GameObject copy = GameObject.Instantiate(comp.gameObject) as GameObject;
		if (copy == null) { return null; }

		if (in_place)
		{
			// Without in_place, the copy stays at the scene root with the original's world pose,
			// as Instantiate creates it.
			copy.transform.parent = comp.transform.parent;
			copy.transform.localPosition = comp.transform.localPosition;
			copy.transform.localRotation = comp.transform.localRotation;
			copy.transform.localScale = comp.transform.localScale;
		}
			
		return copy.GetComponent<T>();
	}

	#endregion

	#region Coroutines

	public static Coroutine wait_to_call(this MonoBehaviour script, Action action, float delay = 0.0f, bool end_of_frame = false)
	{
		if(script == null) { return null; }
		// StartCoroutine throws on an inactive object, so this returns null instead. The action
		// then never runs.
		if(script.gameObject.activeInHierarchy == false) { return null; }

		return script.StartCoroutine(wait_routine(action, delay, end_of_frame));
	}

	/// <summary>
	/// Wait a delay amount, then call the delegate.
	/// </summary>
	/// <param name="delay">Delay time in Seconds.</param>
	/// <param name="action">The delegate you want called after the delay. </param>
	/// <returns></returns>
	private static IEnumerator wait_routine(Action action, float delay, bool end_of_frame)
	{
		if(delay > 0.0f)
		{
			// With a positive delay, the wait uses scaled time. When end_of_frame is also set, the
			// action waits for the end of that frame after the delay.
			yield return new WaitForSeconds(delay);
			if(end_of_frame == true)
			{
				yield return WAIT_FOR_END_OF_FRAME;
			}
		}
		else if(end_of_frame == true)
		{
			yield return WAIT_FOR_END_OF_FRAME;
		}
		else
		{
			// Even with no delay, the action runs on the next frame, never synchronously.
			yield return null;
		}

		if (action != null)
		{
			action();
		}
	}

	private static IEnumerator wait_until_routine(Action action, Func<bool> condition)
	{
		yield return new WaitUntil(condition);

		if (action != null)
		{
			action();
		}
	}

	private static IEnumerator wait_while_routine(Action action, Func<bool> condition)
	{
		yield return new WaitWhile(condition);

		if (action != null)
		{
			action();
		}
	}
	#endregion

	#region Compare

	/// <summary>
	/// This will compare the value to the target using the Comparison enumerator.
	/// </summary>
	/// <param name="value"></param>
	/// <param name="target"></param>
	/// <param name="search_type"></param>
	/// <returns></returns>
	public static bool compare(Int32 value, Int32 target, CompareType search_type)
	{
		switch (search_type)
		{
			case CompareType.Equal:
				if (value != target) { return false; }
				break;
				
			case CompareType.GreaterThan:
				if (value <= target) { return false; }
				break;
				
			case CompareType.GreaterThanOrEqual:
				if (value < target) { return false; }
				break;
				
			case CompareType.LessThan:
				if (value >= target) { return false; }
				break;
				
			case CompareType.LessThanOrEqual:
				if (value > target) { return false; }
				break;
				
			// Any unlisted CompareType value returns false.
			default: return false;
		}
		
		return true;
	}

	#endregion

	#region Extras

	/// <summary>
	/// A serializable pair class
	/// </summary>
	[Serializable]
	public class Pair<T, U>
	{
		[SerializeField]
		private T first;
		[SerializeField]
		private U second;

		/// <summary>
		/// The parameterless constructor keeps the type usable by Unity serialization.
		/// </summary>
		public Pair() { }

		public Pair(T t, U u)
		{
			set(t, u);
		}
		
		public T First { get { return first; } set { first = value; } }
		public U Second { get { return second; } set { second = value; } }

		public void set(T t, U u)
		{
			First = t;
			Second = u;
		}
	}
	#endregion

	#region Coroutines
	//--------------------------------------------------------------------------------------------
	/// <summary>
	/// This will lerp between two points over a duration in seconds.
	/// </summary>
	//--------------------------------------------------------------------------------------------
	public static IEnumerator lerp_position_coroutine(Transform target, Vector3 start_position, Vector3 end_position, float duration)
	{
		// A zero or negative duration ends the tween without moving the target at all.
		if(target == null || duration <= 0.0f) { yield break; }

		float time = 0.0f;
		float t = 0.0f;

		// The loop exits before t is applied once it reaches 1, so end_position is set after the
		// loop to finish exactly on it.
		while(t < 1.0f)
		{
			if(IsWorldPaused == false)
			{
				// Ends silently if the target is destroyed or deactivated mid-tween. The check
				// runs only while unpaused.
				if(target == null || target.gameObject.activeInHierarchy == false) { yield break; }
				
				target.localPosition = Vector3.Lerp(start_position, end_position, t);
				// Time.deltaTime is scaled time, so timeScale 0 also stalls the tween even when
				// the world is not paused.
				time += Time.deltaTime;
				t = time/duration;
			}
			
			yield return WAIT_FOR_END_OF_FRAME;
		}

		if(target != null) { target.localPosition = end_position; }
	}
	#endregion

	#region Active Helpers
	//--------------------------------------------------------------------------------------------
	// Returns if the component is enabled, the gameObject is active, and not null.
	//--------------------------------------------------------------------------------------------
	public static bool is_active(Behaviour mb)
	{
		return (mb != null && mb.enabled == true && mb.gameObject.activeInHierarchy == true);
	}

	//--------------------------------------------------------------------------------------------
	// Returns if the gameObject is active and not null.
	//--------------------------------------------------------------------------------------------
	public static bool is_active(GameObject go)
	{
		return (go != null && go.activeInHierarchy == true);
	}
	#endregion
}
