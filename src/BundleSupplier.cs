/*
 * Asset requests become bundle requests keyed by bundle file name, with at most one pending
 * request per bundle in requests. The IAssetSupplier preload calls and DownloadAllBundles go
 * through Request, which either completes at once or queues the name. Update then starts queued
 * bundles into running up to the limit and polls AssetBundleManager each frame. On success it
 * calls Complete, which registers the bundle with AssetPool and runs the collected callbacks. Load
 * only reads from a bundle that is already loaded, so a DownloadAndPreload preload of that bundle
 * has to finish first. Lookups by asset name find nothing until Initialize_Coroutine has set
 * BundleFileList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

/// <summary>
/// Supplies assets from asset bundles of this build's version on the bundle server. At start it
/// loads the manifest and the list of bundle files (which assets lie in which bundle); then it is
/// ready, and every asset of the list counts as available. Bundles are fetched through a queue, at
/// most maxParallelDownloads at a time: high priority requests go first, the newest first; low
/// ones (such as DownloadAllBundles) wait behind them. Preloading with DownloadAndPreload loads the
/// bundle and puts the asset into the AssetPool's cache; OnlyDownload only fills the download
/// cache.
/// </summary>
public class BundleSupplier : PersistentSingleton<BundleSupplier>, IAssetSupplier
{
	/// <summary>
	/// Bundle and asset name that Initialize_Coroutine loads the bundle file list from, as a
	/// BundleFileListContainer, right after the manifest.
	/// </summary>
	public const string bundleFileListBundleName = "bundlefilelist";
	public const string bundleFileListAssetName = "BundleFileList";

	/// <summary>
	/// Upper bound on running.Count: StartQueuedDownloads starts no new bundle while this many are
	/// in progress, so with 2 a third bundle waits in the queue.
	/// </summary>
	public int maxParallelDownloads = 2;

	/// <summary>
	/// Bundle file name and its download progress from 0 to 1.
	/// </summary>
	public event Action<string, float> onDownloadProgress;

	public BundleFileList BundleFileList { get; private set; }

	public bool IsReady { get; private set; }

	/// <summary>
	/// One pending fetch of a bundle. load says whether it must be loaded or only downloaded,
	/// started whether it has left the queue, and onDone holds every callback that joined it, run
	/// in order by Complete.
	/// </summary>
	private class BundleRequest
	{
		public string bundleName;
		public bool load;
		public bool started;
		public readonly List<Action> onDone = new List<Action>();
	}

	/// <summary>
	/// A name is in requests from its first Request until it completes or fails, in queue while
	/// waiting, and in running once started.
	/// </summary>
	private readonly BundleQueue<string> queue = new BundleQueue<string>();
	private readonly Dictionary<string, BundleRequest> requests = new Dictionary<string, BundleRequest>();
	private readonly List<BundleRequest> running = new List<BundleRequest>();

	#region IAssetSupplier

	/// <summary>
	/// Reads the asset synchronously from its bundle, which must already be loaded; the asset is
	/// also registered with AssetPool under the bundle's name.
	/// </summary>
	public T Load<T>(string name, AssetType type) where T : UnityEngine.Object
	{
		BundleFile file = GetBundleFile(name, type);
		if (file == null)
		{
			return null;
		}

		string bundleName = file.GetFileName();
		string error;
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
		if (bundle == null)
		{
			Debug.LogError("[BundleSupplier] Bundle " + bundleName + " of " + name + " (" + type + ") is not loaded, it has to be preloaded first" + (error != null ? ": " + error : string.Empty));
			return null;
		}

		T asset = bundle.m_AssetBundle.LoadAsset<T>(name);
		AssetPool.TryToAddAsset<T>(name, type, asset, bundleName);
		return asset;
	}

	/// <summary>
	/// Unloads the whole bundle that the file list gives for the named asset; a name not in the
	/// list only logs.
	/// </summary>
	public void Unload(UnityEngine.Object asset, string name, AssetType type)
	{
		BundleFile file = GetBundleFile(name, type);
		if (file != null)
		{
			AssetBundleManager.UnloadAssetBundle(file.GetFileName());
		}
	}

	public void Preload<T>(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority) where T : UnityEngine.Object
	{
		BundleFile file = GetBundleFile(name, type);
		if (file == null)
		{
			return;
		}

		string bundleName = file.GetFileName();
		// Only DownloadAndPreload adds a callback that puts the asset into the pool; OnlyDownload
		// requests the bundle with no callback.
		bool load = preloadType == BundlePreloadType.DownloadAndPreload;
		Request(bundleName, load, downloadPriority, load ? () => LoadIntoPool<T>(bundleName, name, type) : (Action)null);
	}

	public void PreloadScene(string name, AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority)
	{
		// The bundle name comes from BundleUtilities rather than the file list, and no callback is
		// added, so even a loading request puts nothing into AssetPool besides the bundle
		// registered by Complete.
		Request(BundleUtilities.GetBundleFileName(name, type), preloadType == BundlePreloadType.DownloadAndPreload, downloadPriority, null);
	}

	public void PreloadCategory(AssetType type, BundlePreloadType preloadType, BundleDownloadPriority downloadPriority)
	{
		string bundleName = BundleUtilities.GetGroupBundleFileName(type);
		bool load = preloadType == BundlePreloadType.DownloadAndPreload;
		// With DownloadAndPreload the callback loads every asset the list gives for this group
		// bundle.
		Request(bundleName, load, downloadPriority, load ? () => LoadCategoryIntoPool(bundleName) : (Action)null);
	}

	public int AllocateAssetSize<T>(string name, AssetType type) where T : UnityEngine.Object
	{
		// Narrows the long size from the file list to int.
		return (int)PredictMemoryAllocation<T>(name, type);
	}

	/// <summary>
	/// The size of the asset's bundle, or 0 when it is downloaded already.
	/// </summary>
	public long PredictDownloadSize(string name, AssetType type)
	{
		BundleFile file = BundleFileList != null ? BundleFileList.GetBundleFile(name, type) : null;
		return GetDownloadSize(file);
	}

	public long PredictDownloadSize(AssetType type)
	{
		BundleFile file = BundleFileList != null ? BundleFileList.GetBundleFile(BundleUtilities.GetGroupBundleFileName(type), false) : null;
		return GetDownloadSize(file);
	}

	/// <summary>
	/// The asset's size as the bundle file list gives it; 0 for an asset not in the list.
	/// </summary>
	public long PredictMemoryAllocation<T>(string name, AssetType type) where T : UnityEngine.Object
	{
		BundleAsset bundleAsset = BundleFileList != null ? BundleFileList.GetBundleAsset(name, type) : null;
		return bundleAsset != null ? bundleAsset.totalAssetSize : 0;
	}

	#endregion

	/// <summary>
	/// Queues every bundle not downloaded yet, behind the requests the game is waiting for.
	/// </summary>
	public void DownloadAllBundles()
	{
		if (BundleFileList == null)
		{
			Debug.LogError("[BundleSupplier] DownloadAllBundles before the bundle file list is loaded");
			return;
		}

		foreach (BundleFile file in BundleFileList)
		{
			string bundleName = file.GetFileName();
			// A bundle that is already pending is not duplicated: Request makes it join the
			// existing request.
			if (!string.IsNullOrEmpty(bundleName) && !AssetBundleManager.IsBundleDownloaded(bundleName))
			{
				Request(bundleName, false, BundleDownloadPriority.Low, null);
			}
		}
	}

	#region Unity events

	protected override void Awake()
	{
		base.Awake();

		// A duplicate of the singleton does not start a second initialization.
		if (instance != this)
		{
			return;
		}

		StartCoroutine(Initialize_Coroutine());
	}

	private void Update()
	{
		// Starting first lets a bundle queued since the last frame be polled in this same pass.
		StartQueuedDownloads();

		// Walks backwards because finished and failed requests are removed from running inside the
		// loop.
		for (int i = running.Count - 1; i >= 0; i--)
		{
			BundleRequest request = running[i];

			if (onDownloadProgress != null)
			{
				onDownloadProgress(request.bundleName, AssetBundleManager.GetDownloadProgress(request.bundleName));
			}

			if (AssetBundleManager.IsBundleInProgress(request.bundleName))
			{
				continue;
			}

			string error;
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(request.bundleName, out error);
			// A failed bundle is dropped from running and requests without Complete, so its
			// callbacks never run and a later Request for it starts afresh.
			if (error != null)
			{
				Debug.LogError("[BundleSupplier] " + error);
				running.RemoveAt(i);
				requests.Remove(request.bundleName);
				continue;
			}

			// A loading request also waits for the bundles it depends on.
			if (request.load ? bundle == null : !AssetBundleManager.IsBundleDownloaded(request.bundleName))
			{
				continue;
			}

			// Removed before Complete so that a Request for the same bundle made from one of its
			// callbacks finds the bundle there and completes at once, instead of joining a request
			// that has already finished.
			running.RemoveAt(i);
			requests.Remove(request.bundleName);
			Complete(request);
		}
	}

	#endregion

	#region Private methods

	private IEnumerator Initialize_Coroutine()
	{
		string platformName = BundleUtilities.GetPlatformName();
		// Bundles are fetched from the bundles URL, then this version's bundle folder, then the
		// platform folder.
		AssetBundleManager.BaseDownloadingURL = FileDownloader.GetUrlByFileCategory(WWWFileCategory.Bundles) +
			VersionInfo.GetBundlesFolder(VersionManager.VersionInfo) + "/" + platformName + "/";

		// The time the manifest takes to load is reported in milliseconds as the bundles ping;
		// 0.25 s gives 250.
		float startTime = Time.realtimeSinceStartup;
		AssetBundleLoadManifestOperation manifestOperation = AssetBundleManager.Initialize(platformName);
		yield return manifestOperation;

		if (PersistentSingleton<NetworkStats>.instance != null)
		{
			PersistentSingleton<NetworkStats>.instance.BundlesPing = (int)((Time.realtimeSinceStartup - startTime) * 1000f);
		}

		// On a failed manifest or file list the coroutine stops with IsReady false and
		// BundleFileList null, so lookups by asset name log and return nothing from then on.
		if (manifestOperation.Error != null)
		{
			Debug.LogError("[BundleSupplier] Unable to load the bundle manifest: " + manifestOperation.Error);
			yield break;
		}

		AssetBundleLoadAssetOperation listOperation = AssetBundleManager.LoadAssetAsync(bundleFileListBundleName, bundleFileListAssetName, typeof(BundleFileListContainer));
		yield return listOperation;

		BundleFileListContainer container = listOperation.GetAsset<BundleFileListContainer>();
		if (container == null)
		{
			Debug.LogError("[BundleSupplier] Unable to load the bundle file list: " + listOperation.Error);
			yield break;
		}

		BundleFileList = container.GetBundleFileList();

		// Every asset of every bundle in the list is made known to AssetPool before IsReady is
		// set.
		foreach (BundleFile file in BundleFileList)
		{
			foreach (BundleAsset bundleAsset in file.bundleAssets)
			{
				AssetPool.AddAvailableAsset(new AssetKey(bundleAsset.assetName, bundleAsset.assetType));
			}
		}

		IsReady = true;
	}

	/// <summary>
	/// Null both when the list is not loaded yet and when it holds no such asset; either case logs.
	/// </summary>
	private BundleFile GetBundleFile(string name, AssetType type)
	{
		BundleFile file = BundleFileList != null ? BundleFileList.GetBundleFile(name, type) : null;
		if (file == null)
		{
			Debug.LogError("[BundleSupplier] No bundle holds " + name + " of type " + type);
		}
		return file;
	}

	private static long GetDownloadSize(BundleFile file)
	{
		// A file missing from the list also gives 0.
		if (file == null || AssetBundleManager.IsBundleDownloaded(file.GetFileName()))
		{
			return 0;
		}
		return file.totalBundleSize;
	}

	/// <summary>
	/// A bundle asked for again joins the earlier request (loading wins over only downloading);
	/// one that is there already completes at once.
	/// </summary>
	private void Request(string bundleName, bool load, BundleDownloadPriority priority, Action onDone)
	{
		// For a load the bundle counts as there once it is loaded, for a download once it is
		// downloaded; a download-only request for a bundle downloaded earlier therefore completes
		// here.
		string error;
		bool isThere = load
			? AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) != null
			: AssetBundleManager.IsBundleDownloaded(bundleName);

		BundleRequest request;
		// With no pending request the callback runs before Request returns: a DownloadAndPreload
		// of an asset whose bundle is loaded puts it into the pool at once. With a pending request
		// the callback joins it, even when the bundle is there.
		if (isThere && !requests.ContainsKey(bundleName))
		{
			request = new BundleRequest { bundleName = bundleName, load = load };
			if (onDone != null)
			{
				request.onDone.Add(onDone);
			}
			Complete(request);
			return;
		}

		if (!requests.TryGetValue(bundleName, out request))
		{
			request = new BundleRequest { bundleName = bundleName };
			requests[bundleName] = request;
		}

		if (onDone != null)
		{
			request.onDone.Add(onDone);
		}

		// Turns an only-download request into a loading one. A waiting request just carries the
		// new flag into StartQueuedDownloads, while a started one is asked to load right away.
		if (load && !request.load)
		{
			request.load = true;
			if (request.started)
			{
				AssetBundleManager.LoadAssetBundle(bundleName, false);
			}
		}

		// A started request stays in running; otherwise the name goes to the queue again with this
		// call's priority.
		if (request.started)
		{
			return;
		}

		if (priority == BundleDownloadPriority.High)
		{
			queue.AddOnTop(bundleName);
		}
		else
		{
			queue.AddOnBottom(bundleName);
		}
	}

	private void StartQueuedDownloads()
	{
		while (running.Count < maxParallelDownloads && queue.Count > 0)
		{
			// Takes the bundle named by queue.last and skips a name that has no pending request.
			string bundleName = queue.last.data;
			queue.Remove(bundleName);

			BundleRequest request;
			if (!requests.TryGetValue(bundleName, out request))
			{
				continue;
			}

			request.started = true;
			// The second argument is false for a loading request, as in the call Request makes
			// when it upgrades a started one.
			AssetBundleManager.LoadAssetBundle(bundleName, !request.load);
			running.Add(request);
		}
	}

	private void Complete(BundleRequest request)
	{
		// Called both from Update and directly from Request, so progress listeners get 1 whichever
		// way the bundle completed.
		AssetPool.TryToAddBundle(request.bundleName);

		if (onDownloadProgress != null)
		{
			onDownloadProgress(request.bundleName, 1f);
		}

		foreach (Action onDone in request.onDone)
		{
			onDone();
		}
	}

	/// <summary>
	/// Callback of a DownloadAndPreload Preload; a missing bundle or asset only logs.
	/// </summary>
	private void LoadIntoPool<T>(string bundleName, string name, AssetType type) where T : UnityEngine.Object
	{
		string error;
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
		if (bundle == null)
		{
			Debug.LogError("[BundleSupplier] Bundle " + bundleName + " is not loaded: " + error);
			return;
		}

		T asset = bundle.m_AssetBundle.LoadAsset<T>(name);
		if (asset == null)
		{
			Debug.LogError("[BundleSupplier] Bundle " + bundleName + " has no " + name + " of type " + typeof(T));
			return;
		}

		AssetPool.TryToAddAsset<T>(name, type, asset, bundleName);
	}

	private void LoadCategoryIntoPool(string bundleName)
	{
		string error;
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
		BundleFile file = BundleFileList.GetBundleFile(bundleName, true);
		if (bundle == null || file == null)
		{
			Debug.LogError("[BundleSupplier] Category bundle " + bundleName + " is not loaded: " + error);
			return;
		}

		foreach (BundleAsset bundleAsset in file.bundleAssets)
		{
			// Each asset is loaded with the object type that Asset.GetAssetType gives for its
			// asset type, and is registered under the category bundle's name.
			Type assetObjectType = Asset.GetAssetType(bundleAsset.assetType);
			UnityEngine.Object asset = bundle.m_AssetBundle.LoadAsset(bundleAsset.assetName, assetObjectType);
			AssetPool.TryToAddAsset(bundleAsset.assetName, bundleAsset.assetType, asset, assetObjectType, bundleName);
		}
	}

	#endregion
}
