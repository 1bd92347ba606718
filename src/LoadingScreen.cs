using Core.Enums;
using Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <c>LoadingScreen</c> supposed to be shown when the <c>SceneManager.Instance.State</c> is <c>Loading</c>, you are not obligated to use it,
/// use it only if you need Loading Screen with progress bar, otherwise just use <c>SceneManager.Instance.Load()</c>.
/// Shows progress bar loading and random (or not random) tips, it is possible to subscribe to <c>onLoadingFinished</c> event to get notified when the progress bar is full.
/// </summary>
public class LoadingScreen : GUIViewModel
{
    // Parts of the whole loading.
    public enum LoadingParts
    {
        None,
        First,      // Opening banner.
        Second,     // Loading assets to download.
        Third,      // Assets to download are already downloaded, preloading assets and prefab instances.
        Finish      // All data is preloaded, filling up the progress bar.
    }

    public static LoadingScreen instance;

    public int tipsNumber; //!< Number of loading tips.

    public Slider loadingSlider; //!< Reference to the loading progress bar slider.

    public GameObject splashScreenCanvas; //!> reference to the splash screen canvas.

    // Scene canvas properties.
    bool hideTextAndProgress;           //!< Hides progress bar at down and loading tip in the text area.
    string label;                       //!< 'Loading' or 'Downloading' banner.
    string tip;                         //!< Current loading tip.
    string buildVersion;                //!< Dot with main Release Version, Build.

    string[] tips;                      //!< All loading tips.
    string loadingLocalizedText;        //!< Localized 'Loading' banner.
    string downloadingLocalizedText;    //!< Localized 'Downloading' banner.

    float totalSize;                    //!< Total size of the data that must be downloaded.
    float currentSize;                  //!< Currently downloaded size of the data.
    float currentDownloadProgress;      //!< currentSize / totalSize.
    float loadingStartTime;             //!< Time when the loading screen is shown.
    float loadingFourthPartStartTime;   //!< Time when the fourth loading part launched.
    float additionalLoadingProgressDuringThirdPart; //!< Additional progress to minimize showing percent in the third part.

    const string tipsLocKeyBase = "LOADING_TEXT_"; //!< Base key in localization to get localized tip.

    const float loadingFirstPartEnd = 0.4f;     //!< Ending percent of the first loading part.
    const float loadingSecondPartEnd = 0.65f;   //!< Ending percent of the second loading part.
    const float loadingThirdPartEnd = 0.85f;    //!< Ending percent of the third loading part.
    const float loadingFourthPartEnd = 1f;      //!< Ending percent of the fourth loading part.

    const float loadingFirstPartTime = 2f;      //!< Loading time of the first part in seconds.
    const float loadingFourthPartTime = 1f;     //!< Loading time of the fourth part in seconds.
    float loadingPartStartTime;                 //!< Time, when the current stage loading has started.

    int instancesToPreload;     //!< Changes AFTER loading current and next part.
    int preloadedInstances;
    int assetsToPreload;        //!< Changes AFTER loading current and next part.
    int preloadedAssets;

    LoadingParts currentLoadingPart;    //!< Stage of the whole loading.
    LoadingParts waitingNextLoadingPart; //!< Waiting to load next part, but not immediately.


    System.Action preloadAssetsCallback;
    System.Action finishedLoadingProgressCallback;


    Coroutine tipsCoroutine;
    Coroutine hideCameraCoroutine;

    List<int> unusedTips = new List<int>();
    bool isFirstTimeLoading = true;

    public static event Action onAnyLoadingScreenHide;      //!< Invoked when any loading screen is hidden.
    public event Action onLoadingFinished;                  //!< Invoked when load progress is full. (the end of fourth loading part)
    public event Action onLoadingFinishStageTick;           //!< Invoked when filling up the progress bar.


