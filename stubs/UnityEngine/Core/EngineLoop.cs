// Part of the engine stand-in: the frame loop that the engine itself would run. This is the
// driver API for the start program (and tests); the game never calls it.
//
//   Settings (set before the first frame):
//     EngineLoop.DataPath          folder behind Application.persistentDataPath (PlayerPrefs file too);
//                                  default <working folder>/data. Created on demand.
//     EngineLoop.CachePath         folder behind Application.temporaryCachePath; default <DataPath>/cache.
//     EngineLoop.ResourcesPath     optional folder that Resources.Load reads text assets from (path.txt, .json, .bytes...).
//     EngineLoop.FixedFrameTime    seconds a frame lasts; 0 (default) = real elapsed time, with Step sleeping so
//                                  frames come at Application.targetFrameRate (30 when unset, as on Android).
//                                  Set it (e.g. 1/30f) for repeatable runs: time then advances by exactly that
//                                  much a frame and realtimeSinceStartup follows it, and frames run flat out
//                                  unless PaceFrames is set.
//     EngineLoop.PaceFrames        with FixedFrameTime set: when true, Step sleeps so a frame takes its frame time.
//     EngineLoop.AppVersion, BundleIdentifier, Language, IsDebugBuild: what Application/Debug answer.
//     EngineLoop.QAToolkitPath     the device's QA toolkit folder (the studio's QA devices hold one); the device's
//                                  automation plugin reports the toolkit available while that folder exists. Default
//                                  null: no toolkit, as on a player's device.
//   Building objects:
//     EngineLoop.Build(() => { ...new GameObject, AddComponent, set fields... })
//         runs the code with Awake/OnEnable held back, then wakes every object it made that is active,
//         as a scene load does (so fields set in the code are there when Awake runs).
//     EngineLoop.RegisterScene("Name", () => { ... })
//         registers a scene (build index = order of registration); SceneManager.LoadScene("Name") or
//         LoadScene(index) destroys the objects not marked DontDestroyOnLoad, runs the builder as Build does,
//         then raises SceneManager's events.
//     EngineLoop.CreatePrefab("Name")
//         a game object that stands for a prefab asset: in no scene, never woken (no Awake/OnEnable), not
//         found by Find/FindObjectsOfType; add components and children to it, then Instantiate it (the clone
//         wakes) or hand it out through RegisterResource.
//     EngineLoop.RegisterResource("path", () => obj) (or an object)  what Resources.Load("path") returns (else
//         null); the factory runs once, on the first load.
//   Running:
//     EngineLoop.Step()            runs one frame: pending scene load, Start, Update, coroutines,
//                                  LateUpdate, destroys, end-of-frame coroutines. Returns false once quit.
//     EngineLoop.Run(max_frames)   Step until Application.Quit (or max_frames frames when > 0); returns frames run.
//     EngineLoop.Pause(bool), EngineLoop.Focus(bool)  send OnApplicationPause / OnApplicationFocus.
//     EngineLoop.Quit()            as Application.Quit: OnApplicationQuit, every object destroyed, PlayerPrefs saved.
//     EngineLoop.HasQuit
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// ---- settings ----
		private static string s_data_path;
		private static string s_cache_path;

		public static string DataPath
		{
			get { return s_data_path ?? Path.Combine(Directory.GetCurrentDirectory(), "data"); }
			set { s_data_path = value; }
		}

		public static string CachePath
		{
			get { return s_cache_path ?? Path.Combine(DataPath, "cache"); }
			set { s_cache_path = value; }
		}

		public static string ResourcesPath { get; set; }

		public static float FixedFrameTime { get; set; }

		public static bool PaceFrames { get; set; }

		public static string AppVersion { get; set; } = "1.0";

		public static string BundleIdentifier { get; set; } = "com.example.game";


		public static SystemLanguage Language { get; set; } = SystemLanguage.English;

		public static bool IsDebugBuild { get; set; }

		public static string QAToolkitPath { get; set; }

		// ---- state ----
		private static int s_build_depth;
		private static readonly List<Component> s_build_components = new List<Component>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static Coroutine s_running;
		private static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
		private static readonly ConcurrentQueue<AsyncOperation> s_async_done = new ConcurrentQueue<AsyncOperation>();
		private static readonly List<AsyncOperation> s_done_next_frame = new List<AsyncOperation>();
		private static readonly Dictionary<string, Func<Object>> s_resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, Object> s_loaded_resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private static readonly Stopwatch s_clock = Stopwatch.StartNew();
		private static long s_tick;
		private static bool s_in_frame;
		private static bool s_quit_requested;
		private static double s_last_real;

		public static bool HasQuit { get; private set; }

		internal static bool is_building { get { return s_build_depth > 0; } }

		internal static double real_seconds { get { return s_clock.Elapsed.TotalSeconds; } }

		// ---- building ----
		public static void Build(Action build)
		{
			s_build_depth++;
			try
			{
				build();
			}
			finally
			{
				s_build_depth--;
			}
			if (s_build_depth == 0) wake_built();
		}

		private static void wake_built()
		{
			Component[] built = s_build_components.ToArray();
			s_build_components.Clear();
			foreach (Component c in built)
			{
				if (!c.m_destroyed && c.m_game_object != null && c.m_game_object.activeInHierarchy) c.engine_activate();
			}
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.m_is_prefab = true;
			prefab.m_scene_handle = SceneManagement.SceneManager.PREFAB_HANDLE;
			return prefab;
		}

		public static void RegisterScene(string name, Action build)
		{
			SceneManagement.SceneManager.register(name, build);
		}

		/// <summary>The factory runs on the first Resources.Load of the path; later loads answer the same object, as an asset is one object.</summary>
		public static void RegisterResource(string path, Func<Object> factory)
		{
			s_resources[path] = factory;
			s_loaded_resources.Remove(path);
		}

		public static void RegisterResource(string path, Object asset)
		{
			RegisterResource(path, () => asset);
		}

		internal static Object find_resource(string path)
		{
			Func<Object> factory;
			if (path == null || !s_resources.TryGetValue(path, out factory)) return null;
			Object loaded;
			if (s_loaded_resources.TryGetValue(path, out loaded) && loaded != null) return loaded;
			loaded = factory();
			s_loaded_resources[path] = loaded;
			return loaded;
		}

		internal static string[] resource_paths()
		{
			return new List<string>(s_resources.Keys).ToArray();
		}

		internal static void component_added(Component c)
		{
			if (is_building) s_build_components.Add(c);
		}

		internal static void behaviour_awoken(MonoBehaviour b)
		{
			s_behaviours.Add(b);
		}

		// ---- running ----
		public static int Run(int max_frames)
		{
			int frames = 0;
			while (!HasQuit && (max_frames <= 0 || frames < max_frames))
			{
				Step();
				frames++;
			}
			return frames;
		}

		public static bool Step()
		{
			if (HasQuit) return false;
			double frame_start = real_seconds;
			s_in_frame = true;
			try
			{
				advance_time();
				SceneManagement.SceneManager.process_pending();

				s_tick++;
				run_fixed_update();

				run_starts();
				s_tick++;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (b.m_started && b.isActiveAndEnabled) Messages.call(b, "Update");
				}

				s_tick++;
				complete_next_frame_operations();
				raise_async_completed();
				resume_coroutines(false);

				s_tick++;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (b.m_started && b.isActiveAndEnabled) Messages.call(b, "LateUpdate");
				}

				run_destroys();
				s_tick++;
				resume_coroutines(true);
				run_destroys();
				s_behaviours.RemoveAll(b => b.m_destroyed);
				s_coroutines.RemoveAll(c => c.m_done);
			}
			finally
			{
				s_in_frame = false;
			}
			if (s_quit_requested) do_quit();
			if ((PaceFrames || FixedFrameTime <= 0f) && !HasQuit)
			{
				double frame = FixedFrameTime > 0f ? FixedFrameTime : 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
				double left = frame - (real_seconds - frame_start);
				if (left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
			}
			return !HasQuit;
		}

		private static void advance_time()
		{
			double now = real_seconds;
			float dt;
			if (FixedFrameTime > 0f)
			{
				dt = FixedFrameTime;
			}
			else
			{
				dt = Time.frameCount == 0 ? 0.02f : (float)(now - s_last_real);
				if (dt > Time.maximumDeltaTime) dt = Time.maximumDeltaTime;
			}
			s_last_real = now;
			Time.advance(dt);
		}

		private static void run_fixed_update()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && b.isActiveAndEnabled) Messages.call(b, "FixedUpdate");
			}
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && c.m_wait is WaitForFixedUpdate && c.m_wait_tick < s_tick) advance(c);
			}
		}

		private static void run_starts()
		{
			for (int pass = 0; pass < 16; ++pass)
			{
				bool any = false;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (b.m_started || !b.isActiveAndEnabled) continue;
					any = true;
					b.m_started = true;
					IEnumerator routine = Messages.call(b, "Start") as IEnumerator;
					if (routine != null && !b.m_destroyed && b.isActiveAndEnabled) b.StartCoroutine(routine);
				}
				if (!any) break;
			}
		}

		// ---- coroutines ----
		internal static Coroutine start_coroutine(MonoBehaviour owner, IEnumerator routine, string method_name)
		{
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_method_name = method_name;
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			advance(c);
			return c;
		}

		internal static void stop_coroutine(Coroutine c)
		{
			finish(c);
		}

		internal static void stop_coroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && c.m_owner == (object)owner && (match == null || match(c))) finish(c);
			}
		}

		private static void finish(Coroutine c)
		{
			if (c.m_done) return;
			c.m_done = true;
			c.m_stack.Clear();
			c.m_wait = null;
			// Coroutines that yielded this one go on at once; when it is stopped while it runs,
			// once the step it is running has ended (as it stops at its yield).
			if (c != s_running) resume_waiters(c);
		}

		private static void resume_waiters(Coroutine c)
		{
			foreach (Coroutine waiter in s_coroutines.ToArray())
			{
				if (!waiter.m_done && waiter.m_wait == (object)c) advance(waiter);
			}
		}

		private static void resume_coroutines(bool end_of_frame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				object w = c.m_wait;
				bool go;
				if (end_of_frame)
				{
					go = w is WaitForEndOfFrame && c.m_wait_tick < s_tick;
				}
				else if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || w is Coroutine)
				{
					go = false;
				}
				else if (c.m_wait_frame >= Time.frameCount)
				{
					go = false;
				}
				else if (w is WaitForSeconds)
				{
					go = Time.time >= c.m_wait_until;
				}
				else if (w is AsyncOperation)
				{
					go = ((AsyncOperation)w).isDone;
				}
				else
				{
					go = true;
				}
				if (go) advance(c);
			}
		}

		/// <summary>Runs the coroutine up to its next yield (or its end).</summary>
		private static void advance(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_owner == null)
				{
					finish(c);
					return;
				}
				IEnumerator top = c.m_stack.Peek();
				bool more;
				Coroutine running = s_running;
				s_running = c;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					s_running = running;
					Debug.LogException(e, c.m_owner);
					finish(c);
					return;
				}
				s_running = running;
				if (c.m_done)
				{
					resume_waiters(c);
					return;
				}
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0) { finish(c); return; }
					continue;
				}
				object y = top.Current;
				c.m_wait = y;
				c.m_wait_tick = s_tick;
				c.m_wait_frame = Time.frameCount;
				if (y is WaitForSeconds)
				{
					c.m_wait_until = Time.time + ((WaitForSeconds)y).m_Seconds;
				}
				else if (y is Coroutine)
				{
					if (((Coroutine)y).m_done) c.m_wait = null;
				}
				else if (y is IEnumerator)
				{
					c.m_stack.Push((IEnumerator)y);
					c.m_wait = null;
					continue;
				}
				return;
			}
		}

		// ---- async operations ----
		internal static void async_done(AsyncOperation op)
		{
			s_async_done.Enqueue(op);
		}

		/// <summary>The operation is done at the start of the next frame.</summary>
		internal static void done_next_frame(AsyncOperation op)
		{
			s_done_next_frame.Add(op);
		}

		private static void complete_next_frame_operations()
		{
			AsyncOperation[] ops = s_done_next_frame.ToArray();
			s_done_next_frame.Clear();
			foreach (AsyncOperation op in ops) op.set_done();
		}

		private static void raise_async_completed()
		{
			AsyncOperation op;
			while (s_async_done.TryDequeue(out op)) op.raise_completed();
		}

		// ---- destroy ----
		internal static void schedule_destroy(Object obj, float delay)
		{
			if (obj.m_destroy_pending) return;
			obj.m_destroy_pending = true;
			s_destroys.Add((obj, Time.time + delay));
		}

		private static void run_destroys()
		{
			for (int pass = 0; pass < 8 && s_destroys.Count > 0; ++pass)
			{
				var due = s_destroys.FindAll(d => d.time <= Time.time);
				if (due.Count == 0) break;
				s_destroys.RemoveAll(d => d.time <= Time.time);
				foreach (var d in due)
				{
					if (!d.obj.m_destroyed) d.obj.destroy_now();
				}
			}
		}

		// ---- application events ----
		/// <summary>The app goes to the background (true) or comes back (false); the engine saves PlayerPrefs on pause.</summary>
		public static void Pause(bool paused)
		{
			send_to_all("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}

		public static void Focus(bool focused)
		{
			Application.isFocused = focused;
			send_to_all("OnApplicationFocus", focused);
		}

		private static void send_to_all(string method, object arg)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_game_object.activeInHierarchy) Messages.call(b, method, arg, true);
			}
		}

		public static void Quit()
		{
			s_quit_requested = true;
			if (!s_in_frame) do_quit();
		}

		private static void do_quit()
		{
			if (HasQuit) return;
			HasQuit = true;
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed) Messages.call(b, "OnApplicationQuit");
			}
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (!go.m_destroyed && go.transform.parent == null) go.destroy_now();
			}
			PlayerPrefs.Save();
		}
	}
}
