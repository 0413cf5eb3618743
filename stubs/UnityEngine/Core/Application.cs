// Stand-in for the engine's Application: answers as the game's Android player; the folders,
// version, bundle id, reachability and language come from EngineLoop's settings.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		[ThreadStatic] private static bool s_in_log_callback;

		internal static void raise_log(string condition, string stack_trace, LogType type)
		{
			if (s_in_log_callback) return;
			s_in_log_callback = true;
			try
			{
				if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stack_trace, type);
				if (logMessageReceived != null) logMessageReceived(condition, stack_trace, type);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("Exception: " + e);
			}
			finally
			{
				s_in_log_callback = false;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get; internal set; } = true;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get { return EngineLoop.AppVersion; } }
		public static string identifier { get { return EngineLoop.BundleIdentifier; } }
		public static SystemLanguage systemLanguage { get { return EngineLoop.Language; } }

		public static string persistentDataPath { get { return ensure(EngineLoop.DataPath); } }
		public static string temporaryCachePath { get { return ensure(EngineLoop.CachePath); } }

		/// <summary>Where the player's own files would be: a folder under the data folder.</summary>
		public static string dataPath { get { return Path.Combine(EngineLoop.DataPath, "player", "assets"); } }

		private static string ensure(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// This only writes the address to the log. The engine instead hands the address to the
		/// system, which opens it in a browser or in the app that handles it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.Quit();
		}

		public static void Quit(int exitCode)
		{
			EngineLoop.Quit();
		}
	}
}