    public bool HideTextAndProgress
    {
        get
        {
            return hideTextAndProgress;
        }
        set
        {
            hideTextAndProgress = value;
            NotifyProperty("HideTextAndProgress", HideTextAndProgress);
        }
    }
    public string Label
    {
        get
        {
            return label;
        }
        set
        {
            label = value;
            NotifyProperty("Label", value);
        }
    }
    public string Tip
    {
        get
        {
            return tip;
        }
        set
        {
            tip = value;
            NotifyProperty("Tip", Tip);
        }
    }
    public string BuildVersion
    {
        get
        {
            return buildVersion;
        }
        set
        {
            buildVersion = value;
            NotifyProperty("BuildVersion", BuildVersion);
        }
    }

    public float LoadingSliderValue
    {
        get
        {
            return loadingSlider.value;
        }
        set
        {
            loadingSlider.value = value;
        }
    }
    public LoadingParts CurrentLoadingPart
    {
        get
        {
            return currentLoadingPart;
        }
        private set
        {
            if (currentLoadingPart != value)
            {
                if (currentLoadingPart != LoadingParts.None && currentLoadingPart != LoadingParts.Finish)
                {
                    float loadingTime = Time.realtimeSinceStartup - loadingPartStartTime;
                    Debug.Log("[LOADING]Finished loading part: " + currentLoadingPart + " with time: " + loadingTime);
                    GameFlowAnalyser.RegisterEndFlowPoint("[LOADING]Part " + currentLoadingPart);
                }

                currentLoadingPart = value;
                Debug.Log("[LOADING]Loading part: " + value);
                GameFlowAnalyser.RegisterFlowPoint("[LOADING]Part " + value);
                loadingPartStartTime = Time.realtimeSinceStartup;
                if (currentLoadingPart != LoadingParts.None && currentLoadingPart != LoadingParts.Finish)
                {
                    RealtimeAnalyticsManager.SendScreenHit("LoadingScreenPart " + value);
                }
            }
        }
    }


    #region PublicMethods

    /// <summary>
    /// Moves loading stage to the second stage. (if it can) (second and onward stages are after assets are downloaded)
    /// </summary>
    /// <param name="preloadAssets">Callback that called at the end of the first stage, you must preload assets in this method.</param>
    public void AssetsDownloaded(Action preloadAssets)
    {
        // Moves straight to waiting for the third part; Update runs the preload callback once the
        // second part is reached.
        waitingNextLoadingPart = LoadingParts.Third;
        preloadAssetsCallback = preloadAssets;

        SetLoading();
        // Download is over, so further progress events must not rewrite the label.
        AssetPreloadManager.onDownloadProgress -= OnDownloadProgress;
    }

    public void TryToGoToThirdLoadingPart()
    {
        // Never moves the target backwards from Finish.
        if (waitingNextLoadingPart <= LoadingParts.Third)
        {
            waitingNextLoadingPart = LoadingParts.Third;
            SetLoading();
        }
    }

    public void AddSomeProgressDuringThirdPart()
    {
        // Each call adds 2% to the third part's 0.65-0.85 range; Update caps the result at 0.85.
        additionalLoadingProgressDuringThirdPart += 0.02f;
    }
    public void AllAssetsAndInstancesAreLoaded()
    {
        // Starts the one-second fill from 0.85 to full, timed from loadingFourthPartStartTime.
        CurrentLoadingPart = LoadingParts.Finish;
        waitingNextLoadingPart = LoadingParts.Finish;
        loadingFourthPartStartTime = Time.time;
        AssetPool.onPrefabInstancePreloaded -= OnPrefabInstancePreloaded;
        AssetPool.onAssetPreloaded -= OnAssetPreloaded;
    }

