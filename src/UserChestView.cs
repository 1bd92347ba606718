/*
 * Drives one chest shown in a base slot. It loads the chest's skin prefab asynchronously, tracks
 * lock, unlock-in-progress, protection and opened state, and calls the backend to start unlocking,
 * finish unlocking or open the chest. Init or InitRaw must run first; both set baseView and start
 * LoadSkin, whose callback sets up the animator and initial state once the skin exists. A chest
 * moves from locked, to being unlocked while a UserChestWorkerView is assigned (with a per-second
 * countdown coroutine), to unlocked, to opened, and the click-me pointer state is recomputed after
 * each change. Opening collects card rewards from GlobalResponse events and hands them to the
 * chest hall for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using UnityEngine;

public class UserChestView : MonoBehaviour
{
    /// <summary>
    /// Click pointer mode. Unkown is the zero default, so the first real state assigned always
    /// passes the setter's change check and configures the pointer.
    /// </summary>
    public enum ClickMeStateType
    {
        Unkown = 0,
        StartOpenMe = 1,
        IHaveWorker = 2,
        OpenMe = 3
    }

    private UserChestBaseView baseView;

    /// <summary>
    /// Reward description built in TryOpen, extended by OnUserCardExpChange while the open request
    /// is pending, then passed to the chest hall.
    /// </summary>
    private ChestParameters chestParameters;

    private ClickMeStateType clickMeState;

    private bool isUnlocked;

    private UserChestWorkerView currentWorker;

    /// <summary>
    /// Set when a card exp event arrives during TryOpen. It is checked after success and on failure
    /// to log mismatches between the response and the card events.
    /// </summary>
    private bool cardRecieved;

    private bool isProtected;

    private bool isSelected;

    private Transform cachedTransform;

    /// <summary>
    /// Handle to the running UpdateUnlockTimeLeft coroutine, kept so a worker change can stop it;
    /// cleared when the coroutine ends by itself.
    /// </summary>
    private Coroutine updateUnlockTimeLeftCoroutine;

    /// <summary>
    /// Time.time of the last RefreshShieldStatus evaluation, used to throttle it; both init methods
    /// reset it to 0.
    /// </summary>
    private float lastRefreshShieldStatusTime;

    private bool isHidden;

    public UserChest UserChest { get; private set; }

    public UserChestSkin Skin { get; private set; }

    public int SlotIndex { get; private set; }

    /// <summary>
    /// True while a backend request from TryUnlockWith, TryFinishUnlock or TryOpen is in flight;
    /// TryOpen's loading throbber waits for it to clear.
    /// </summary>
    public bool BackendLock { get; private set; }

    /// <summary>
    /// Seconds of unlocking still needed; the countdown coroutine keeps it non-negative and it is
    /// zeroed when the chest becomes unlocked.
    /// </summary>
    public float UnlockTimeLeft { get; private set; }

    public bool IsBeingProtected
    {
        get
        {
            return isProtected;
        }
        // Sets the shield object on every assignment, not only on change, so the visual follows
        // the flag even when the same value is reapplied.
        private set
        {
            isProtected = value;
            if (Skin != null)
            {
                Skin.shield.SetActive(value);
            }
        }
    }

    public float ShieldTimeLeft { get; private set; }

    /// <summary>
    /// Reports true if any shield renderer is enabled, and false when there is no skin or no shield
    /// renderers. The setter toggles the VisibilityFollow objects and the renderers together.
    /// </summary>
    public bool IsShieldVisuallyVisible
    {
        get
        {
            if (Skin != null && Skin.ShieldRenderers.Length > 0)
            {
                UnityEngine.Renderer[] shieldRenderers = Skin.ShieldRenderers;
                foreach (UnityEngine.Renderer renderer in shieldRenderers)
                {
                    if (renderer.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        set
        {
            if (Skin != null && Skin.ShieldRenderers.Length > 0)
            {
                VisibilityFollow[] shieldVisibilityFollows = Skin.ShieldVisibilityFollows;
                foreach (VisibilityFollow visibilityFollow in shieldVisibilityFollows)
                {
                    visibilityFollow.gameObject.SetActive(value);
                }
                UnityEngine.Renderer[] shieldRenderers = Skin.ShieldRenderers;
                foreach (UnityEngine.Renderer renderer in shieldRenderers)
                {
                    renderer.enabled = value;
                }
            }
            if (GUIBuild.instance)
            {
            }
        }
    }

    public Animator Animator
    {
        get
        {
            return Skin.animator;
        }
    }

    public UserChestSlot UserChestSlot { get; private set; }

    public ChestInitData ChestInitData { get; private set; }

    public DateTime ProtectedTillDate { get; private set; }

    public event System.Action<UserChestView> onChestOpened;

    /// <summary>
    /// The setter acts only on change. The pointer is hidden while a worker is assigned or on an
    /// enemy base. Otherwise StartOpenMe uses white with the click-me oscillation speed, and OpenMe
    /// uses the skin's open-me speed and colour. Skin and baseView must already be set, which
    /// UpdateClickMeStateCoroutine ensures by waiting for them.
    /// </summary>
    public ClickMeStateType ClickMeState
    {
        get
        {
            return clickMeState;
        }
        set
        {
            if (value != clickMeState)
            {
                clickMeState = value;
                if (clickMeState == ClickMeStateType.IHaveWorker || baseView.IsEnemyBase)
                {
                    Skin.clickMePointer.SetActive(false);
                }
                else
                {
                    Skin.clickMePointer.SetActive(true);
                    if (clickMeState == ClickMeStateType.StartOpenMe)
                    {
                        Skin.clickMePointer.GetComponent<OscilateMoveOverTime>().speed = Skin.clickMeOscilateSpeed;
                        Skin.clickMePointer.GetComponent<Renderer>().material.SetColor("_Color", Color.white);
                    }
                    else
                    {
                        Skin.clickMePointer.GetComponent<OscilateMoveOverTime>().speed = Skin.openMeOscilateSpeed;
                        Skin.clickMePointer.GetComponent<Renderer>().material.SetColor("_Color", Skin.openMePointerColor);
                    }
                }
            }
        }
    }

    public UserChestWorkerView CurrentWorker
    {
        get
        {
            return currentWorker;
        }
        // On change, this stops any running countdown and starts a fresh one only for a non-null
        // worker, so clearing the worker also freezes UnlockTimeLeft at its last value.
        set
        {
            if (currentWorker != value)
            {
                currentWorker = value;
                if (updateUnlockTimeLeftCoroutine != null)
                {
                    StopCoroutine(updateUnlockTimeLeftCoroutine);
                    updateUnlockTimeLeftCoroutine = null;
                }
                if (value != null)
                {
                    updateUnlockTimeLeftCoroutine = StartCoroutine(UpdateUnlockTimeLeft());
                }
                UpdateClickMeState();
            }
        }
    }

    public bool IsOpened { get; private set; }

    public bool IsUnlocked
    {
        get
        {
            return isUnlocked;
        }
        // Acts only on a change. Becoming unlocked fires the chest's IsOpened animator trigger and
        // zeroes UnlockTimeLeft; a change in either direction refreshes the click-me state.
        private set
        {
            if (isUnlocked != value)
            {
                isUnlocked = value;
                if (value && Skin != null && Skin.animator != null)
                {
                    Skin.animator.SetTrigger("IsOpened");
                }
                if (value)
                {
                    UnlockTimeLeft = 0f;
                }
                UpdateClickMeState();
            }
        }
    }

    /// <summary>
    /// A chest counts as being unlocked exactly while a worker is assigned.
    /// </summary>
    public bool IsBeingUnlocked
    {
        get
        {
            return CurrentWorker != null;
        }
    }

    public bool IsHidden
    {
        get
        {
            return isHidden;
        }
        private set
        {
            isHidden = value;
            if (GUIBuild.instance)
            {
            }
        }
    }

    /// <summary>
    /// Prepares a display-only chest with no UserChest data. It resets state, reparents under
    /// parent with the local transform reset, then loads the skin. In the load callback, campaign
    /// chests get the reward animator controller, an event handler added only if missing, and start
    /// in Idle; other chests get no controller.
    /// </summary>
    public void InitRaw(UserChestBaseView baseView, Transform parent, string chestSkinName, int slotIndex = -1, bool isProtected = false, bool isCampaginChest = false)
    {
        this.baseView = baseView;
        UserChest = null;
        SlotIndex = slotIndex;
        // Assigning null through the property stops any countdown coroutine left over from an
        // earlier use of this component.
        CurrentWorker = null;
        UserChestSlot = null;
        BackendLock = false;
        IsOpened = false;
        lastRefreshShieldStatusTime = 0f;
        base.transform.SetParent(parent);
        base.transform.ResetLocals();
        LoadSkin(chestSkinName, delegate
        {
            IsBeingProtected = isProtected;
            IsUnlocked = false;
            if (isCampaginChest)
            {
                if ((bool)Skin.animator)
                {
                    Skin.animator.runtimeAnimatorController = Skin.animationSettings.chestWithRewardController;
                    if (Skin.animator.GetComponent<ChestUI3DAnimatiorEventHandler>() == null)
                    {
                        ChestUI3DAnimatiorEventHandler chestUI3DAnimatiorEventHandler = Skin.animator.gameObject.AddComponent<ChestUI3DAnimatiorEventHandler>();
                        chestUI3DAnimatiorEventHandler.Init(null, null, null, null, null, null, true);
                    }
                    Skin.animator.Play("Idle");
                }
                else
                {
                    Debug.LogError("ChestSkin doesnt have animator");
                }
            }
            else
            {
                Skin.animator.runtimeAnimatorController = null;
            }
        });
    }

    /// <summary>
    /// Binds the view to a backend chest in a slot. It looks up ChestInitData by chestCodeName and
    /// aborts with an error if none matches, in which case no skin is loaded. The click-me update
    /// is queued before the skin loads; its coroutine waits until Skin exists.
    /// </summary>
    public void Init(UserChestBaseView baseView, UserChest userChest, UserChestSlot slot, int slotIndex, bool isChestOwned)
    {
        this.baseView = baseView;
        UserChest = userChest;
        SlotIndex = slotIndex;
        CurrentWorker = null;
        UserChestSlot = slot;
        // While the tutorial stage is at or before UpgradeHero1, the chest's openTime is
        // overwritten to 1800 seconds before any unlock calculation reads it.
        if (User.LocalUser.TutorialStage <= TutorialStageType.UpgradeHero1)
        {
            userChest.openTime = 1800f;
        }
        BackendLock = false;
        IsOpened = false;
        base.transform.SetParent(slot.transform);
        base.transform.ResetLocals();
        ChestInitData = PersistentSingleton<InitDataManager>.instance.Chests.Find((ChestInitData x) => x.chestCodeName == userChest.chestCodeName);
        if (ChestInitData == null)
        {
            Debug.LogError("Chest InitData not found, chestCodeName = " + UserChest.chestCodeName);
            return;
        }
        lastRefreshShieldStatusTime = 0f;
        UpdateClickMeState();
        LoadSkin(ChestInitData.chestSkinName, delegate
        {
            // PvP setups show the chest with the reward controller in Idle, as in InitRaw's
            // campaign case; otherwise the on-base controller is used.
            if (DestroyableSingleton<GameplayManager>.instance.GameSetup.IsPvpGameSetup)
            {
                Skin.animator.runtimeAnimatorController = Skin.animationSettings.chestWithRewardController;
                if (Skin.animator.GetComponent<ChestUI3DAnimatiorEventHandler>() == null)
                {
                    ChestUI3DAnimatiorEventHandler chestUI3DAnimatiorEventHandler = Skin.animator.gameObject.AddComponent<ChestUI3DAnimatiorEventHandler>();
                    chestUI3DAnimatiorEventHandler.Init(null, null, null, null, null, null, true);
                }
                Skin.animator.Play("Idle");
            }
            else
            {
                Skin.animator.runtimeAnimatorController = Skin.animationSettings.chestOnBaseController;
            }
            DateTime currentUTCTime = TimeManager.CurrentUTCTime;
            DateTime? dateTime = StringExtensions.ParseToUTCTime(UserChest.createDate, default(DateTime?), "yyyy-MM-dd\\THH:mm:ss.fff\\Z");
            if (dateTime.HasValue)
            {
                ProtectedTillDate = currentUTCTime;
            }
            else
            {
                ProtectedTillDate = DateTime.MinValue;
                Debug.LogError("UserChest doesnt have createDate");
            }
            RefreshShieldStatus();
            // Example: openTime 1800 with 600 s already unlocked gives UnlockTimeLeft 1200 and
            // stays locked. 1900 s gives -100 and unlocked, and the IsUnlocked setter then zeroes
            // UnlockTimeLeft if the flag flipped from false. Exactly 1800 stays locked.
            float unlockDurationInSeconds = UserChest.GetUnlockDurationInSeconds(User.LocalUser.UserId, isChestOwned);
            UnlockTimeLeft = UserChest.openTime - unlockDurationInSeconds;
            IsUnlocked = unlockDurationInSeconds > UserChest.openTime;
        });
    }

    /// <summary>
    /// Uses the same strict comparison as Init, always treating the chest as owned by the local
    /// user.
    /// </summary>
    public bool CanBeUnlocked()
    {
        float unlockDurationInSeconds = UserChest.GetUnlockDurationInSeconds(User.LocalUser.UserId, true);
        return unlockDurationInSeconds > UserChest.openTime;
    }

    /// <summary>
    /// Throttled to one evaluation per 0.1 s of game time. ShieldTimeLeft is the seconds until
    /// ProtectedTillDate and goes negative once that date has passed; protection is on only while
    /// it is positive.
    /// </summary>
    public void RefreshShieldStatus()
    {
        if (lastRefreshShieldStatusTime + 0.1f <= Time.time)
        {
            lastRefreshShieldStatusTime = Time.time;
            ShieldTimeLeft = (float)(ProtectedTillDate - TimeManager.CurrentUTCTime).TotalSeconds;
            IsBeingProtected = ShieldTimeLeft > 0f;
        }
    }

    /// <summary>
    /// Asks the backend to start unlocking the chest at SlotIndex. Only on success is the worker
    /// assigned, which starts the countdown, and then moved onto this chest. On failure the worker
    /// is left untouched and onFail runs. BackendLock is cleared in both callbacks.
    /// </summary>
    public void TryUnlockWith(UserChestWorkerView worker, System.Action<UserChestView> onSucceed = null, System.Action<UserChestView> onFail = null)
    {
        BackendLock = true;
        PersistentSingleton<BackendServices>.instance.StartChestUnlocking(SlotIndex, delegate
        {
            BackendLock = false;
            CurrentWorker = worker;
            CurrentWorker.StartWorkingOn(this);
            if (onSucceed != null)
            {
                onSucceed(this);
            }
        }, delegate
        {
            BackendLock = false;
            Debug.LogError(string.Format("Failed to start unlock chest at index{0}", SlotIndex));
            if (onFail != null)
            {
                onFail(this);
            }
        });
    }

    /// <summary>
    /// Asks the backend to finish the unlock. On success, BackendLock stays set while the worker's
    /// OpensChest animation plays for the skin's maxTimePossibleTillDisappear seconds.
    /// DelayedFinishUnlock then releases the worker and marks the chest unlocked. With no worker
    /// the delay is zero.
    /// </summary>
    public void TryFinishUnlock(System.Action<UserChestView> onSucceed = null, System.Action<UserChestView> onFail = null)
    {
        BackendLock = true;
        PersistentSingleton<BackendServices>.instance.FinishChestUnlocking(SlotIndex, delegate
        {
            float finishUnlockDelay = 0f;
            if (CurrentWorker != null)
            {
                finishUnlockDelay = CurrentWorker.Skin.maxTimePossibleTillDisappear;
                CurrentWorker.Skin.animator.SetBool("OpensChest", true);
            }
            StartCoroutine(DelayedFinishUnlock(finishUnlockDelay, onSucceed));
        }, delegate
        {
            BackendLock = false;
            Debug.LogError(string.Format("Failed to finish unlock chest at index{0}", SlotIndex));
            if (onFail != null)
            {
                onFail(this);
            }
        });
    }

    /// <summary>
    /// Opens the chest through the backend, either normally or paid with gems. The card exp handler
    /// is subscribed before the request so that card updates arriving with the response are added
    /// to chestParameters. It is unsubscribed on failure, or one frame after success.
    /// </summary>
    public void TryOpen(bool byGem, System.Action<UserChestView> onSucceed = null, System.Action<UserChestView> onFail = null)
    {
        BackendLock = true;
        GlobalResponse.onUserCardExpChange += OnUserCardExpChange;
        chestParameters = new ChestParameters();
        chestParameters.Set(ChestInitData, new List<ChestParameters.CardsToDisplayInfo>(), UserChest.gold, UserChest.exp, UserChest.gems);
        // Remaining unlock seconds. With byGem, the cost is that figure times the gem rate, e.g.
        // 600 s at 0.01 gems per second gives 6. The cost is 0 when not paying by gem or during
        // the BaseChestSpeedUp tutorial stage.
        float num = UserChest.openTime - UserChest.GetUnlockDurationInSeconds(User.LocalUser.UserId, true);
        float gemsCost = (byGem && User.LocalUser.TutorialStage != TutorialStageType.BaseChestSpeedUp) ? (num * PersistentSingleton<InitDataManager>.instance.GameSettings.timeToOpenChestToGemsCost) : 0f;
        Debug.Log($"<color=magenta>UserChestView TryOpen called - byGem: {byGem}</color>");
        cardRecieved = false;

        // Shows a loading indicator until one of the callbacks clears BackendLock.
        LoadingThrobber.instance.WaitFor(() => !BackendLock, null, true);

        PersistentSingleton<BackendServices>.instance.OpenChest(SlotIndex, byGem, gemsCost, delegate
        {
            // SUCCESS CALLBACK
            Debug.Log($"<color=magenta>UserChestView OpenChest onSuccess - SlotIndex: {SlotIndex}, byGem: {byGem}, gemsCost: {gemsCost}</color>");
            BackendLock = false;
            // A gem open of a chest that is still locked releases its worker, which also stops the
            // countdown.
            if (!IsUnlocked)
            {
                if (byGem)
                {
                    if (CurrentWorker != null)
                    {
                        CurrentWorker.StopWorking();
                        CurrentWorker = null;
                    }
                }
                else
                {
                    Debug.LogError("HOW?? Succeeded to open an locked chest without using gem !");
                }
            }
            IsUnlocked = true;
            if (byGem)
            {
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.ChestInstantOpen);
            }
            IsOpened = true;
            this.Log("OpenChest succeeded (slotIndex={0} ,forcedByGem={1} )", SlotIndex, byGem);
            Debug.Log("<color=magenta>UserChestView OpenChest onSuccess - before starting coroutine</color>");
            // Runs on the GameManager, so the chest hall display is driven by that object's
            // coroutine. onSucceed and onChestOpened below run before it resumes next frame.
            PersistentSingleton<GameManager>.instance.StartCoroutine(WaitFrameToOpenChest());
            if (onSucceed != null)
            {
                onSucceed(this);
            }
            if (this.onChestOpened != null)
            {
                this.onChestOpened(this);
            }
            Debug.Log("<color=magenta>UserChestView OpenChest onSuccess - finished</color>");
        }, delegate
        {
            // FAIL CALLBACK
            Debug.Log($"<color=magenta>UserChestView OpenChest onFail - SlotIndex: {SlotIndex}, byGem: {byGem}, gemsCost: {gemsCost}</color>");
            BackendLock = false;
            GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;
            if (cardRecieved)
            {
                Debug.LogError("OpenChest failed but player stil received card");
            }
            this.Log("OpenChest failed (slotIndex={0} ,forcedByGem={1} )", SlotIndex, byGem);
            if (onFail != null)
            {
                onFail(this);
            }
        });
    }  

    /// <summary>
    /// Each call starts a new coroutine; the state is applied once the skin and base view exist,
    /// which may be frames later.
    /// </summary>
    public void UpdateClickMeState()
    {
        StartCoroutine(UpdateClickMeStateCoroutine());
    }

    /// <summary>
    /// Swaps the chest skin with the slot's transparent placeholder. Returns false without changes
    /// when the skin, slot or placeholder is missing, or when asked to hide a chest that has a
    /// worker or is unlocked. Showing is allowed whenever those objects exist.
    /// </summary>
    public bool TryToggleChestVisibility(bool newState)
    {
        if (Skin == null || UserChestSlot == null || UserChestSlot.transparentChest == null)
        {
            return false;
        }
        if (!newState && CurrentWorker != null)
        {
            return false;
        }
        if (!newState && IsUnlocked)
        {
            return false;
        }
        Skin.gameObject.SetActive(newState);
        UserChestSlot.transparentChest.SetActive(!newState);
        IsHidden = !newState;
        return true;
    }

    /// <summary>
    /// Highlights the chest with the Shake animation and enlarges it, to 1.3 in slot 0 and 1.2
    /// elsewhere; Deselect restores Idle and unit scale.
    /// </summary>
    public void Select()
    {
        isSelected = true;
        Animator.Play("Shake");
        if (SlotIndex == 0)
        {
            base.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
        else
        {
            base.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
    }

    public void Deselect()
    {
        isSelected = false;
        Animator.Play("Idle");
        base.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void PlayStealAnimation()
    {
        Animator.Play("Steal");
    }
    /// <summary>
    /// Handles load completion. It reuses an existing skin instance if present, else instantiates
    /// the prefab from the pool. It then parents the skin here, tints emissive materials by rarity,
    /// and hides the pointer until UpdateClickMeState runs. onFinished runs before the tutorial
    /// check, which may hide the free chest during early tutorial stages.
    /// </summary>
    private void OnPreloadDone(string chestSkinName, System.Action onFinished)
    {
        if (Skin == null)
        {
            Skin = AssetPool.LoadPrefabInstance<UserChestSkin>(chestSkinName, base.transform.position, Quaternion.identity, false);
        }
        Skin.transform.parent = base.transform;
        Skin.transform.ResetLocals();
        Renderer mainRenderer = Skin.rendererSettings.mainRenderer;
        RefreshRendererPropertyBlock(mainRenderer);
        for (int i = 0; i < Skin.rendererSettings.otherRenderers.Length; i++)
        {
            Renderer renderer = Skin.rendererSettings.otherRenderers[i];
            RefreshRendererPropertyBlock(renderer);
        }
        IsHidden = false;
        Skin.clickMePointer.SetActive(false);
        onFinished();
        if ((bool)GUIBuild.instance && !User.LocalUser.TutorialFinished && User.LocalUser.TutorialStage <= TutorialStageType.FreeChest)
        {
            FTUEEventChestOpening.TryHideUserFreeChest();
        }
    }

    /// <summary>
    /// Preloads the skin prefab with high download priority. OnPreloadDone runs when the asset is
    /// ready, so everything in onFinished is deferred.
    /// </summary>
    protected void LoadSkin(string chestSkinName, System.Action onFinished)
    {
        AssetPool.Preload<GameObject>(new AssetKey[1]
        {
            new AssetKey(chestSkinName, AssetType.SkinPrefab)
        }, delegate
        {
            OnPreloadDone(chestSkinName, onFinished);
        }, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
    }

    /// <summary>
    /// Keeps BackendLock set through the wait, so the chest stays blocked until the worker
    /// animation is done.
    /// </summary>
    private IEnumerator DelayedFinishUnlock(float workerOpenAndDisappearTime, System.Action<UserChestView> callback)
    {
        if (workerOpenAndDisappearTime > 0f)
        {
            yield return new WaitForSeconds(workerOpenAndDisappearTime);
        }
        BackendLock = false;
        if (CurrentWorker != null)
        {
            CurrentWorker.StopWorking();
            CurrentWorker = null;
        }
        IsUnlocked = true;
        if (callback != null)
        {
            callback(this);
        }
    }

    /// <summary>
    /// Waits one frame so card events raised in the same frame as the success callback are still
    /// collected. It then unsubscribes, logs an error if no card came, and shows the chest hall
    /// with the collected rewards.
    /// </summary>
    private IEnumerator WaitFrameToOpenChest()
    {
        Debug.Log("<color=magenta>UserChestView OpenChest onSuccess WaitFrameToOpenChest() - started, before yield null</color>");
        yield return null;
        Debug.Log("<color=magenta>UserChestView OpenChest onSuccess WaitFrameToOpenChest() - after yield null</color>");

        if (!cardRecieved)
        {
            Debug.LogError("OpenChest succeeded but no card");
        }
        GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;
        DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
        DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Initialize(chestParameters, false, -1);
        DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Show(null);
        Debug.Log("<color=magenta>UserChestView OpenChest onSuccess WaitFrameToOpenChest() - after initialize and show</color>");
    }

    /// <summary>
    /// For each material exposing _EmissionCol, sets a property block holding the chest rarity's
    /// particle colour on the whole renderer.
    /// </summary>
    private void RefreshRendererPropertyBlock(Renderer renderer)
    {
        Material[] materials = renderer.materials;
        foreach (Material material in materials)
        {
            if (material.HasProperty("_EmissionCol"))
            {
                MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
                materialPropertyBlock.SetColor("_EmissionCol", RarityToColor.ConvertForParticles((Rarity)UserChest.chestRarity));
                renderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }

    /// <summary>
    /// Converts a card's exp gain into a card count by dividing by the burn exp for the card's
    /// rarity and flooring, e.g. 250 exp at 100 per card shows 2. It appends to the existing card
    /// list, or creates the list when null.
    /// </summary>
    private void OnUserCardExpChange(string cardCodeName, int exp)
    {
        cardRecieved = true;
        GameCard gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(cardCodeName, true);
        XpCardCostInitData xpCardCostInitData = PersistentSingleton<InitDataManager>.instance.XpCardCosts.Find((XpCardCostInitData x) => x.rarity == gameCard.rarity);
        int cardCount = Mathf.FloorToInt((float)exp / (float)xpCardCostInitData.xpForBurn);
        if (chestParameters.CardsToDisplay != null)
        {
            chestParameters.AddCardToDisplay(new ChestParameters.CardsToDisplayInfo(gameCard, cardCount));
        }
        else
        {
            chestParameters.Set(new List<ChestParameters.CardsToDisplayInfo>
            {
                new ChestParameters.CardsToDisplayInfo(gameCard, cardCount)
            });
        }
    }

    /// <summary>
    /// Polls at each end of frame until both Skin and baseView are set, since the ClickMeState
    /// setter uses both. It then picks StartOpenMe for locked chests with no worker, OpenMe when
    /// unlocked, and IHaveWorker otherwise.
    /// </summary>
    private IEnumerator UpdateClickMeStateCoroutine()
    {
        WaitForEndOfFrame w = new WaitForEndOfFrame();
        while (Skin == null || baseView == null)
        {
            yield return w;
        }
        if (!IsBeingUnlocked && !IsUnlocked)
        {
            ClickMeState = ClickMeStateType.StartOpenMe;
        }
        else if (IsUnlocked)
        {
            ClickMeState = ClickMeStateType.OpenMe;
        }
        else
        {
            ClickMeState = ClickMeStateType.IHaveWorker;
        }
    }

    /// <summary>
    /// Recomputes the remaining seconds once per second. UnlockTimeLeft is clamped to 0, and the
    /// loop ends on the first check after the remaining time drops below zero, after which the
    /// handle is cleared.
    /// </summary>
    private IEnumerator UpdateUnlockTimeLeft()
    {
        float timeLeft = UserChest.openTime - UserChest.GetUnlockDurationInSeconds(User.LocalUser.UserId, true);
        UnlockTimeLeft = timeLeft;
        while (timeLeft >= 0f)
        {
            timeLeft = UserChest.openTime - UserChest.GetUnlockDurationInSeconds(User.LocalUser.UserId, true);
            UnlockTimeLeft = Mathf.Max(0f, timeLeft);
            yield return new WaitForSeconds(1f);
        }
        updateUnlockTimeLeftCoroutine = null;
    }
}
