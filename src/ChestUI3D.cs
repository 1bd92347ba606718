/*
 * Drives a 3D card chest. Initialize preloads and instantiates the skin prefab, wires its animator
 * events back here, attaches the count display and places both cameras from the skin's card VFX
 * root. Those events move State through Closed, Opening, Opened, Closing and back to Closed, each
 * only from the expected prior state, and every change is raised through onStateChanged. TryOpen
 * plays the open animation, sound, shake and a delayed effect, and SkipOpeningAnimation jumps both
 * animators near their end. Thunder coroutines compare their own index with activeThunderIndex, so
 * a newer card ends an older effect.
 */
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using ZenleRix;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// コレクションリスト勇者展など個別処理を必要とする場合、以下の処理を使用しない場合があります。
/// 可能であれば直接このクラスを使用せずChestGroupを使用してください。
/// </summary>
public class ChestUI3D : MonoBehaviour
{
    [SerializeField]
    private ChestUI3DNumberCollection numberCollection;

    [SerializeField]
    private Chest3DOpenEffectHelper ChestOpenEffect;

    [SerializeField]
    private ParticleSystem ThunderParticleSystem;

    [SerializeField]
    private ParticleSystem ThunderPartParticleSystem;

    [SerializeField]
    private Transform[] ThunderPartLocations;

    // CardVFXCamera・・・カード演出を撮影します。
    public Camera cardVFXCamera;
    // ChestCamera・・・宝箱を撮影します。
    public ChestCamera chestCamera;
    public float chestCameraDistanceFromCard;

    /// <summary>
    /// Raised with the previous and the new state, only when State actually changes; Initialize
    /// clears all subscribers.
    /// </summary>
    public event Action<ChestState, ChestState> onStateChanged;

    public ChestState State {
        get {
            return state;
        }

        // Setting the same value does nothing, so assigning Closed while already Closed notifies
        // nobody. Otherwise the field is updated before handlers run, so they read the new State.
        set {
            if (state != value) {
                ChestState previousState = state;
                state = value;
                if(onStateChanged != null)
                {
                    onStateChanged(previousState, value);
                }
            }
        }
    }

    /// <summary>
    /// Uses activeSelf, not activeInHierarchy, so a chest under an inactive parent still counts as
    /// visible and keeps the tap-text watcher running.
    /// </summary>
    public bool IsVisible { get { return gameObject != null && gameObject.activeSelf; } }

    /// <summary>
    /// Load中はnull
    /// </summary>
    public UserChestSkin Skin { get; private set; }

    private ChestState state;
    /// <summary>
    /// Set while a skip is in progress so repeated skip taps during one opening are ignored;
    /// cleared when the card finishes leaving the chest.
    /// </summary>
    private bool isSkipping;
    /// <summary>
    /// Time.time of the last card activity; the tap prompt appears once Time.time passes this by
    /// showTapTextInterval.
    /// </summary>
    private float lastCardTime;

    private IEnumerator checkingTapTextTime;
    private IEnumerator thunderEffectCoroutine;

    private Rarity currentCardRarirty;

    const float showTapTextInterval = 5.0f;

    /// <summary>
    /// Index of the card whose thunder effect may keep running. Initialize sets it to -1, so the
    /// first OnCardDeck makes it 0, which PlayDelayedThunderEffect treats as the first thunder.
    /// </summary>
    int activeThunderIndex;

    // 突破演出用の表示差し替えシェーダー
    [SerializeField]
    Shader chestOpenSceneShader;
    /// <summary>
    /// Shader the skin's main renderer had when loaded, restored in OnDisable after the swap to
    /// chestOpenSceneShader.
    /// </summary>
    Shader originalShader;

    /// <summary>
    /// Returns without loading if chestInitData is null. The skin is loaded inside the preload
    /// callback, so initDone runs only after LoadSkin has finished.
    /// </summary>
    public void Initialize(Transform chestSkinRoot, ChestInitData chestInitData, Action initDone = null)
    {
        if (chestInitData == null)
        {
            Debug.LogError("Null chestInitData");
            return;
        }

        currentCardRarirty = chestInitData.chestRarity;

        // Drops listeners from an earlier use before the reset below, so they are not told about
        // this chest's new state.
        onStateChanged = null;

        // state setter
        State = ChestState.Closed;

        PreloadSkin(chestInitData, () =>
        {
            LoadSkin(chestSkinRoot, chestInitData);

            if (initDone != null)
            {
                initDone();
            }
        });

        activeThunderIndex = -1;
    }

