/*
 * Runs the game's start-up as a chain of Unity coroutines, where each step polls until its
 * condition holds and then starts the next one. Enter resets the state and shows the loading
 * screen, creating a local user when the backend is off. The chain then waits for the web config
 * and game availability, localization, login and init data, and the asset pool and user. In bundle
 * mode it downloads, then after the loading screen's callback and any video it preloads. It then
 * optionally fetches tutorial data, waits for invites and news, and switches to the LoadingMenu
 * state.
 */
using Core;
using Core.Enums;
using Core.InitData;
using ZenleRix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 	The global game state for the game initialization.
/// </summary>
public class InitializingState : GameState
{
    /// <summary>
    /// Public and static, so other code can read it: it is false from Enter until the loading
    /// screen has been shown in this run.
    /// </summary>
    public static bool IsCommonLoaded = false;
    private bool isGameAvailable = false;
    public InitializingState() { }

    public override void Enter()
    {
        base.Enter();

        IsCommonLoaded = false;

        GUIBuildDeckBuilderMenu.selectedAttackDeck = 0;
        GUIBuildDeckBuilderMenu.selectedDefenceDeck = 0;

        StartCoroutine(LoadCommon_Coroutine());
    }

    /// <summary>
    /// Builds a complete user in memory and makes it the backend user, which also releases the User
    /// wait in LoadAssets_Coroutine. It then runs the login-time setup that InitDataManager and the
    /// user would otherwise get from the backend.
    /// </summary>
    private void CreateOfflineUser()
    {
        // create the local user
        User user = new User();
        user.Cards = new Dictionary<string, UserGameCard>();
        user.DefendSettings = new UserDefendSettings();
        user.AttackSettings0 = null;
        user.AttackSettings1 = null;
        user.AttackSettings2 = null;
        user.AttackSettings3 = null;
        user.AttackSettings4 = null;
        // Every chest slot, empty.
        user.Chests = new List<UserChest>(new UserChest[ChestInitData.maxChestCount]);
        user.LastItemBuyTimes = new Dictionary<string, string>();
        user.ChestGoblins = new List<UserGoblinChestWorker>();
        user.Inventory = new UserInventory();
        user.Name = "Player";
        user.UserId = System.Guid.NewGuid().ToString();
        user.Level = 1;
        // Offline there is no tutorial data to play: the player starts at the base.
        user.TutorialFinished = true;
        // The same timestamp is reused below as the egg's createDate, so both values match
        // exactly.
        user.LastStarChestOpenDate = System.DateTime.UtcNow.ToISOString();
        // The first guardian, an egg.
        user.Dragons = new Dictionary<DragonCategory, UserDragon> { { DragonCategory.Red, new UserDragon { codeName = InitDataManager.instance.Dragons[0].entityCodeName, createDate = user.LastStarChestOpenDate } } };

        DummyDataManager.GenerateUserCardBook(user);

        // Each iteration loads the attacker settings again and clears HeroId, so every attack slot
        // starts with no hero selected.
        for (int i = 0; i < user.AttackSettings.Length; ++i)
        {
            UserAttackSettings attackSettings = UserAttackSettings.FromPlayerAttackSettings(DummyDataManager.LoadAttackerPlayerSettings());
            attackSettings.HeroId = string.Empty;
            // The first slot is AttackSettings0, which the array's getter reads.
            if (i == 0) user.AttackSettings0 = attackSettings; else user.AttackSettings[i] = attackSettings;
        }

        // Replaces the empty UserDefendSettings assigned above with the loaded defender settings.
        user.DefendSettings = UserDefendSettings.FromPlayerDefendSettings(DummyDataManager.LoadDefenderPlayerSettings());

        BackendServices.instance.User = user;

        // What a login and the user's load do online: the init data from memory (rarities per
        // arena, linked cards), the hero from the campaign stage and the FTUE events.
        InitDataManager.instance.downloadFromBackend = false;
        InitDataManager.instance.OnLoginSuccess();
        user.OnLoadedFromDB();
        FTUEEventsManager.instance.Init();
    }

    /// <summary>
    /// If the loading screen is missing, GUICommon is loaded additively and the coroutine yields
    /// one frame. An additive LoadScene only completes on the next frame, so LoadingScreen.instance
    /// can be read only after that yield.
    /// </summary>
    private IEnumerator LoadCommon_Coroutine()
    {
        // Start loading screen at the first place. Logo and progress bar should appear as fast as possible.
        if (LoadingScreen.instance != null)
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadingScreen.Show");
            LoadingScreen.instance.Show();
            GameFlowAnalyser.RegisterEndFlowPoint("LoadingScreen.Show");
        }
        else
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadScene GUICommon");

            if (GUICommon.instance == null)
            {
                SceneManager.LoadScene("GUICommon", LoadSceneMode.Additive);
            }

