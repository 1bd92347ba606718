using AssetBundles;
using UnityEngine;

/// <summary>
/// Supplies assets from the Resources folder, looked up in the folders AssetPath gives for the
/// asset's kind. Nothing has to be downloaded, so it is ready at once and "downloading" only marks
/// scenes and categories as present; preloading loads the asset into the AssetPool's cache.
/// </summary>
public class ResourceSupplier : MonoBehaviour, IAssetSupplier
{
	public bool IsReady { get; private set; }

	private void Awake()
	{
		IsReady = true;
	}

	/// <summary>
	/// The first folder holding the asset wins; the asset is put into the AssetPool's cache. Null
	/// when no folder holds it.
	/// </summary>
	public T Load<T>(string name, AssetType type) where T : Object
	{
		T asset = Find<T>(name, type);

		if (asset == null)
		{
			Debug.LogWarning("[ResourceSupplier] No resource " + name + " of type " + type);
			return null;
		}

		AssetPool.TryToAddAsset<T>(name, type, asset);
		return asset;
	}

	/// <summary>
	/// Prefabs stay, as they cannot be unloaded on their own; other assets are unloaded.
	/// </summary>
	public void Unload(Object asset, string name, AssetType type)
	{
		if (asset != null && !(asset is GameObject) && !(asset is Component))
		{
			Resources.UnloadAsset(asset);
		}
	}

	public void Preload<T>(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority) where T : Object
	{
		if (preloadType == BundlePreloadType.OnlyDownload)
		{
			return;
		}

		if (AssetPool.TryToLoadAsset<T>(name, type) == null)
		{
			Load<T>(name, type);
		}
	}

	/// <summary>
	/// Scenes are part of the build, so the scene counts as downloaded at once.
	/// </summary>
	public void PreloadScene(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority)
	{
		AssetPool.TryToAddBundle(BundleUtilities.GetBundleFileName(name, type));
	}

	public void PreloadCategory(AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority)
	{
		AssetPool.TryToAddBundle(BundleUtilities.GetGroupBundleFileName(type));
	}

	public int AllocateAssetSize<T>(string name, AssetType type) where T : Object
	{
		return (int)PredictMemoryAllocation<T>(name, type);
	}

	/// <summary>
	/// Resources ship with the app: nothing is left to download.
	/// </summary>
	public long PredictDownloadSize(string name, AssetType type)
	{
		return 0;
	}

	public long PredictDownloadSize(AssetType type)
	{
		return 0;
	}

	/// <summary>
	/// Images count four bytes a pixel; other assets are counted with the images they use, so
	/// they count nothing themselves.
	/// </summary>
	public long PredictMemoryAllocation<T>(string name, AssetType type) where T : Object
	{
		T asset = Find<T>(name, type);

		Texture texture = asset as Texture;
		if (texture != null)
		{
			return (long)texture.width * texture.height * 4;
		}

		Sprite sprite = asset as Sprite;
		if (sprite != null)
		{
			return (long)(sprite.rect.width * sprite.rect.height * 4f);
		}

		return 0;
	}

	private static T Find<T>(string name, AssetType type) where T : Object
	{
		foreach (string path in AssetPath.GetAssetPaths(name, type))
		{
			T asset = Resources.Load<T>(path);
			if (asset != null)
			{
				return asset;
			}
		}

		return null;
	}
}
