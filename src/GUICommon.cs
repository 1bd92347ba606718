/*
 * Persistent singleton that holds the shared canvas, camera and popup references and coordinates a
 * few cross-screen tasks. On Awake it resolves the canvas, routes full-screen clicks to the chest
 * group, and starts coroutines that wait for the local user, the FTUE manager and the asset pool
 * before spawning tutorial prefabs under itself. Start waits for the web config and may show the
 * outdated-app popup. Paired methods save camera state and later restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Tutorial2;
using UnityEngine;

public class GUICommon : PersistentSingleton<GUICommon> {

    /// <summary>
    /// Shows the key with a "_FAIL" suffix in red, so "BUY" appears as "BUY_FAIL"; the success
    /// variant below does the same with "_SUCCESS" in green.
    /// </summary>
    public static void OnRequestGenericFail(string key) {
        FloatingText.instance.Show(key + "_" + "FAIL", Color.red);
    }

    public static void OnRequestGenericSuccess(string key) {
        FloatingText.instance.Show(key + "_" + "SUCCESS", Color.green);
    }

    public Action<GUIBasePopupWindow> onPopupShow;
    public Action<GUIBasePopupWindow> onPopupHide;

    public Canvas          canvas;
    public GUIChestSlotManager chestSlotManager;
    public RectTransform   playerHUDSlotCommon;
    public RectTransform   playerHUDSlotChest;

    public LoadingScreen LoadingScreen;
    public PopupWindow PopupWindow;

    public Shader            defaultUIShader;
    public Shader            defaultUIClippingRectShader;
    public UIPro.InteractableElement fullScreenButton;

    public GUICommonMaintenanceInfo maintenanceInfo;
    public TapTextContext tapTextContext;

    /// <summary>
    /// Filled in Awake from the canvas and never serialized, so it is only valid after Awake has
    /// run.
    /// </summary>
    [NonSerialized, HideInInspector]
    public RectTransform canvasRT;

    public GUICommonSplashesController splashesController;
    public GUICommonVideoController    videoController;
    public GUICommonChestOpeningSummary chestOpeningSummary;
    public GUICommonChestOpeningCardInfo chestOpeningCardInfo;
    public GUICommonHeroSelection heroSelectionUI;

    [Header("Pop-ups")] public GUICommonUnderAttackPopup underAttackPopup;
    public GUICommonSocialUnableToConnectToGC socialUnableToConnectGCPopup;
    public GUICommonSocialWarningPopup socialWarningPopup;
    public GUICommonChooseYourNamePopup chooseYourNamePopup;
    public GUICommonTargetPlayerHasNoChest targetHasNoChestPopup;
    public GUICommonShieldWarning shieldWarningPopup;
    public GUICommonCantStartBattle cantStartBattle;
    public GUICommonAppOutdated appOutdated;
    public GUICommonBannedPopup bannedPopup;
    public GUICommonRateUsPopup rateUsPopup;

    /// <summary>
    /// Static, so it outlives this instance and any scene reload; once true, later loads look for
    /// existing tutorial objects before spawning new ones.
    /// </summary>
    private static bool wereEverLoadedTutorialObjects = false;
    private TutorialTutor3DObjectController tutor3DObject = null;

    private AssetList assetList;
    private SpriteAtlas spriteAtlas;

    /// <summary>
    /// Looks up the component on first access and caches it; if the component is absent, the lookup
    /// repeats on every access and null is returned.
    /// </summary>
    public AssetList AssetList {
        get {
            if (assetList == null) {
                assetList = GetComponent<AssetList>();
            }
            return assetList;
        }
    }

    public SpriteAtlas SpriteAtlas {
        get {
            if (spriteAtlas == null) {
                spriteAtlas = GetComponent<SpriteAtlas>();
            }
            return spriteAtlas;
        }
    }

    /// <summary>
    /// Assigned only when LoadTutorialObjects instantiates the tutor prefab, so it stays null until
    /// then and is not set from an instance already found in the scene.
    /// </summary>
    public TutorialTutor3DObjectController Tutor3DObject { get { return tutor3DObject; } }

    private CameraClearFlags oldClearFlags;

    /// <summary>
    /// Must be paired with RevertCameraClearFlags; calling this twice in a row saves Nothing as the
    /// old value, so the revert would leave the camera uncleared.
    /// </summary>
    public void ChangeCameraClearFlagsToDontClear() {
        oldClearFlags          = canvas.worldCamera.clearFlags;
        canvas.worldCamera.clearFlags = CameraClearFlags.Nothing;
    }

    public void RevertCameraClearFlags() {
        canvas.worldCamera.clearFlags = oldClearFlags;
    }

    public Camera GetCamera() {
        return canvas.worldCamera;
    }

    /// <summary>
    /// Runs two coroutines in sequence: it continues only if the tutorial or some FTUE event is
    /// unfinished, then waits until assets can be loaded. The canvases (found by tag) and the tutor
    /// controller (found by type) are each instantiated under this object unless an earlier load
    /// created one that still exists.
    /// </summary>
    public void LoadTutorialObjects() {
        StartCoroutine(CheckIsTutorialFinished(delegate {
            StartCoroutine(WaitForAbleToLoadAsset(delegate {
                GameObject tutorialCanvases = null;
                if (wereEverLoadedTutorialObjects) {
                    tutorialCanvases = GameObject.FindGameObjectWithTag("TutorialCanvases");
                }
                if (!wereEverLoadedTutorialObjects || tutorialCanvases == null) {
                    var tutorialCanvasesObject = AssetPool.LoadPrefabInstance("TutorialCanvases", AssetType.TutorialPrefabs, new Vector3(682.5f, 1384, 0), Quaternion.identity);
                    tutorialCanvasesObject.transform.SetParent(this.gameObject.transform);
                }

                TutorialTutor3DObjectController tutorialTutor3DObjectController = null;
                if (wereEverLoadedTutorialObjects) {
                    tutorialTutor3DObjectController = FindObjectOfType<TutorialTutor3DObjectController>();
                }
                if (!wereEverLoadedTutorialObjects || tutorialTutor3DObjectController == null) {
                    var tutor3DObject = AssetPool.LoadPrefabInstance("Tutor3D", AssetType.TutorialPrefabs, new Vector3(3000, 0, 0), Quaternion.identity);
                    tutor3DObject.transform.SetParent(this.gameObject.transform);
                    this.tutor3DObject = tutor3DObject.GetComponent<TutorialTutor3DObjectController>();
                }

                wereEverLoadedTutorialObjects = true;
            }));
        }));
    }

    /// <summary>
    /// Finds the objects by tag and type rather than through fields; the static loaded flag stays
    /// true, so a later LoadTutorialObjects searches, finds nothing and instantiates both again.
    /// </summary>
    public void DestroyTutorialObjects() {
        var tutorialCanvas = GameObject.FindGameObjectWithTag("TutorialCanvases");
        var tutorialTutor3DObjectController = FindObjectOfType<TutorialTutor3DObjectController>();
        if (tutorialCanvas) {
            Destroy(tutorialCanvas.gameObject);
        }
        if (tutorialTutor3DObjectController) {
            // Will destroy both Object and Tutor3DController
            Destroy(tutorialTutor3DObjectController.gameObject);
        }
    }

    bool isSetRenderToTexture = false;
    float startingFov;
    Vector3 startingPosition;
    Quaternion startingRotation;

    /// <summary>
    /// Shows the chest group and points its camera at the victory panel's render texture, saving
    /// field of view, local position and rotation first for the revert. Repeated calls before a
    /// revert do nothing, so the saved values are never overwritten by the fixed framing applied
    /// here.
    /// </summary>
    public void SetChestToVictoryScreenTexture() {
        if (GUIGameplay.instance == null) {
            Debug.LogError("GUIGameplay.instance is null!");
            return;
        }
        if (GUIGameplay.instance.victoryPanel.campaignPanel.chestRenderTexture == null) {
            Debug.LogError("GUIGameplay.instance.victoryPanel.campaignPanel.chestRenderTexture is null in SetchestVictoryScreenTexture!");
            return;
        }

        if (GUIGameplay.instance != null && !isSetRenderToTexture) {
            var camera = ChestAndHeroHall.instance.chestGroup.chestCamera.Camera;
            ChestAndHeroHall.instance.chestGroup.gameObject.SetActive(true);
            ChestAndHeroHall.instance.chestGroup.chest.Show();
            ChestAndHeroHall.instance.chestGroup.chestCamera.Enabled = true;

            camera.targetTexture = GUIGameplay.instance.victoryPanel.campaignPanel.chestRenderTexture;
            startingFov = camera.fieldOfView;
            startingPosition = camera.transform.localPosition;
            startingRotation = camera.transform.localRotation;
            camera.fieldOfView = 37;
            camera.transform.localPosition = new Vector3(85, 441, -459);
            camera.transform.rotation = Quaternion.Euler(new Vector3(32f, 350, 0));

            isSetRenderToTexture = true;
        }
    }

    /// <summary>
    /// Does nothing unless the setup above ran; otherwise it restores the saved camera values,
    /// detaches the render texture and hides and disables the chest group.
    /// </summary>
    public void RevertChestToVictoryScreenTexture() {
        if (isSetRenderToTexture) {
            var camera = ChestAndHeroHall.instance.chestGroup.chestCamera.Camera;

            camera.fieldOfView = startingFov;
            camera.transform.localPosition = startingPosition;
            camera.transform.rotation = startingRotation;
            camera.targetTexture = null;
            ChestAndHeroHall.instance.chestGroup.gameObject.SetActive(false);
            ChestAndHeroHall.instance.chestGroup.chest.Hide();
            ChestAndHeroHall.instance.chestGroup.chestCamera.Enabled = false;

            isSetRenderToTexture = false;
        }
    }

    public void OnApplicationRestart() {
        chestOpeningCardInfo.OnCardHide();
        chestOpeningSummary.Hide();
    }

    /// <summary>
    /// base.Awake runs first. Without an assigned canvas, the first child Canvas is used, and
    /// canvasRT depends on that result; the click handler is removed in OnDestroy, and the tutorial
    /// load only starts here, finishing in later frames.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        if (!canvas) {
            Debug.LogWarning(string.Format("'{0}' canvas not set. Searching for canvas... . Try to set canvas manually, to avoid searching process.", gameObject.name));
            canvas = GetComponentInChildren<Canvas>();
        }
        canvasRT = canvas.GetComponent<RectTransform>();

        fullScreenButton.eventPointerClick += OnFullScreenButtonClicked;

        LoadTutorialObjects();
    }

    protected override void OnDestroy() {
        fullScreenButton.eventPointerClick -= OnFullScreenButtonClicked;
    }

    // Use this for initialization
    private IEnumerator Start() {
        // Polls the web config every half second with one reused WaitForSeconds; once it exists,
        // an old or blocked version shows the outdated-app popup, while an unavailable game is
        // only logged.
        var wfs = new WaitForSeconds(0.5f);
        if (GameWebConfig.instance.Data == null) {
            Debug.LogWarning("GUICommon GameWebConfig.instance.Data == null");
        }
        while (GameWebConfig.instance.Data == null) { // Wait for config data
            yield return wfs;
        }

        if (GameWebConfig.instance.Data.IsOldVersion || GameWebConfig.instance.Data.IsBlockedVersion) {
            appOutdated.Show();
        }

        if (!GameWebConfig.instance.Data.isGameAvailable) {
            Debug.LogWarning("Game is not available due to server overload!");
        }
    }

    /// <summary>
    /// Forwards full-screen clicks to the chest group only while the chest is visible; other clicks
    /// are ignored.
    /// </summary>
    private void OnFullScreenButtonClicked(UnityEngine.EventSystems.PointerEventData data, bool isMainPointer) {
        if (ChestAndHeroHall.instance.chestGroup.chest.IsVisible) {
            ChestAndHeroHall.instance.chestGroup.OnScreenClicked();
        }
    }

    /// <summary>
    /// Checks once per frame until the asset pool and its supplier exist, and, when assets come
    /// from bundles, until the bundle supplier exists and reports ready; a null callback is
    /// skipped.
    /// </summary>
    private IEnumerator WaitForAbleToLoadAsset(Action callback) {
        while (PersistentSingleton<AssetPool>.instance == null) {
            yield return null;
        }

        while (AssetPool.Supplier == null) {
            yield return null;
        }

        if (PersistentSingleton<AssetPool>.instance.SupplyType == AssetSupplyType.Bundles) {
            while (PersistentSingleton<BundleSupplier>.instance == null) {
                yield return null;
            }

            while (!PersistentSingleton<BundleSupplier>.instance.IsReady) {
                yield return null;
            }
        }

        if (callback != null) {
            callback();
        }
    }

    /// <summary>
    /// Checks once per frame until the local user and an initialized FTUE manager exist. The
    /// callback runs when the tutorial is not finished or any FTUE event is still open; otherwise
    /// the coroutine ends without calling it.
    /// </summary>
    IEnumerator CheckIsTutorialFinished(Action onTutorialNotFinishedCallback) {
        while (User.LocalUser == null) {
            yield return null;
        }
        while (PersistentSingleton<FTUEEventsManager>.instance == null ||
               !PersistentSingleton<FTUEEventsManager>.instance.IsInit) {
            yield return null;
        }
        if (!User.LocalUser.TutorialFinished || PersistentSingleton<FTUEEventsManager>.instance.DoHaveAnyNotFinishedEvent) {
            onTutorialNotFinishedCallback();
        }
    }
}
