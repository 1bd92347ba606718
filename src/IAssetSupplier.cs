using UnityEngine;

/// <summary>
/// Where the AssetPool gets its assets from: the local Resources folder or downloaded asset
/// bundles. Preloading puts the asset into the AssetPool's cache; Load returns it at once.
/// </summary>
public interface IAssetSupplier
{
	bool IsReady { get; }

	T Load<T>(string name, AssetType type) where T : Object;

	void Unload(Object asset, string name, AssetType type);

	void Preload<T>(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority) where T : Object;

	void PreloadScene(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority);

	void PreloadCategory(AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority);

	/// <summary>
	/// Bytes the asset takes in memory, recorded with it in the cache.
	/// </summary>
	int AllocateAssetSize<T>(string name, AssetType type) where T : Object;

	/// <summary>
	/// Bytes still to download before the asset can be loaded.
	/// </summary>
	long PredictDownloadSize(string name, AssetType type);

	/// <summary>
	/// Bytes still to download before the assets of the kind can be loaded.
	/// </summary>
	long PredictDownloadSize(AssetType type);

	/// <summary>
	/// Bytes the asset will take in memory once loaded.
	/// </summary>
	long PredictMemoryAllocation<T>(string name, AssetType type) where T : Object;
}
