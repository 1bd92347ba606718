/*
 * Works out which asset bundles a request needs, checks free disk space against their predicted
 * download size, and hands the actual download or preload to AssetPool. Each download entry point
 * first rebuilds currentDownloadList, then starts the AssetPool call, then raises
 * onDownloadStarted with the predicted total. BundleSupplier progress reports then update entries
 * in that list, and onDownloadProgress carries the size-weighted sum. A separate path predicts
 * memory for prefab instances, may free memory first, and spawns the instances in a coroutine. The
 * GetInitializing and GetAll methods only build request lists for callers to pass back in.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleDiskUtils;
using AssetBundles;
using Core;
using Core.Models;
using Core.Settings;
using Core.Delegates;
using Core.InitData;

public class AssetPreloadManager : PersistentSingleton<AssetPreloadManager>
{
    /// <summary>
    /// One tracked bundle in the current request, keyed in currentDownloadList by its bundle file
    /// name.
    /// </summary>
    public class DownloadData
    {
        public string bundleName;
        public long bundleSize;
        /// <summary>
        /// Last value reported for this bundle by BundleSupplier. It starts at 0 and is multiplied
        /// by bundleSize when the overall progress is summed.
        /// </summary>
        public float progress;
    }

    public enum PreloadPriority
    {
        Force,
        Normal,
    }

    public static event Action<float> onDownloadStarted;
    public static event Action<float> onDownloadProgress;
    public static event OnDownloadSizeSecureCheckError onSizeSecureCheckError;

    /// <summary>
    /// Extra megabytes of disk space required on top of the predicted download. For example, 300 MB
    /// of bundles needs more than 350 MB free.
    /// </summary>
    private const int diskSpaceAvaiabilityBufforInMB = 50;

    private long currentTotalSize;
    /// <summary>
    /// Replaced by each CalculateTotalDownloadSize call, so only the most recent request's bundles
    /// are tracked for progress and logging.
    /// </summary>
    private Dictionary<string, DownloadData> currentDownloadList = null;
    private float currentPreloadProgress = 0f;

    private bool acceptedDownloading = false;
    private bool hasEnoughSpace = false;
    /// <summary>
    /// Megabytes kept free when PreloadInstances decides whether a forced preload must unload
    /// assets first.
    /// </summary>
    private float freeMemoryReserveInMB = 50;

    #region Methods

    /// <summary>
    /// Indexes Chests[0], so InitDataManager must already hold at least one chest when this is
    /// called.
    /// </summary>
    public List<AssetPreloadData> GetInitializingAssets(BundlePreloadType preloadType)
    {
        List<AssetPreloadData> preloadData = new List<AssetPreloadData>
        {
            new AssetPreloadData(AssetType.Shader, preloadType),
            new AssetPreloadData(AssetType.CardImage, preloadType),
            new AssetPreloadData(AssetType.AudioEventPrefab, preloadType),
            new AssetPreloadData(AssetType.BorderTexture, preloadType),
        };

        var chestPackageName = InitDataManager.instance.Chests[0].packageName;
        preloadData.AddRange(new[] {
            new AssetPreloadData(new AssetKey(chestPackageName, AssetType.EntityPrefab), preloadType)
        });

        return preloadData;
    }

    public List<AssetPreloadData> GetInitializingScenesToDownload()
    {
        var preloadData = new List<AssetPreloadData>();

        preloadData.AddRange(new[] {
            new AssetPreloadData(new AssetKey("GUIMenu", AssetType.GUIScene), BundlePreloadType.OnlyDownload),
            new AssetPreloadData(new AssetKey("GUIGameplay", AssetType.GUIScene), BundlePreloadType.OnlyDownload),
            new AssetPreloadData(new AssetKey("GUIChestAndHeroHall", AssetType.GUIScene), BundlePreloadType.OnlyDownload)
        });

        return preloadData;
    }

    public List<AssetPreloadData> GetInitializingBuildAssets(BundlePreloadType preloadType)
    {
        var preloadData = new List<AssetPreloadData>();

        // Indexes UserChestWorkers[0], which must exist. The worker and its skin are added as two
        // separate keys, one of each asset type.
        var workerPackageName = InitDataManager.instance.UserChestWorkers[0].packageName; // grabbing default worker package
        var skinPackageName = InitDataManager.instance.UserChestWorkers[0].workerSkinName;

        preloadData.AddRange(new[] {
            new AssetPreloadData(new AssetKey(workerPackageName, AssetType.EntityPrefab), preloadType),
            new AssetPreloadData(new AssetKey(skinPackageName, AssetType.SkinPrefab), preloadType),
        });

        return preloadData;
    }

    public List<AssetPreloadData> GetAllBuildAssets(BundlePreloadType preloadType)
    {
        var preloadData = new List<AssetPreloadData>();

        GameSetup gameSetup;
        string mapName;
        PlayerDefendSettings playerDefendSettings;
        PlayerAttackSettings playerAttackSettings;
        GameManager.GetBuildGameConfig(out gameSetup, out mapName, out playerDefendSettings, out playerAttackSettings);
        // Attack settings are passed as null here, while the campaign path passes real attack
        // settings.
        var gameAssets = GameResources.GetGameAssets(gameSetup, playerDefendSettings, null);

        foreach (var gameAsset in gameAssets)
        {
            preloadData.Add(new AssetPreloadData(gameAsset, preloadType));
        }

        // The map and GUIBuild scenes are always OnlyDownload, whatever preloadType the caller
        // asked for.
        preloadData.AddRange(new[] {
            new AssetPreloadData(new AssetKey(mapName, AssetType.MapScene), BundlePreloadType.OnlyDownload),
            new AssetPreloadData(new AssetKey("GUIBuild", AssetType.GUIScene), BundlePreloadType.OnlyDownload)
        });

        var workerPackageName = InitDataManager.instance.UserChestWorkers[0].packageName; // grabbing default worker package
        var skinPackageName = InitDataManager.instance.UserChestWorkers[0].workerSkinName;

        preloadData.AddRange(new[] {
            new AssetPreloadData(new AssetKey(workerPackageName, AssetType.EntityPrefab), preloadType),
            new AssetPreloadData(new AssetKey(skinPackageName, AssetType.SkinPrefab), preloadType),
        });

        return preloadData;
    }

	/// <summary>
	/// Returns nothing directly. The list is filled inside GameManager's callback and delivered
	/// through callback, so callers must not expect it synchronously.
	/// </summary>
	public void GetAllCampaignLevelAssets(string levelCodeName, BundlePreloadType preloadType, Action<List<AssetPreloadData>> callback)
	{
		List<AssetPreloadData> preloadData = new List<AssetPreloadData>();

		GameManager.GetCampaignGameConfig (levelCodeName, (attackMapName, gameSetup, playerAttackSettings, playerDefendSettings) =>
		{
			var gameAssets = GameResources.GetGameAssets(gameSetup, playerDefendSettings, playerAttackSettings);

			foreach (var gameAsset in gameAssets)
			{
				preloadData.Add(new AssetPreloadData(gameAsset, preloadType));
			}

			preloadData.AddRange(new[] {
				new AssetPreloadData(new AssetKey(attackMapName, AssetType.MapScene), BundlePreloadType.OnlyDownload)
			});

			callback.Invoke(preloadData);
		});
	}

	/// <summary>
	/// The size calculation also runs the disk space check and records the bundles for progress
	/// tracking before the coroutine starts.
	/// </summary>
	public void PreloadBatch(AssetPreloadData[] preloadData, Action onAllPreloaded)
	{
        long totalSize = CalculateTotalDownloadSize(preloadData, true);
        acceptedDownloading = true;
        hasEnoughSpace = true;
        StartCoroutine(PreloadBatchCoroutine(preloadData, onAllPreloaded, totalSize));
    }

    private IEnumerator PreloadBatchCoroutine(AssetPreloadData[] preloadData, Action onAllPreloaded, long totalSize)
    {
        var wait = new WaitForSeconds(0.5f);
        // Polls every half second and does not start the batch until both flags are true.
        while (!acceptedDownloading || !hasEnoughSpace)
        {
            yield return wait;
        }

        float preloadBatchStartTime = Time.realtimeSinceStartup;

        AssetPool.PreloadBatch(preloadData, () =>
        {
            if (onAllPreloaded != null)
            {
                onAllPreloaded();
            }

            var totalTime = Time.realtimeSinceStartup - preloadBatchStartTime;

            StringBuilder sb = new StringBuilder();
            // Reads currentDownloadList when the batch completes. If another request has
            // recalculated sizes by then, the log lists that request's bundles instead.
            foreach(var key in currentDownloadList.Keys)
            {
                sb.Append(key + ";");
            }

            Debug.Log("[AssetPool] Preload time for " + currentDownloadList.Count + " assets: " + totalTime + ", assets list: " + sb) ;
            PerformanceAnalyticsManager.SaveCapturedTime(totalTime, "PreloadBatch:All");
        }, BundleDownloadPriority.High);

        // Raised after AssetPool.PreloadBatch has been started, not when the batch finishes.
        if (onDownloadStarted != null)
        {
            onDownloadStarted(totalSize);
        }
    }

	public void PreloadCategories(AssetType[] assetTypes, Action onAllPreloaded)
	{
        long totalSize = CalculateTotalDownloadSize(assetTypes, true);

        // DownloadAndPreload both fetches and loads the bundles, while the Download methods below
        // pass OnlyDownload.
        AssetPool.PreloadCategories(assetTypes, onAllPreloaded, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);

        if (onDownloadStarted != null)
		{
			onDownloadStarted(totalSize);
		}
	}

	public void PreloadAssets<T>(AssetKey[] assetKeys, Action onAllPreloaded)
		where T : UnityEngine.Object
	{
        long totalSize = CalculateTotalDownloadSize(assetKeys, true);

		AssetPool.Preload<T>(assetKeys, onAllPreloaded, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);

		if (onDownloadStarted != null)
		{
			onDownloadStarted(totalSize);
		}
	}

	public void DownloadCategories(AssetType[] assetTypes, Action onAllPreloaded)
	{
        long totalSize = CalculateTotalDownloadSize(assetTypes, true);

        AssetPool.PreloadCategories(assetTypes, onAllPreloaded, BundlePreloadType.OnlyDownload, BundleDownloadPriority.High);
        if (onDownloadStarted != null)
		{
			onDownloadStarted(totalSize);
		}
	}

	public void DownloadAssets<T>(AssetKey[] assetKeys, Action onAllPreloaded)
		where T : UnityEngine.Object
	{
        long totalSize = CalculateTotalDownloadSize(assetKeys, true);

        AssetPool.Preload<T>(assetKeys, onAllPreloaded, BundlePreloadType.OnlyDownload, BundleDownloadPriority.High);

		if (onDownloadStarted != null)
		{
			onDownloadStarted(totalSize);
		}
	}

	public void DownloadScenes(AssetKey[] assetKeys, Action onAllPreloaded)
	{
        long totalSize = CalculateTotalDownloadSize(assetKeys, true);

        AssetPool.PreloadScenes(assetKeys, onAllPreloaded, BundlePreloadType.OnlyDownload, BundleDownloadPriority.High);

		if (onDownloadStarted != null)
		{
			onDownloadStarted(totalSize);
		}
	}

	/// <summary>
	/// The asset key and instance count arrays are read in parallel by index, so instanceCounts
	/// needs at least as many entries as assetKeys.
	/// </summary>
	public void PreloadInstances(AssetKey[] assetKeys, int[] instanceCounts, Action onAllPreloaded, PreloadPriority preloadPriority = PreloadPriority.Normal)
	{
        float freeMemory = AssetPool.GetFreeMemory();
        long memoryRequired = 0;
        foreach (var assetKey in assetKeys)
        {
            // Only entity and skin prefabs count toward the memory prediction. Other key types are
            // still instantiated by the coroutine.
            if (assetKey.Type == AssetType.EntityPrefab || assetKey.Type == AssetType.SkinPrefab)
                memoryRequired += AssetPool.PredictMemoryAllocation<GameObject>(assetKey.Name, assetKey.Type);
        }

        float memoryRequiredInMB = (memoryRequired / 1024f / 1024f);
        // Assets are unloaded only for Force requests that would eat into the reserve. For
        // example, with 200 free and a 50 MB reserve, a 160 MB request unloads first because 160
        // >= 150, while a Normal request never does.
        bool unloadAssets = memoryRequiredInMB >= freeMemory - freeMemoryReserveInMB && preloadPriority == PreloadPriority.Force;

        if (unloadAssets)
        {
            AssetPool.UnloadAssets(memoryRequired);
        }

        // Outside the editor, a request with no entity or skin prefabs invokes onAllPreloaded
        // and returns early.
        if (memoryRequired == 0 && !Application.isEditor)
        {
            if (onAllPreloaded != null)
            {
                onAllPreloaded();
            }
            return;
        }

        Debug.Log("[AssetPool] Allocating " + ResourceUtils.FormatSizeString((int)(memoryRequired / 1024)) + " for " + assetKeys.Length + " resources");

        // Remembers this prediction in bytes so that a later UnloadAssets call frees the same
        // amount.
        currentTotalSize = memoryRequired;

        StartCoroutine(PreloadInstances_Coroutine(assetKeys, instanceCounts, onAllPreloaded, preloadPriority));
	}

    public void UnloadAssets()
	{
		AssetPool.UnloadAssets(currentTotalSize);
	}

	#endregion

	#region Unity events

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (PersistentSingleton<BundleSupplier>.instance != null)
			PersistentSingleton<BundleSupplier>.instance.onDownloadProgress -= OnDownloadProgress;
	}

	/// <summary>
	/// BundleSupplier may be created after this manager, so this waits one frame at a time until it
	/// exists before subscribing to its progress events.
	/// </summary>
	IEnumerator Start()
	{
		while(PersistentSingleton<BundleSupplier>.instance == null)
		{
			yield return null;
		}

		PersistentSingleton<BundleSupplier>.instance.onDownloadProgress += OnDownloadProgress;
	}

	#endregion

	/// <summary>
	/// Progress for bundles outside the current request is ignored. Each bundle's progress is
	/// weighted by its predicted size and summed. For example, bundles of 100 and 300 at 0.5 and
	/// 1.0 give 50 + 300 = 350, comparable with the total sent by onDownloadStarted.
	/// </summary>
	private void OnDownloadProgress(string name, float progress)
	{
		if(currentDownloadList != null && currentDownloadList.ContainsKey(name))
		{
            currentDownloadList[name].progress = progress;
            var downloadProgress = currentDownloadList.Select(b => b.Value.progress * b.Value.bundleSize);
            currentPreloadProgress = downloadProgress.Sum(d => d);

            if (onDownloadProgress != null)
			{
				onDownloadProgress(currentPreloadProgress);
			}
		}
	}

	/// <summary>
	/// A key with an empty name stands for the whole group bundle of its type. A map scene also
	/// pulls in its MapScenePrefab bundle. The log line and disk check are skipped when nothing was
	/// added.
	/// </summary>
	private long CalculateTotalDownloadSize(AssetKey[] assetKeys, bool secureCheck)
	{
		currentDownloadList =
			new Dictionary<string, DownloadData>();

		long totalSize = 0;
		foreach (AssetKey assetKey in assetKeys)
		{
			if (assetKey.Name.IsNotNullOrEmpty())
			{
				AddToDownloadList(assetKey, ref totalSize);

				if (assetKey.Type == AssetType.MapScene)
				{
					AddToDownloadList(new AssetKey(assetKey.Name, AssetType.MapScenePrefab), ref totalSize);
				}
			}
			else
			{
				AddToDownloadList(assetKey.Type, ref totalSize);
			}
		}

		if(currentDownloadList.Count > 0)
		{
			Debug.Log("[AssetPool] Downloading " + ResourceUtils.FormatSizeString((int)(totalSize / 1024)) + " for " + currentDownloadList.Count + " assets");
            if (secureCheck)
			    DownloadSecureCheck(totalSize);
		}

		return totalSize;
	}
	
	/// <summary>
	/// Unlike the key-based overload, this one always logs and always runs the disk check, even
	/// when the list is empty.
	/// </summary>
	private long CalculateTotalDownloadSize(AssetType[] assetTypes, bool secureCheck)
	{
		currentDownloadList = new Dictionary<string, DownloadData>();

		long totalSize = 0;
		foreach (AssetType assetType in assetTypes)
        {
            AddToDownloadList(assetType, ref totalSize);
		}

        Debug.Log("[AssetPool] Downloading " + ResourceUtils.FormatSizeString((int)(totalSize / 1024)) + " for " + currentDownloadList.Count + " assets");
        if (secureCheck)
            DownloadSecureCheck(totalSize);

        return totalSize;
	}

    private long CalculateTotalDownloadSize(AssetPreloadData[] preloadData, bool secureCheck)
    {
        // Keeps only the asset keys, so per-item preload types play no part in the size
        // calculation.
        return CalculateTotalDownloadSize(preloadData.Select(d => d.assetKey).ToArray(), secureCheck);
    }

	private void AddToDownloadList(AssetKey assetKey, ref long totalSize)
	{
		long bundleSize = AssetPool.PredictDownloadSize(assetKey.Name, assetKey.Type);
        BundleFile bundleFile = PersistentSingleton<BundleSupplier>.instance.BundleFileList.GetBundleFile(assetKey.Name, assetKey.Type);
        // Keys that are missing from the bundle list are logged and skipped, so they add nothing
        // to the total.
        if (bundleFile == null)
        {
            Debug.LogError("Can't find asset " + assetKey.Name + " of type " + assetKey.Type + " in bundle file list!");
            return;
        }
        string bundleFileName = bundleFile.GetFileName();
		// Several assets can live in one bundle file, so each file is counted once toward the
		// total.
		if(currentDownloadList.ContainsKey(bundleFileName) == false)
		{
			currentDownloadList.Add(bundleFileName, new DownloadData()
			{
				bundleName = bundleFileName,
				bundleSize = bundleSize,
				progress = 0
			});
			totalSize += bundleSize;
		}
	}
	
	private void AddToDownloadList(AssetType assetType, ref long totalSize)
	{
		long bundleSize = AssetPool.PredictDownloadSize(assetType);
		string bundleFileName = AssetBundles.BundleUtilities.GetGroupBundleFileName(assetType);
		if(currentDownloadList.ContainsKey(bundleFileName) == false)
		{
			currentDownloadList.Add(bundleFileName, new DownloadData()
			{
				bundleName = bundleFileName,
				bundleSize = bundleSize,
				progress = 0
			});
			totalSize += bundleSize;
		}
	}
	
	private IEnumerator PreloadInstances_Coroutine(AssetKey[] assetKeys, int[] instanceCounts, Action onAllPreloaded, PreloadPriority preloadType = PreloadPriority.Normal)
	{
		for(int i = 0; i < assetKeys.Length; i++)
		{
			yield return PersistentSingleton<AssetPool>.instance.PreloadPrefabInstances_Coroutine(assetKeys[i].Name, assetKeys[i].Type, instanceCounts[i], false);

            // After every fifth key (i = 5, 10, ...) an extra frame is yielded to spread
            // instantiation over time.
            if (i > 0 && i % 5 == 0)
            {
                yield return null;
            }
            
		}

        if (onAllPreloaded != null)
        {
            onAllPreloaded();
        }
	}

	/// <summary>
	/// Converts bytes to whole megabytes with truncation, compares the result plus the buffer
	/// against free internal storage, and records the outcome in hasEnoughSpace.
	/// </summary>
	private void DownloadSecureCheck(long totalSize)
	{
		int currentDiskSpace = DiskUtils.CheckAvailableSpace("INTERNAL");
		int requiredSpace = (int)(totalSize / 1048576);
        if (currentDiskSpace < requiredSpace + diskSpaceAvaiabilityBufforInMB)
        {
            Debug.LogWarning("Avaiable disk space is lower than needed for downloads, current free space: {0}MB, required: {1}MB".SetArgs(currentDiskSpace, requiredSpace + diskSpaceAvaiabilityBufforInMB));

            #region Critical
            //Critical turn off bundle supplier
            if ((bool)PersistentSingleton<BundleSupplier>.instance)
            {
                // Disabling the supplier's GameObject halts further bundle activity until the app
                // restarts from the popup's Retry button.
                PersistentSingleton<BundleSupplier>.instance.gameObject.SetActive(false);
            }
            #endregion

            if ((bool)PersistentSingleton<BackendServices>.instance)
                PopupWindow.Show(new PopupMessage
                {
                    Title = "Not enough memory space",
                    textContent = string.Format("You do not have enough memory space! Missing space: {0}MB. Delete some applications or files.", requiredSpace + diskSpaceAvaiabilityBufforInMB - currentDiskSpace),
                    OKText = "Retry",
                    onOK = () => BackendServices.RestartApplication(null, true)
                });

            if (onSizeSecureCheckError != null)
                onSizeSecureCheckError(requiredSpace, requiredSpace + diskSpaceAvaiabilityBufforInMB, currentDiskSpace);
        }

        hasEnoughSpace = currentDiskSpace > requiredSpace + diskSpaceAvaiabilityBufforInMB;
	}
}