    /// <summary>
    /// Set current/total downloaded size in text. (in KB)
    /// </summary>
    public void SetDownloadSize(float currentSize, float totalSize)
    {
        // Bytes to whole KB; 1536 bytes becomes 1.
        int currentSizeInKB = (int)(currentSize / 1024f);
        int totalSizeInKB = (int)(totalSize / 1024f);

        // do not show downloading text, if we are waiting next loading part
        if ((currentLoadingPart >= LoadingParts.Second))
        {
            Label = downloadingLocalizedText + ResourceUtils.FormatSizeString(currentSizeInKB) + " / " + ResourceUtils.FormatSizeString(totalSizeInKB);
        }
        else
        {
            SetLoading();
        }

        // A totalSize of zero gives NaN or infinity here; Update only calls this when totalSize >
        // 0.
        currentDownloadProgress = currentSize / totalSize;
        // Compared in whole KB, so a download within 1 KB of the total already counts as done.
        if (currentSizeInKB >= totalSizeInKB)
        {
            SetLoading();
            AssetPreloadManager.onDownloadProgress -= OnDownloadProgress;
        }
    }

    public void SetLoading()
    {
        // Skips the property notification when the label is already the loading text.
        if (Label == loadingLocalizedText)
        {
            return;
        }
        Label = loadingLocalizedText;
    }

    /// <summary>
    /// Same reset as in Show, without showing the view or starting coroutines; called when the
    /// splash or video ends.
    /// </summary>
    public void Reset()
    {
        loadingStartTime = Time.time;
        LoadingSliderValue = 0f;
        CurrentLoadingPart = LoadingParts.First;
        waitingNextLoadingPart = LoadingParts.First;

        preloadAssetsCallback = null;
        instancesToPreload = 0;
        preloadedInstances = 0;
        assetsToPreload = 0;
        preloadedAssets = 0;
        additionalLoadingProgressDuringThirdPart = 0f;

        finishedLoadingProgressCallback = null;

        finishedLoadingProgressCallback = null;
        // Removing before adding keeps exactly one subscription across repeated resets.
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading -= OnPreloadInstancesAfterFinishedAssetsLoading;
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading += OnPreloadInstancesAfterFinishedAssetsLoading;

        GameResources.onPreloadAssets -= OnPreloadAssets;
        GameResources.onPreloadAssets += OnPreloadAssets;
    }

    public override void Show()
    {
        // Calling Show twice would start duplicate tip and camera coroutines.
        if (IsVisible)
        {
            return;
        }

        // Download start is watched for the component's lifetime; OnDestroy removes it.
        AssetPreloadManager.onDownloadStarted -= OnDownloadStarted;
        AssetPreloadManager.onDownloadStarted += OnDownloadStarted;

        LoadingThrobber.instance.SetRenderersCull(true);

        SetLoading();
        base.Show();

        loadingStartTime = Time.time;
        LoadingSliderValue = 0f;
        CurrentLoadingPart = LoadingParts.First;
        waitingNextLoadingPart = LoadingParts.First;

        preloadAssetsCallback = null;
        instancesToPreload = 0;
        preloadedInstances = 0;
        assetsToPreload = 0;
        preloadedAssets = 0;
        additionalLoadingProgressDuringThirdPart = 0f;

        finishedLoadingProgressCallback = null;

        finishedLoadingProgressCallback = null;
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading -= OnPreloadInstancesAfterFinishedAssetsLoading;
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading += OnPreloadInstancesAfterFinishedAssetsLoading;

        GameResources.onPreloadAssets -= OnPreloadAssets;
        GameResources.onPreloadAssets += OnPreloadAssets;

        // Close popups if needed
        if (GUICommon.instance.chooseYourNamePopup.IsVisible)
        {
            GUICommon.instance.chooseYourNamePopup.Hide();
        }
        if (GUICommon.instance.targetHasNoChestPopup.IsVisible)
        {
            GUICommon.instance.targetHasNoChestPopup.Hide();
        }

        // splashes
        splashScreenCanvas.SetActive(true);
        GUICommon.instance.splashesController.Play();

        // Both coroutines keep the game camera disabled while the loading screen covers it; Hide
        // turns it back on.
        tipsCoroutine = StartCoroutine(TipsCoroutine());
        hideCameraCoroutine = StartCoroutine(HideCameraCoroutine());
        
        AnalyticsManager.SendScreen(AnalyticsScreen.Loading, AnalyticsSource.System);
    }

