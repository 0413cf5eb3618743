// Stand-in for the engine's AssetBundle. The engine's bundle format is not read: a bundle file
// that exists loads as a bundle holding no assets (LoadAsset answers null); a missing file gives
// null, as in the engine.
using System;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private AssetBundle() {}

		public static AssetBundle LoadFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileNameWithoutExtension(path);
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest(LoadFromFile(path));
			request.set_done();
			return request;
		}

		public bool Contains(string name) { return false; }

		public Object LoadAsset(string name) { return null; }

		public Object LoadAsset(string name, Type type) { return null; }

		public T LoadAsset<T>(string name) where T : Object { return null; }

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			AssetBundleRequest request = new AssetBundleRequest(null);
			request.set_done();
			return request;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			DestroyImmediate(this);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		private readonly AssetBundle m_bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle) { m_bundle = bundle; }

		public AssetBundle assetBundle { get { return m_bundle; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		private readonly Object m_asset;

		internal AssetBundleRequest(Object asset) { m_asset = asset; }

		public Object asset { get { return m_asset; } }

	}
}
