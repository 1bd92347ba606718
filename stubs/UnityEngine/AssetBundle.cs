// Stand-in for UnityEngine.AssetBundle, AssetBundleManifest, AssetBundleCreateRequest, AssetBundleRequest and Caching.
// A bundle is a folder under StandIn.BundlesFolder (or at the path given) whose files load as Resources' files do
// (TextAsset, ScriptableObject from JSON). With no such folder a load fails the way Unity's does: a null bundle.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		internal string m_Folder;
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

		static AssetBundle()
		{
			StandIn.Runtime.OnReset += delegate { s_Loaded.Clear(); };
		}

		internal static AssetBundle FromLocalPath(string path)
		{
			if (path == null) return null;
			string folder = path;
			if (!Directory.Exists(folder))
			{
				string inBundles = Path.Combine(StandIn.BundlesFolder, Path.GetFileName(path));
				if (Directory.Exists(inBundles)) folder = inBundles;
				else
				{
					Debug.LogError("Unable to open archive file: " + path);
					return null;
				}
			}
			foreach (AssetBundle b in s_Loaded)
			{
				if (b.m_Folder == folder)
				{
					Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
			}
			AssetBundle bundle = new AssetBundle();
			bundle.m_Folder = folder;
			bundle.m_Name = Path.GetFileName(folder);
			s_Loaded.Add(bundle);
			return bundle;
		}

		static string Resolve(string path)
		{
			if (Path.IsPathRooted(path)) return path;
			return Path.Combine(StandIn.BundlesFolder, path);
		}

		public static AssetBundle LoadFromFile(string path) { return FromLocalPath(Resolve(path)); }
		/// <summary>
		/// The CRC and the offset are ignored in this stub. Unity checks the bundle against the CRC
		/// and starts reading the file at the offset.
		/// </summary>
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return LoadFromFile(path); }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.m_OnFinish = delegate { request.m_Bundle = LoadFromFile(path); };
			StandIn.Runtime.AddPendingOperation(request, false);
			return request;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }

		public static AssetBundle[] GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }

		public bool isStreamedSceneAssetBundle { get { return false; } }

		string FileFor(string name)
		{
			if (m_Folder == null || name == null) return null;
			string n = name.Replace('\\', '/');
			string direct = Path.Combine(m_Folder, n);
			if (File.Exists(direct)) return direct;
			string found = null;
			foreach (string file in Directory.GetFiles(m_Folder, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(m_Folder, file).Replace('\\', '/');
				string relNoExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
				if (string.Equals(rel, n, StringComparison.OrdinalIgnoreCase) || string.Equals(relNoExt, n, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(file), n, StringComparison.OrdinalIgnoreCase))
				{
					found = file;
					break;
				}
			}
			return found;
		}

		public bool Contains(string name) { return FileFor(name) != null; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed) return null;
			string file = FileFor(name);
			if (file == null) return null;
			string noExt = file.Substring(0, file.Length - Path.GetExtension(file).Length);
			return Resources.LoadFile(noExt, file, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.m_OnFinish = delegate
			{
				Object asset = LoadAsset(name, type);
				request.m_Asset = asset;
				request.m_AllAssets = (object)asset == null ? new Object[0] : new[] { asset };
			};
			StandIn.Runtime.AddPendingOperation(request, false);
			return request;
		}

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

		public T[] LoadAllAssets<T>() where T : Object
		{
			Object[] all = LoadAllAssets(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> result = new List<Object>();
			if (m_Folder == null || m_Destroyed) return result.ToArray();
			foreach (string file in GetAllAssetNames())
			{
				Object o = LoadAsset(file, type);
				if ((object)o != null) result.Add(o);
			}
			return result.ToArray();
		}

		public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }

		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.m_OnFinish = delegate
			{
				request.m_AllAssets = LoadAllAssets(type);
				request.m_Asset = request.m_AllAssets.Length > 0 ? request.m_AllAssets[0] : null;
			};
			StandIn.Runtime.AddPendingOperation(request, false);
			return request;
		}

		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			if (m_Folder == null || !Directory.Exists(m_Folder)) return names.ToArray();
			foreach (string file in Directory.GetFiles(m_Folder, "*", SearchOption.AllDirectories))
				names.Add(Path.GetRelativePath(m_Folder, file).Replace('\\', '/').ToLowerInvariant());
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}

		public string[] GetAllScenePaths() { return new string[0]; }

		/// <summary>
		/// unloadAllLoadedObjects is ignored here, so assets that were already loaded stay usable.
		/// In Unity, passing true destroys them.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			s_Loaded.Remove(this);
			m_Destroyed = true;
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(unloadAllObjects);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;

		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal Object[] m_AllAssets = new Object[0];

		public Object asset { get { return m_Asset; } }
		public Object[] allAssets { get { return m_AllAssets; } }
	}

	public class AssetBundleManifest : Object
	{
		/// <summary>
		/// Every query returns an empty array in this stub. Unity returns the bundle names and
		/// dependencies recorded in the manifest.
		/// </summary>
		public string[] GetAllAssetBundles() { return new string[0]; }
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
		public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
	}

	public sealed class Caching
	{
		/// <summary>
		/// These report success or fixed values and touch no cache. In this stub IsVersionCached is
		/// always false and spaceOccupied is always zero.
		/// </summary>
		public static bool CleanCache() { return true; }
		public static bool ClearCache() { return true; }
		public static bool ready { get { return true; } }
		public static bool compressionEnabled { get; set; }
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static long spaceOccupied { get { return 0; } }
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
