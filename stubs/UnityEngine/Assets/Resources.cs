// Stand-in for the engine's Resources: the project ships no art, so a path answers what the start
// program registered for it (EngineLoop.RegisterResource), else a text asset read from the file
// <EngineLoop.ResourcesPath>/<path>.<any extension> when one is there, else null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = EngineLoop.find_resource(path);
			if (found != null) return systemTypeInstance.IsInstanceOfType(found) ? found : null;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return load_text_file(path);
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		/// <summary>Every registered resource and text file in the folder (and below it) whose type fits.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string prefix = string.IsNullOrEmpty(path) ? string.Empty : path.TrimEnd('/') + "/";
			foreach (string key in EngineLoop.resource_paths())
			{
				if (!key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
				Object o = EngineLoop.find_resource(key);
				if (o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
			}
			string root = EngineLoop.ResourcesPath;
			if (!string.IsNullOrEmpty(root) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string folder = Path.Combine(root, path ?? string.Empty);
				if (Directory.Exists(folder))
				{
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						TextAsset asset = new TextAsset(File.ReadAllBytes(file));
						asset.name = Path.GetFileNameWithoutExtension(file);
						list.Add(asset);
					}
				}
			}
			return list.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// As in the engine, an asynchronous load is never done on the frame that asks for it.
			ResourceRequest request = new ResourceRequest(Load(path, type));
			EngineLoop.done_next_frame(request);
			return request;
		}

		public static void UnloadAsset(Object assetToUnload) {}

		private static TextAsset load_text_file(string path)
		{
			string root = EngineLoop.ResourcesPath;
			if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(root, path);
			string folder = Path.GetDirectoryName(full);
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
			{
				TextAsset asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			return null;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly Object m_asset;

		internal ResourceRequest(Object asset) { m_asset = asset; }

		public Object asset { get { return m_asset; } }
	}
}