    public override void Hide()
    {
        base.Hide();
        // Assumes Show ran first; the coroutines are only created there.
        StopCoroutine(tipsCoroutine);
        StopCoroutine(hideCameraCoroutine);
        if (DestroyableSingleton<CameraController>.instance && DestroyableSingleton<CameraController>.instance.Cam)
        {
            DestroyableSingleton<CameraController>.instance.Cam.enabled = true;
        }

        float loadingTime = Time.time - loadingStartTime;
        Debug.Log("Loading time: " + loadingTime);

        if (onAnyLoadingScreenHide != null)
        {
            onAnyLoadingScreenHide();
        }

        // Every preload and download subscription is dropped, so counters stop changing after
        // hiding.
        AssetPreloadManager.onDownloadProgress -= OnDownloadProgress;

        AssetPool.onPrefabInstancePreloaded -= OnPrefabInstancePreloaded;
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading -= OnPreloadInstancesAfterFinishedAssetsLoading;
        AssetPool.onAssetPreloaded -= OnAssetPreloaded;
        GameResources.onPreloadAssets -= OnPreloadAssets;

        splashScreenCanvas.SetActive(false);
        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.FinishLoadingScreen);
    }

    public void SetCallbackAtFinishedLoadingProgress(Action callback)
    {
        finishedLoadingProgressCallback = callback;
    }

    #endregion PublicMethods


    #region UnityMethods

    protected override void Awake()
    {
        base.Awake();
        // The static instance is the last LoadingScreen awakened.
        instance = this;

        // Tip keys are 1-based: LOADING_TEXT_1 to LOADING_TEXT_{tipsNumber}.
        tips = new string[tipsNumber];
        for (int i = 0; i < tips.Length; i++)
        {
            tips[i] = LocalizationService.Instance.Get(tipsLocKeyBase + (i + 1));
        }

        for (int i = 0; i < tips.Length; i++)
        {
            unusedTips.Add(i);
        }

        LoadingSliderValue = 0f;
        BuildVersion = string.Format("Ver.: {0}:{1}:{2}", Application.version, VersionManager.VersionInfo.buildNumber, VersionManager.VersionInfo.buildRevision);

        loadingLocalizedText = LocalizationService.Instance.Get("LOADING_LOAD_TITLE");
        downloadingLocalizedText = LocalizationService.Instance.Get("LOADING_DOWNLOAD_TITLE");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AssetPreloadManager.onDownloadStarted -= OnDownloadStarted;
    }

    void Update()
    {
        if (!IsVisible)
        {
            return;
        }

        // Slider ranges: First 0-0.4 over 2 s, Second 0.4-0.65 by download, Third 0.65-0.85 by
        // preload, Finish 0.85-1 over 1 s.
        switch (CurrentLoadingPart)
        {
            case LoadingParts.None:
                break;
            case LoadingParts.First:
                // After 1 s: (1/2)*0.4 = 0.2.
                float firstStagePercent = ((Time.time - loadingStartTime) / loadingFirstPartTime) * loadingFirstPartEnd; // Part of second progress bar.
                if (firstStagePercent <= loadingFirstPartEnd)
                {
                    LoadingSliderValue = firstStagePercent;
                }
                else
                {
                    LoadingSliderValue = loadingFirstPartEnd;
                    // The bar stays at 0.4 until a download or AssetsDownloaded raises the target,
                    // even if that takes longer than 2 s.
                    if (waitingNextLoadingPart >= LoadingParts.Second)
                    {
                        CurrentLoadingPart = LoadingParts.Second;
                        if (waitingNextLoadingPart == LoadingParts.Second)
                        {
                            // Show download size and prepare hide loading text with trying to hide loading text if it is needed.
                            if (totalSize > 0)
                            {
                                SetDownloadSize(0, totalSize);
                            }
                        }
                    }
                }
                break;
            case LoadingParts.Second:
                // Half downloaded: 0.4 + 0.25*0.5 = 0.525.
                LoadingSliderValue = loadingFirstPartEnd + (loadingSecondPartEnd - loadingFirstPartEnd) * currentDownloadProgress;
                if (waitingNextLoadingPart >= LoadingParts.Third)
                {
                    CurrentLoadingPart = LoadingParts.Third;
                    LoadingSliderValue = loadingSecondPartEnd;

                    // The preload callback runs once, only after the bar has left the second part.
                    if (preloadAssetsCallback != null)
                    {
                        preloadAssetsCallback();
                        preloadAssetsCallback = null;
                    }
                }
                break;
            case LoadingParts.Third:
                // first instances, then assets
                if (instancesToPreload <= 0)
                {
                    if (assetsToPreload <= 0)
                    {
                        float showFastThirdPartProgress = loadingSecondPartEnd + additionalLoadingProgressDuringThirdPart;
                        showFastThirdPartProgress = showFastThirdPartProgress > loadingThirdPartEnd ? loadingThirdPartEnd : showFastThirdPartProgress;
                        LoadingSliderValue = showFastThirdPartProgress;
                    }
                    else
                    {
                        // Extra progress is subtracted from the range and added back, so the total
                        // still ends at 0.85.
                        float preloadAssetsImportance = ((loadingThirdPartEnd - loadingSecondPartEnd) - additionalLoadingProgressDuringThirdPart);
                        // With no extra progress and 10 of 20 assets: 0.65 + 0.2*0.5*0.5 = 0.7.
                        float thirdPartProgress = loadingSecondPartEnd +
                                                            preloadAssetsImportance * Mathf.Clamp01((float)preloadedAssets / assetsToPreload) * 0.5f +
                                                            additionalLoadingProgressDuringThirdPart;

                        thirdPartProgress = thirdPartProgress > loadingThirdPartEnd ? loadingThirdPartEnd : thirdPartProgress;
                        LoadingSliderValue = thirdPartProgress;
                    }
                }
                else
                {
                    float preloadAssetsImportance = ((loadingThirdPartEnd - loadingSecondPartEnd) - additionalLoadingProgressDuringThirdPart);
                    float thirdPartProgress = loadingSecondPartEnd +
                                                        preloadAssetsImportance * 0.5f +
                                                        preloadAssetsImportance * Mathf.Clamp01((float)preloadedInstances / instancesToPreload) * 0.5f +
                                                        additionalLoadingProgressDuringThirdPart;

                    thirdPartProgress = thirdPartProgress > loadingThirdPartEnd ? loadingThirdPartEnd : thirdPartProgress;
                    LoadingSliderValue = thirdPartProgress;
                }
                break;
            case LoadingParts.Finish:
                firstStagePercent = loadingThirdPartEnd +  // Part of second progress bar.
                        (loadingFourthPartEnd - loadingThirdPartEnd) * ((Time.time - loadingFourthPartStartTime) / loadingFourthPartTime);
                // Runs until 1.075, which takes 1.5 s; the slider clamps above 1, so it sits full
                // for the last half second.
                if (firstStagePercent < loadingFourthPartEnd + 0.5f * (loadingFourthPartEnd - loadingThirdPartEnd)) // make bar a bit overloaded to look smooth
                {
                    LoadingSliderValue = firstStagePercent;
                    if (onLoadingFinishStageTick != null)
                        onLoadingFinishStageTick();
                }
                else
                {
                    LoadingSliderValue = 1;
                    // The callback fires once, but onLoadingFinished fires every frame until the
                    // screen is hidden.
                    if (finishedLoadingProgressCallback != null)
                    {
                        finishedLoadingProgressCallback();
                        finishedLoadingProgressCallback = null;
                    }
                    if (onLoadingFinished != null)
                    {
                        onLoadingFinished();
                    }
                }
                break;
        }
    }

    #endregion UnityMethods


    #region PrivateMethods

    void OnPrefabInstancePreloaded()
    {
        preloadedInstances++;
    }

    void OnPreloadInstancesAfterFinishedAssetsLoading(int newInstancesToPreload)
    {
        // One-shot: the count is taken once per Reset or Show, and only then are instance events
        // counted.
        GameResources.onPreloadInstancesAfterFinishedAssetsLoading -= OnPreloadInstancesAfterFinishedAssetsLoading;
        AssetPool.onPrefabInstancePreloaded -= OnPrefabInstancePreloaded;
        AssetPool.onPrefabInstancePreloaded += OnPrefabInstancePreloaded;

        instancesToPreload = newInstancesToPreload;
    }

    void OnAssetPreloaded()
    {
        preloadedAssets++;
    }

    void OnPreloadAssets(int newAssetsToPreload)
    {
        // button and asset pool subscribe to this. so it is need to unsubscribe.
        GameResources.onPreloadAssets -= OnPreloadAssets;
        AssetPool.onAssetPreloaded -= OnAssetPreloaded;
        AssetPool.onAssetPreloaded += OnAssetPreloaded;

        assetsToPreload = newAssetsToPreload;
    }


    void OnDownloadStarted(float size)
    {
        // Zero-size downloads leave the download stage unrequested.
        if (Math.Abs(size) < 0.001)
        {
            return;
        }
        // Only requests the second part when neither the target nor the current part is past it
        // already.
        if ((waitingNextLoadingPart <= LoadingParts.Second) && currentLoadingPart <= LoadingParts.Second)
        {
            waitingNextLoadingPart = LoadingParts.Second;
        }

        totalSize = size;
        currentSize = 0;
        // Not removed first; a second download start before completion adds a second handler.
        AssetPreloadManager.onDownloadProgress += OnDownloadProgress;
    }

    void OnDownloadProgress(float size)
    {
        if (size > 0f)
        {
            SetDownloadSize(size, totalSize);
            // SetDownloadSize runs before currentSize is stored, with the new size passed
            // directly.
            currentSize = size;

            if (!User.LocalUser.TutorialFinished && User.LocalUser.TutorialStage <= UserTutorialStage.Start)
            {
                AnalyticsManager.SendUpdateAssetDownload("Tutorial", AnalyticsActionState.Available);
            }
        }
    }


    IEnumerator TipsCoroutine()
    {
        while (true)
        {
            // Picks without repeats until every tip is shown, then refills; zero tips makes this
            // index an empty list and throws.
            int randomTipIndex = unusedTips[UnityEngine.Random.Range(0, unusedTips.Count)];
            Tip = tips[randomTipIndex];
            unusedTips.Remove(randomTipIndex);
            if (unusedTips.Count == 0)
            {
                for (int i = 0; i < tips.Length; i++)
                {
                    unusedTips.Add(i);
                }
            }

            if (DestroyableSingleton<CameraController>.instance && DestroyableSingleton<CameraController>.instance.Cam)
            {
                // Also hides the camera on each tip change, every 5 s.
                DestroyableSingleton<CameraController>.instance.Cam.enabled = false;
            }
            yield return new WaitForSeconds(5f);
        }
    }

    IEnumerator HideCameraCoroutine()
    {
        // Re-disables every second in case something re-enables the camera during loading.
        while (true)
        {
            if (DestroyableSingleton<CameraController>.instance && DestroyableSingleton<CameraController>.instance.Cam)
            {
                DestroyableSingleton<CameraController>.instance.Cam.enabled = false;
            }
            yield return new WaitForSeconds(1f);
        }
    }
   
    #endregion PrivateMethods
}