            GameFlowAnalyser.RegisterEndFlowPoint("LoadScene GUICommon");
            yield return null;

            GameFlowAnalyser.RegisterFlowPoint("LoadingScreen.Show");
            LoadingScreen.instance.Show();
            GameFlowAnalyser.RegisterEndFlowPoint("LoadingScreen.Show");
        }

        IsCommonLoaded = true;

        // check if backend is enabled
        if (!BackendServices.instance.IsEnabled && BackendServices.instance.User == null)
        {
            // create the local user
            CreateOfflineUser();
        }

        StartCoroutine(CheckWebGameConfig());
    }

    /// <summary>
    /// Reuses one WaitForSeconds instance for every 0.1 s poll. Neither loop has a timeout:
    /// start-up stays here until config data exists and reports the game as available.
    /// </summary>
    IEnumerator CheckWebGameConfig()
    {
        GameFlowAnalyser.RegisterFlowPoint("Wait for CheckWebGameConfig");
        var wait = new WaitForSeconds(0.1f);

        while (GameWebConfig.instance.Data == null)
        {
            yield return wait;
        }
        
        // Called once. Any repeats come from the popup callback, while the loop below only watches
        // the flag.
        CheckGameAvailability();

        while (!GameWebConfig.instance.Data.isGameAvailable)
        {
            yield return wait;
        }

        StartCoroutine(CheckLocalization());
        GameFlowAnalyser.RegisterEndFlowPoint("Wait for CheckWebGameConfig");
    }

    /// <summary>
    /// When the game is unavailable, this shows the ServerOverload popup. Its action asks
    /// GameWebConfig to check again and then calls this method again, ignoring the isAvailable
    /// argument and rereading Data. The popup therefore keeps returning until the flag is true.
    /// </summary>
    private void CheckGameAvailability()
    {
        if (!GameWebConfig.instance.Data.isGameAvailable)
        {
            PopupWindow.instance.ShowPopup(PopupCase.ServerOverload, () =>
            {
                GameWebConfig.instance.CheckGameAvailability(isAvailable => CheckGameAvailability());
            }, null, null, true);

            return;
        }
    }

    IEnumerator CheckLocalization()
    {
        var wait = new WaitForSeconds(0.1f);

        while (!LocalizationManager.instance.IsLocDownloaded)
        {
            yield return wait;
        }
        StartCoroutine(DownloadInitData_Coroutine());
    }

    /// <summary>
    /// Login and init-data waits apply only with the backend enabled. The init-data wait is also
    /// skipped while downloadFromBackend is false, as CreateOfflineUser sets it.
    /// </summary>
    IEnumerator DownloadInitData_Coroutine()
    {

        if (BackendServices.instance.IsEnabled)
        {
            // wait for the user login
            while (!BackendServices.instance.IsLoggedIn)
            {
                yield return null;
            }

            // wait for the init data download
            while (InitDataManager.instance.downloadFromBackend && !InitDataManager.instance.IsInitDataDownloaded)
            {
                yield return null;
            }
        }

        // This is for initial invitee count.
        FriendsManager.instance.GSGetInvites();

        // Waiting on the nested coroutine keeps this coroutine alive until LoadAssets_Coroutine
        // has returned. Later steps continue through callbacks.
        yield return StartCoroutine(LoadAssets_Coroutine());
    }


    /// <summary>
    /// In bundle mode, this gathers a download-only list and hands it to PreloadBatch, and its
    /// callback carries the chain on. Without bundles, the download and preload steps are skipped
    /// and OnAssetsPreloaded is called directly.
    /// </summary>
    IEnumerator LoadAssets_Coroutine()
    {
        // wait for asset pool init
        while (!AssetPool.IsReady)
        {
            yield return null;
        }

        // Wait for the InitDataManager to be finished with filling data into all databases.
        while (BackendServices.instance.User == null)
        {
            yield return null;
        }

        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {

            {//With download 
                List<AssetPreloadData> preloadData = new List<AssetPreloadData>();

                preloadData.AddRange(AssetPreloadManager.instance.GetInitializingAssets(BundlePreloadType.OnlyDownload));
                preloadData.AddRange(AssetPreloadManager.instance.GetInitializingScenesToDownload());

                // A user past stage 0 gets all build assets. At stage 0 it gets only the assets of
                // the first campaign level.
                if (BackendServices.instance.User.TutorialStage > 0)
                {
                    preloadData.AddRange(AssetPreloadManager.instance.GetAllBuildAssets(BundlePreloadType.OnlyDownload));
                }
                else
                {
                    // The campaign asset list arrives through a callback. This flag keeps the
                    // coroutine polling once per frame until the list has been appended.
                    bool isNotReady = true;
                    AssetPreloadManager.instance.GetAllCampaignLevelAssets("CampaignAttack1", BundlePreloadType.OnlyDownload,
                    (List<AssetPreloadData> list) =>
                    {
                        preloadData.AddRange(list);
                        isNotReady = false;
                    });

                    while (isNotReady)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                // Analytics
                if ((int)BackendServices.instance.User.TutorialStage <= 1 &&
                    PlayerPrefsManager.GetInt("AssetDownloadedForTutorial", 0) == 0)
                {
                    AnalyticsManager.ClearAnalyticsEventInstance();
                    AnalyticsManager.SendUpdateAssetDownload("Tutorial", AnalyticsActionState.Started);
                }

                AssetPreloadManager.instance.PreloadBatch(preloadData.ToArray(), CallLoadingScreenAssetsDownloadedForTutorial);
            }

        }
        else
        {
            LoadingScreen.instance.AllAssetsAndInstancesAreLoaded();
            OnAssetsPreloaded();
        }
    }

    /// <summary>
    /// The next step, OnAssetsDownloaded, runs when the loading screen invokes the callback passed
    /// here.
    /// </summary>
    private void CallLoadingScreenAssetsDownloadedForTutorial()
    {
        LoadingScreen.instance.AssetsDownloaded(OnAssetsDownloaded);

        // This repeats the Started condition and then sets the key. For example, on a first run at
        // stage 0 with the key at 0, both Started and Finished fire and the key becomes 1, so
        // later runs send neither event.
        if ((int)BackendServices.instance.User.TutorialStage <= 1 &&
            PlayerPrefsManager.GetInt("AssetDownloadedForTutorial", 0) == 0)
        {
            AnalyticsManager.SendUpdateAssetDownload("Tutorial", AnalyticsActionState.Finished);
            com.adjust.sdk.Adjust.OnDownloadComplete();
            PlayerPrefsManager.SetInt("AssetDownloadedForTutorial", 1);
            PlayerPrefsManager.Save();
        }
    }

    void OnAssetsDownloaded()
    {
        StartCoroutine(PreloadAssets_Coroutine());
    }

    /// <summary>
    /// Waits until no video is visible and the current one has finished. It then preloads the
    /// initializing assets, plus the build assets for users past stage 0, and continues in
    /// OnAssetsPreloaded.
    /// </summary>
    IEnumerator PreloadAssets_Coroutine()
    {
        //delay start if there are still videos playing
        while (GUICommon.instance.videoController.IsAnyVideoVisible || !GUICommon.instance.videoController.IsVideoFinished)
        {
            yield return null;
        }

        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            List<AssetPreloadData> list = new List<AssetPreloadData>();

            list.AddRange(AssetPreloadManager.instance.GetInitializingAssets(BundlePreloadType.DownloadAndPreload));

            if (BackendServices.instance.User.TutorialStage > 0)
            {
                list.AddRange(AssetPreloadManager.instance.GetInitializingBuildAssets(BundlePreloadType.DownloadAndPreload));
            }

            AssetPreloadManager.instance.PreloadBatch(list.ToArray(), OnAssetsPreloaded);
        }
    }

    /// <summary>
    /// DownloadAllBundles is started but not waited on. The tutorial fetch continues to
    /// WaitForFriendsInvites on both success and failure, so a failed fetch does not stop start-up.
    /// The offline user has TutorialFinished set and skips the fetch.
    /// </summary>
    private void OnAssetsPreloaded()
    {
        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            BundleSupplier.instance.DownloadAllBundles();
        }

        if (!User.LocalUser.TutorialFinished)
        {
            BackendServices.instance.GetTutorialDataFromWWW(
            (Assets.Scripts.Utilities.Tutorial2.TutorialData data) =>
            {
                Assets.Scripts.Utilities.Tutorial2.TutorialManager.instance.LoadFrom(data);
                StartCoroutine(WaitForFriendsInvites());
            },
             () =>
             {
                 // Hata kodlari burya dustu
                 StartCoroutine(WaitForFriendsInvites());
             });
        }
        else
        {
            StartCoroutine(WaitForFriendsInvites());
        }

    }

    IEnumerator WaitForFriendsInvites()
    {
        var wait = new WaitForSeconds(0.1f);

        // The menu opens only after both friend invites and news have arrived (offline, none
        // come); this has no timeout.
        while (BackendServices.instance.IsEnabled && (!FriendsManager.instance.HasReceivedFriendsInvites || !NewsManager.instance.IsNewsReloaded))
        {
            yield return wait;
        }

        // The chain ends here. No other step in this class changes the game state.
        GameStateManager.GoToState(GameStateType.LoadingMenu);
    }

    public override void Exit()
    {
        base.Exit();
        // realtimeSinceStartup counts from application start, not from Enter, so the reported time
        // includes everything before this state.
        AnalyticsManager.SendCapturedTime(UnityEngine.Time.realtimeSinceStartup, "Initialisation");
    }
}