    /// <summary>
    /// Does nothing while the number collection or the skin is missing, for example while the skin
    /// is still loading.
    /// </summary>
    public void TryAttachNumber()
    {
        if (numberCollection && Skin)
        {
            numberCollection.AttachNumber(Skin.rendererSettings.numberRoot);
        }
    }

    /// <summary>
    /// The shown count is set before the Close animation starts.
    /// </summary>
    public void Close(int actualCardNb)
    {
        SetCounterRealNumber(actualCardNb);
        Skin.animator.Play("Close");
    }

    /// <summary>
    /// Advancing the index makes a running thunder loop for the previous card fail its index check
    /// and exit.
    /// </summary>
    public void OnCardDeck()
    {
        activeThunderIndex++;
    }

    /// <summary>
    /// Without a skin, nothing plays. Playing Open at normalized time 0 restarts the clip even if
    /// it was already running.
    /// </summary>
    public void TryOpen()
    {
        if (Skin == null)
        {
            return;
        }
        Skin.animator.Play("Open", 0, 0.0f);

        // SE
        Singleton<AudioPool>.instance.PlayEvent(GlobalAudioContainer.instance.chestOpen, chestCamera.Camera.transform, float.PositiveInfinity, false);

        // VFX
        StartCoroutine(PlayDelayedOpenEffect());

        // カメラ揺れ
        if (chestCamera)
        {
            chestCamera.CameraShake(3f, 1f);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // The stored coroutine keeps repeated Show calls from starting a second tap-text watcher.
        if (checkingTapTextTime == null)
        {
            lastCardTime = Time.time;
            StartCoroutine(checkingTapTextTime = CheckingTapTextTime());
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reapplies the scene shader when the chest is re-enabled, pairing with OnDisable, which
    /// restores the original shader.
    /// </summary>
    private void OnEnable()
    {
        if (Skin != null && chestOpenSceneShader != null) Skin.SetShader(chestOpenSceneShader);
    }

    public void SetCounterRealNumber(int counter)
    {
        numberCollection.SetNumber(counter);
    }

    /// <summary>
    /// Acts only during Opening and once per opening: it stops thunder, shows the card numbers as
    /// the half-turn event would, then jumps the chest and open-effect animations.
    /// </summary>
    public void SkipOpeningAnimation()
    {
        // スキップ効かない文は明示的に省きます
        if (state != ChestState.Opening || isSkipping)
        {
            return;
        }

        isSkipping = true;

        StopThunderEffect();
        OnCardHalfRotation();

        var chestEffectState = ChestOpenEffect.animator.GetCurrentAnimatorStateInfo(0);
        var chestState = Skin.animator.GetCurrentAnimatorStateInfo(0);

        // Jumps near the end of the current chest state. The offset is subtracted from the clip
        // length in seconds and converted to normalized time, so a 2.0 s clip gives 0.85.
        Skin.animator.Play(chestState.shortNameHash, 0, (chestState.length - 0.3f) / chestState.length);
        // Normalized time 1.0 puts the open effect at its last frame.
        ChestOpenEffect.animator.Play("ChestOpenEffect", 0, 1.0f);
    }

    /// <summary>
    /// Returns the count text to its container and destroys the skin instance; clearing Skin makes
    /// the next LoadSkin instantiate a new one.
    /// </summary>
    internal void Uninitialize()
    {
        if (numberCollection)
        {
            numberCollection.DettachNumber();
        }
        if (Skin && Skin.gameObject)
        {
            Destroy(Skin.gameObject);
        }
        Skin = null;
    }

    void PreloadSkin(ChestInitData chestInitData, Action preloadDoneCallback)
    {
        if (chestInitData == null)
        {
            this.LogError("ChestInitData is null");
        }
        AssetPool.Preload<GameObject>(new[] { new AssetKey(chestInitData.chestSkinName, AssetType.SkinPrefab) }, preloadDoneCallback, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
    }

    /// <summary>
    /// Reuses the current Skin if one exists, otherwise instantiates the prefab at this object's
    /// position. The event handler is fetched or added on the animator's GameObject so animation
    /// events reach the callbacks below.
    /// </summary>
    private void LoadSkin(Transform parent, ChestInitData chestInitData)
    {
        if (Skin == null)
        {
            Skin = AssetPool.LoadPrefabInstance<UserChestSkin>(chestInitData.chestSkinName, transform.position, Quaternion.identity, false);
        }

        if (Skin == null)
        {
            this.LogError("Skin is null");
            return;
        }

        ChestUI3DAnimatiorEventHandler eventHandler = Skin.animator.gameObject.GetComponent<ChestUI3DAnimatiorEventHandler>();

        if (eventHandler == null)
        {
            eventHandler = Skin.animator.gameObject.AddComponent<ChestUI3DAnimatiorEventHandler>();
        }

        eventHandler.Init(
            this,
            OnCardOutOfChestStart,
            OnCardOutOfChestEnd,
            OnCardOutOfScreenStart,
            OnCardOutOfScreenEnd,
            OnCardHalfRotation);

        // Parenting under chestSkinRoot and resetting locals puts the skin at the root's origin.
        Skin.transform.parent = parent;
        Skin.transform.ResetLocals();
        Skin.animator.runtimeAnimatorController = Skin.animationSettings.chestWithRewardController;

        Skin.transform.SetLayer(gameObject.layer);

        Skin.shield.SetActive(false);
        Skin.clickMePointer.SetActive(false);

        // tap textはTapTextContextにより別処理となっている。

        // attach number to skin
        numberCollection.AttachNumber(Skin.rendererSettings.numberRoot);

        // Restarts the idle timer so the tap prompt does not appear right after loading.
        lastCardTime = Time.time;

        // Captured before the swap below; taken afterwards, OnDisable would restore the scene
        // shader instead.
        originalShader = Skin.rendererSettings.mainRenderer.material.shader;

        if(chestOpenSceneShader != null) Skin.SetShader(chestOpenSceneShader);

        // Applying Skin.cardVFXRoot for VFX Position

        cardVFXCamera.transform.position = Skin.rendererSettings.cardVFXRoot.position
            + (-Skin.rendererSettings.cardVFXRoot.forward * 1500.0f);
        // The card VFX camera sits 1500 units behind cardVFXRoot along its forward axis and faces
        // the same way.
        cardVFXCamera.transform.rotation = Skin.rendererSettings.cardVFXRoot.rotation;

        // The chest camera uses the same offset with chestCameraDistanceFromCard; a distance of 10
        // places it 10 units behind the root.
        chestCamera.Initialize(Skin.rendererSettings.cardVFXRoot.position + (-Skin.rendererSettings.cardVFXRoot.forward * chestCameraDistanceFromCard), Skin.rendererSettings.cardVFXRoot.rotation);
        chestCamera.ResetPositionAndRotationToDefault();
    }

    /// <summary>
    /// After a 0.2 s wait, plays the effect for the selected card's rarity only if the chest has
    /// reached Opening by then, then plays the card sound 0.5 s later.
    /// </summary>
    IEnumerator PlayDelayedOpenEffect()
    {
        yield return new WaitForSeconds(0.2f * Time.timeScale);

        if (state == ChestState.Opening)
        {
            ChestOpenEffect.Play(ChestAndHeroHall.instance.chestGroup.cardSet.CurrentSelected.CardRarity);
        }

        yield return new WaitForSeconds(Time.timeScale * 0.5f);

        GlobalAudioContainer.instance.PlaySlingCard();
    }

    /// <summary>
    /// Stops both systems, then waits 0.1 s for the first card (index 0) or 0.86 s for later ones.
    /// The effect starts only if no newer card arrived meanwhile; then every 2 s the part effect
    /// moves to a random location and replays, until OnCardDeck advances activeThunderIndex.
    /// </summary>
    IEnumerator PlayDelayedThunderEffect(int myThunderIndex)
    {
        ThunderParticleSystem.Stop();
        ThunderPartParticleSystem.Stop();

        bool isFirstThunder = myThunderIndex == 0;
        float sleepTimeBeforeCardThunder = isFirstThunder ? 0.1f : 0.86f;
        yield return new WaitForSeconds(sleepTimeBeforeCardThunder * Time.timeScale);

        // 前のカード内容のエフェクトが再生されて中途再生でカード内容が変わっていたら
        // stop/play
        if (myThunderIndex == activeThunderIndex)
        {
            ThunderParticleSystem.gameObject.SetActive(true);
            ThunderParticleSystem.Stop();
            ThunderParticleSystem.Play();

            ThunderPartParticleSystem.playbackSpeed = 3;
            ThunderPartParticleSystem.gameObject.SetActive(true);

            while (myThunderIndex == activeThunderIndex)
            {
                yield return new WaitForSeconds(2.0f * Time.timeScale);
                var selectedLocation = ThunderPartLocations.Random();
                // Parenting with worldPositionStays false plus a zero local position snaps the
                // effect onto the chosen location.
                ThunderPartParticleSystem.transform.SetParent(selectedLocation, false);
                ThunderPartParticleSystem.transform.localPosition = Vector3.zero;
                ThunderPartParticleSystem.Stop();
                ThunderPartParticleSystem.Play();
            }
        }
    }

    /// <summary>
    /// Acts only while a coroutine handle is held; also resets activeThunderIndex to 0 and stops
    /// both particle systems.
    /// </summary>
    void StopThunderEffect()
    {
        if (thunderEffectCoroutine != null)
        {
            StopCoroutine(thunderEffectCoroutine);
            thunderEffectCoroutine = null;

            activeThunderIndex = 0;
            ThunderParticleSystem.Stop();
            ThunderPartParticleSystem.Stop();
        }
    }

    /// <summary>
    /// Animation-event target; the activeInHierarchy check ignores events from a hidden chest.
    /// </summary>
    private void OnCardOutOfChestStart()
    {
        if (gameObject.activeInHierarchy && state == ChestState.Closed)
        {
            State = ChestState.Opening;
        }
    }

    /// <summary>
    /// Also called by SkipOpeningAnimation, so skipping reveals the card numbers the same way the
    /// half-turn event does.
    /// </summary>
    private void OnCardHalfRotation()
    {
        ChestAndHeroHall.instance.chestGroup.SetCurrentCardNumbersVisiblity(true);
        ChestAndHeroHall.instance.chestGroup.OnCardHalfRotation();
    }

    /// <summary>
    /// isSkipping is cleared before the state check so a later opening can be skipped again.
    /// </summary>
    private void OnCardOutOfChestEnd()
    {
        isSkipping = false;

        if (gameObject.activeInHierarchy && State == ChestState.Opening)
        {
            State = ChestState.Opened;
        }
    }

    /// <summary>
    /// A card leaving the screen counts as activity: it restarts the idle timer and hides the tap
    /// prompt.
    /// </summary>
    private void OnCardOutOfScreenStart()
    {
        if (gameObject.activeInHierarchy && State == ChestState.Opened)
        {
            State = ChestState.Closing;
        }

        lastCardTime = Time.time;

        GUICommon.instance.tapTextContext.HideTapText();
    }

    private void OnCardOutOfScreenEnd()
    {
        if (gameObject.activeInHierarchy && State == ChestState.Closing)
        {
            State = ChestState.Closed;
        }
    }

    /// <summary>
    /// Polls every frame while visible. The prompt shows once five seconds pass since lastCardTime
    /// and it is not already shown; with lastCardTime at 12.0 it appears on the first frame after
    /// 17.0.
    /// </summary>
    IEnumerator CheckingTapTextTime()
    {
        while (IsVisible)
        {
            if (lastCardTime + showTapTextInterval < Time.time && GUICommon.instance.tapTextContext.IsTapTextVisible == false)
            {
                GUICommon.instance.tapTextContext.ShowTapText(LocalizationService.Instance.Get("CHEST_TAP_TO_CONTINUE"));
            }

            yield return null;
        }
    }

    /// <summary>
    /// Hides the tap prompt and restores the skin's original shader whenever the chest is disabled,
    /// including through Hide.
    /// </summary>
    private void OnDisable()
    {
        GUICommon.instance.tapTextContext.HideTapText();
        if(Skin != null) Skin.SetShader(originalShader);
    }
}
