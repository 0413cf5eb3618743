// Stand-in for the engine's UnityEngine.SceneManagement.SceneManager. Scenes are what the start
// program registers through EngineLoop.RegisterScene (name -> code that builds its objects; build
// index = order of registration). A load happens at the start of the next frame, as in the engine:
// a Single load destroys every object not marked DontDestroyOnLoad, builds the new scene with
// Awake/OnEnable held back until it is whole, then raises activeSceneChanged and sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal const int UNTITLED_HANDLE = 0;
		internal const int DONT_DESTROY_HANDLE = -2;
		internal const int PREFAB_HANDLE = -3;

		private static readonly List<(string name, Action build)> s_scenes = new List<(string, Action)>();
		private static readonly List<int> s_loaded = new List<int> { UNTITLED_HANDLE };
		private static readonly Queue<(int handle, LoadSceneMode mode, AsyncOperation op)> s_pending = new Queue<(int, LoadSceneMode, AsyncOperation)>();
		private static int s_active = UNTITLED_HANDLE;
		private static int s_building;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static void register(string name, Action build)
		{
			s_scenes.Add((name, build));
		}

		internal static int current_handle()
		{
			return s_building != 0 ? s_building : s_active;
		}

		internal static string scene_name(int handle)
		{
			if (handle == DONT_DESTROY_HANDLE) return "DontDestroyOnLoad";
			if (handle > 0 && handle <= s_scenes.Count) return s_scenes[handle - 1].name;
			return handle == UNTITLED_HANDLE ? "Untitled" : null;
		}

		public static int sceneCount { get { return s_loaded.Count; } }

		public static Scene GetActiveScene() { return new Scene(s_active); }

		public static Scene GetSceneAt(int index) { return new Scene(s_loaded[index]); }

		public static Scene GetSceneByName(string name)
		{
			foreach (int h in s_loaded)
			{
				if (scene_name(h) == name) return new Scene(h);
			}
			return new Scene(-1);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return s_loaded.Contains(buildIndex + 1) ? new Scene(buildIndex + 1) : new Scene(-1);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { queue(index_of(sceneName), mode, null, sceneName); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { queue(sceneBuildIndex, mode, null, "#" + sceneBuildIndex); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			return queue(index_of(sceneName), mode, op, sceneName) ? op : null;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			return queue(sceneBuildIndex, mode, op, "#" + sceneBuildIndex) ? op : null;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!s_loaded.Contains(scene.handle) || s_loaded.Count <= 1) return null;
			// The scene's objects are destroyed and sceneUnloaded is raised at once, and the
			// operation returned is already done; the engine unloads over later frames.
			unload(scene.handle);
			if (s_active == scene.handle) s_active = s_loaded[0];
			AsyncOperation op = new AsyncOperation();
			op.set_done();
			return op;
		}

		private static int index_of(string name)
		{
			for (int i = 0; i < s_scenes.Count; ++i)
			{
				if (s_scenes[i].name == name || s_scenes[i].name.EndsWith("/" + name)) return i;
			}
			return -1;
		}

		private static bool queue(int index, LoadSceneMode mode, AsyncOperation op, string what)
		{
			if (index < 0 || index >= s_scenes.Count)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			s_pending.Enqueue((index + 1, mode, op));
			return true;
		}

		/// <summary>Runs the loads asked for since the last frame (EngineLoop calls it at the start of a frame).</summary>
		internal static void process_pending()
		{
			while (s_pending.Count > 0)
			{
				var load = s_pending.Dequeue();
				do_load(load.handle, load.mode);
				if (load.op != null) load.op.set_done();
			}
		}

		private static void unload(int handle)
		{
			foreach (GameObject go in new Scene(handle).GetRootGameObjects()) go.destroy_now();
			s_loaded.Remove(handle);
			raise(sceneUnloaded, new Scene(handle));
		}

		private static void do_load(int handle, LoadSceneMode mode)
		{
			Scene old_active = GetActiveScene();
			if (mode == LoadSceneMode.Single)
			{
				foreach (int h in s_loaded.ToArray()) unload(h);
				s_loaded.Clear();
			}
			else if (s_loaded.Contains(handle))
			{
				// A handle stands for one build index, so an additive load of a scene that is
				// already loaded replaces it; the engine adds a second copy of the scene instead.
				unload(handle);
			}
			s_loaded.Add(handle);
			if (mode == LoadSceneMode.Single) s_active = handle;
			Scene scene = new Scene(handle);
			int previous_building = s_building;
			s_building = handle;
			try
			{
				EngineLoop.Build(s_scenes[handle - 1].build);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_building = previous_building;
			}
			if (mode == LoadSceneMode.Single && old_active != scene) raise(activeSceneChanged, old_active, scene);
			raise(sceneLoaded, scene, mode);
		}

		/// <summary>Calls each handler; what one throws is logged and the others still run, as in the engine.</summary>
		private static void raise(Delegate handlers, params object[] args)
		{
			if (handlers == null) return;
			foreach (Delegate d in handlers.GetInvocationList())
			{
				try
				{
					d.DynamicInvoke(args);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}
}
