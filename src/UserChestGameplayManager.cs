/*
 * Connects the chest base view in the scene to gameplay and backend events. When a gameplay
 * manager initializes, it sets up the view from replay data, the local user, a PvP defender or a
 * campaign base, waits for the view to exist, and announces it. Pointer-up taps pass through UI,
 * drag and edit checks, then raycast against chest slots to select, open or steal chests. A steal
 * runs a timed coroutine that blocks further selection until the next Init or OnEnable, then
 * raises onChestStealed. While a local user exists, each frame may also ask the backend for a free
 * chest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UserChestGameplayManager : PersistentSingleton<UserChestGameplayManager>
{
    public event Action<UserChestBaseView> onUserChestBaseViewInited;
    public event Action<int, UserChest> onChestSelected;
    /// <summary>
    /// Raised after the steal delay with the slot index, which is -1 when no target was picked, and
    /// the stolen chest or null.
    /// </summary>
    public event Action<int, UserChest> onChestStealed;
    public event Action<UserChestView> onAddedChestView;
    public event Action<UserChestView> onRemoveChestView;

    public UserChestBaseView CurrentBaseView { get; private set; }
    /// <summary>
    /// Set true for Defend and false for Attack on gameplay init; while false, OnEntityPointerUp
    /// ignores every tap.
    /// </summary>
    public bool EnabledChestClick { get; set; }

    /// <summary>
    /// Layers hit by the tap raycasts in both the close base view and the far view.
    /// </summary>
    public LayerMask userChestViewMask;

    private bool canEnterToChestView = true;
    /// <summary>
    /// Checked only in the far view; false stops a tap on a chest from opening the chest menu.
    /// </summary>
    public bool CanEnterToChestView
    {
        get { return canEnterToChestView; }
        set { canEnterToChestView = value; }
    }

    /// <summary>
    /// Time.time of the last free-chest request to the backend; it starts at 0, so no request goes
    /// out before 60 seconds of play time.
    /// </summary>
    private float lastChecBackendGiveFreeChestTime;

    /// <summary>
    /// Restarts setup of the base view for User.LocalUser.
    /// </summary>
    public void ReInit(User owner = null)
    {
        Debug.Log("UserChestGameplayManager ReInit Base");
        StartCoroutine(Init(User.LocalUser));
    }

    /// <summary>
    /// Steals a random chest, or reports -1 when the base is protected, the local user has no null
    /// chest entry, or every chest view is protected. Example: with an empty local slot and three
    /// chest views of which one is protected, one of the other two is picked, since Random.Range
    /// with ints excludes the upper bound.
    /// </summary>
    public void StealRandomChest()
    {
        // Clears any selection first so the steal does not act on a stale selected slot.
        CurrentBaseView.SetSlotSelected(-1);
        var targetIndex = -1;
        if (!CurrentBaseView.IsBaseProtected)
        {
            var chests = User.LocalUser.Chests;
            var emptySlot = false;
            foreach (var item in chests)
            {
                if (item == null)
                {
                    emptySlot = true;
                    break;
                }
            }

            if (emptySlot)
            {
                var slots = CurrentBaseView.Chests.Where(x => !x.IsBeingProtected).ToArray();
                if (slots.Length > 0)
                {
                    var randomSlot = slots[UnityEngine.Random.Range(0, slots.Length)];
                    targetIndex = randomSlot.SlotIndex;
                }
            }
        }

        OnChestStealed(targetIndex);
    }

    /// <summary>
    /// A mismatched index is only logged; the currently selected chest is still stolen, and nothing
    /// happens when no chest is selected (negative index).
    /// </summary>
    public void ClaimSelectedChest(int index)
    {
        if (index != CurrentBaseView.SelectedChest)
        {
            Debug.LogError("Clicked claim button index doesn't match selected chest!");
        }
        if (CurrentBaseView.SelectedChest >= 0)
        {
            OnChestStealed(CurrentBaseView.SelectedChest);
        }
    }

    /// <summary>
    /// Playback sets up a dummy base and returns before the pointer handler is attached, so replays
    /// take no taps.
    /// </summary>
    void OnAnyGameplayManagerInitialized(GameplayManager gm)
    {
        if (gm.PlayMode == PlayMode.Playback)
        {
            StartCoroutine(InitDummy(gm.Playbacker.data.mainBaseInfo));
            return;
        }

        if (PointerController.instance)
        {
            // Removing before adding keeps one handler attached when several gameplay managers
            // initialize.
            PointerController.instance.eventMainPointerUp -= OnEntityPointerUp;
            PointerController.instance.eventMainPointerUp += OnEntityPointerUp;
        }

        switch (gm.GameSetup.gameMode)
        {
            case GameMode.Defend:
                StartCoroutine(Init(User.LocalUser));
                EnabledChestClick = true;
                break;
            case GameMode.Attack:
                EnabledChestClick = false;
                if (gm.GameSetup.enemyMode == EnemyMode.Campaign)
                {
                    // Campaign attacks pass no owner, so Init builds the base from the player's
                    // defend settings.
                    StartCoroutine(Init());
                }
                else if (gm.GameSetup.enemyMode == Core.Enums.EnemyMode.PvP)
                {
                    StartCoroutine(Init(gm.DefendSettings.GetUser()));
                }
                break;
            default:
                Debug.LogError("Unknown GameMode: " + gm.GameSetup.gameMode);
                break;
        }
    }

    IEnumerator InitDummy(Assets.Scripts.Utilities.ReplaySystem2.Structures.MainBaseInfo mainBaseInfo)
    {
        // Clearing the view first stops handlers from using the previous scene's view while the
        // poll runs.
        CurrentBaseView = null;
        while (CurrentBaseView == null)
        {
            // Polls every 0.1 seconds until a base view exists in the scene; it waits forever if
            // none appears.
            yield return new UnityEngine.WaitForSeconds(0.1f);
            CurrentBaseView = FindObjectOfType<UserChestBaseView>();
        }

        CurrentBaseView.InitDummy(mainBaseInfo);
        if (onUserChestBaseViewInited != null)
        {
            onUserChestBaseViewInited(CurrentBaseView);
        }
    }

    IEnumerator Init(User owner = null)
    {
        // Re-enables chest selection after a previous steal set the block.
        disableSelectChest = false;
        CurrentBaseView = null;
        while (CurrentBaseView == null)
        {
            yield return new UnityEngine.WaitForSeconds(0.1f);
            CurrentBaseView = FindObjectOfType<UserChestBaseView>();
        }

        if (owner != null)
        {
            CurrentBaseView.InitLive(owner, owner.Chests, owner.ChestGoblins);
            // Only a non-enemy base forwards chest view add and remove events to this manager's
            // events.
            if (!CurrentBaseView.IsEnemyBase)
                CurrentBaseView.RegisterCallbaks(OnAddedChestView, OnRemoveChestView);
        }
        else
        {
            CurrentBaseView.InitCampagin(GameManager.instance.PlayerDefendSettings.playerName);
        }

        if (onUserChestBaseViewInited != null)
        {
            onUserChestBaseViewInited(CurrentBaseView);
        }
    }

    private void OnAddedChestView(UserChestView chestView)
    {
        if (onAddedChestView != null)
        {
            onAddedChestView(chestView);
        }
    }
    private void OnRemoveChestView(UserChestView chestView)
    {        
        if (onRemoveChestView != null)
        {
            onRemoveChestView(chestView);
        }
    }


    /// <summary>
    /// Unsubscribing before subscribing prevents duplicate handlers when the object is re-enabled;
    /// both the add-chest response and the free-chest message go to OnUserAddChest.
    /// </summary>
    private void OnEnable()
    {
        GameplayManager.onAnyGameplayManagerInitialized -= OnAnyGameplayManagerInitialized;
        GlobalResponse.onUserAddChest -= OnUserAddChest;
        GlobalMessage.onUserFreeChestReceived -= OnUserAddChest;
        GlobalResponse.onUserAddChestGoblin -= OnUserAddChestGoblin;
        GlobalResponse.onUserPvpShieldChange -= OnUserShieldChange;

        GameplayManager.onAnyGameplayManagerInitialized += OnAnyGameplayManagerInitialized;
        GlobalResponse.onUserAddChest += OnUserAddChest;
        GlobalMessage.onUserFreeChestReceived += OnUserAddChest;
        GlobalResponse.onUserAddChestGoblin += OnUserAddChestGoblin;
        GlobalResponse.onUserPvpShieldChange += OnUserShieldChange;

        disableSelectChest = false;
    }

    private void OnDisable()
    {
        GameplayManager.onAnyGameplayManagerInitialized -= OnAnyGameplayManagerInitialized;
        GlobalResponse.onUserAddChest -= OnUserAddChest;
        GlobalMessage.onUserFreeChestReceived -= OnUserAddChest;
        GlobalResponse.onUserAddChestGoblin -= OnUserAddChestGoblin;
        GlobalResponse.onUserPvpShieldChange -= OnUserShieldChange;
    }

    private void Update()
    {
        CheckFreeChestAdd();
    }

    /// <summary>
    /// Asks the backend for a free chest only when the first chest slot is empty, a last free-chest
    /// open date exists, and the tutorial is finished. Example: with an interval of 3600 s and 3700
    /// s elapsed, the excess is 100 s, over 60, so a request is sent if more than 60 seconds of
    /// Time.time have passed since the last one.
    /// </summary>
    private void CheckFreeChestAdd()
    {
        if (User.LocalUser == null || User.LocalUser.Chests[0] != null) return;

        DateTime? lastFreeChestOpenDate = User.LocalUser.GetLastFreeChestOpenDate();
        if (!lastFreeChestOpenDate.HasValue || !User.LocalUser.TutorialFinished) return;

        double elapsedSeconds = TimeManager.CurrentUTCTime.Subtract(lastFreeChestOpenDate.Value).TotalSeconds;
        float backendFreeChestSpawnInterval = InitDataManager.instance.initData.gameSettings.freeChestSpawnInterval;
        if (elapsedSeconds - backendFreeChestSpawnInterval > 60
            && lastChecBackendGiveFreeChestTime + 60 < Time.time)
        {
            //oki "backend" - CloudCode - "here is your damn chest"
            lastChecBackendGiveFreeChestTime = Time.time;
            // The completion callback does nothing; a chest granted by the backend is expected to
            // arrive through the add-chest events handled below.
            BackendServices.instance.CheckIfShouldGetFreeChest(() => { });
        }
    }

    private void OnUserShieldChange(DateTime? shieldTill)
    {
        if (CurrentBaseView != null && !CurrentBaseView.IsEnemyBase)
        {
            CurrentBaseView.UpdateMainBaseShield(shieldTill);
        }
    }

    /// <summary>
    /// Workers are added to any current base view, enemy or not, unlike chests and shields.
    /// </summary>
    private void OnUserAddChestGoblin(UserGoblinChestWorker golbin)
    {
        if (CurrentBaseView != null)
        {
            CurrentBaseView.AddWorker(golbin);
        }
    }
    private void OnUserAddChest(UserChest chest, int chestId)
    {
        if (CurrentBaseView != null && !CurrentBaseView.IsEnemyBase)
        {
            CurrentBaseView.AddChest(chest);
        }
    }


    /// <summary>
    /// Ignores the tap if another handler used it, clicks are disabled, the press began over GUI,
    /// the camera was dragged, the pointer is over UI, or a building is being edited.
    /// </summary>
    private void OnEntityPointerUp(int pointerId, Vector2 screenPos)
    {
        if (PointerController.IsMainPointerUpUsed)
            return;

        if (!EnabledChestClick) return;

        if (PointerController.instance.currentPointers[pointerId].isOverGUIOnPhaseBegin) return;

        if (CameraController.instance.IsDragged) return;

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if (BuildManager.instance.CurrentEditedBuildView != null && BuildManager.instance.CurrentEditedBuildView.IsEditing)
        {
            return;
        }

        if (CameraController.instance.CloseBaseView)
        {
            RaycastHit hit;
            var ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, userChestViewMask))
            {
                // A slot is matched by comparing its collider object with the hit collider's
                // object; a hit with no matching slot does nothing.
                var slot = CurrentBaseView.GetSlot(x => x.collider == hit.collider.gameObject);
                if (slot == null)
                    return;
                var chestView = CurrentBaseView.Chests.Find(x => x.UserChestSlot == slot);
                // An empty slot only shows its hint text, and only on the player's own base.
                if (chestView == null)
                {
                    if (!CurrentBaseView.IsEnemyBase && GUICommon.instance != null)
                        GUICommon.instance.chestSlotManager.ShowTextOnSlot(slot);
                }
                else
                {
                    if (CurrentBaseView.IsEnemyBase)
                    {
                        if (CurrentBaseView.IsUserProtected)
                        {
                            FloatingText.instance.Show("This player is under protection");
                        }
                        else if (CurrentBaseView.IsBaseProtected || chestView.IsBeingProtected)
                        {
                            FloatingText.instance.Show("This chest is being protected by an unknown magic source");
                        }
                        else
                        {
                            // Taking a chest needs at least one null entry in the local user's
                            // chests.
                            var chests = User.LocalUser.Chests;
                            var emptySlot = false;
                            foreach (var item in chests)
                            {
                                if (item == null)
                                {
                                    emptySlot = true;
                                    break;
                                }
                            }

                            if (emptySlot)
                            {
                                // The first tap on a chest selects it; a second tap on the already
                                // selected chest steals it. Both are blocked once a steal has
                                // started.
                                if (CurrentBaseView.SelectedChest == chestView.SlotIndex && !disableSelectChest)
                                {
                                    StealSelectedChest();
                                }
                                else if(!disableSelectChest)
                                {
                                    CurrentBaseView.SetSlotSelected(chestView.SlotIndex);
                                }
                            }
                            else
                            {
                                //erm cant have as much chests
                                FloatingText.instance.Show("You dont have any free slot for more chests");
                            }
                        }
                    }
                    else
                    {
                        // On the player's own base a hidden chest shows slot text, a locked
                        // unopened chest raises onChestSelected, an unlocked one tries to open,
                        // and an opened one is ignored.
                        if (chestView.IsHidden && GUICommon.instance != null)
                        {
                            GUICommon.instance.chestSlotManager.ShowTextOnSlot(slot);
                        }
                        else
                        {
                            if (!chestView.IsOpened)
                            {
                                if (!chestView.IsUnlocked)
                                    // So like user bases are different. You dont click on them you actually click what you want from them
                                    OnChestSelected(chestView.SlotIndex, chestView ? chestView.UserChest : null);
                                else
                                {
                                    chestView.TryOpen(false);
                                }
                            }
                        }
                    }
                }
            }
        }
        else if(!CameraController.instance.IsCameraFading && CanEnterToChestView)
        {
            // In the far view any chest hit opens the chests menu, but only when the camera is not
            // fading and CanEnterToChestView is true.
            var ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, userChestViewMask))
            {
                if (GUIBuild.instance != null && GUIBuild.instance.MainMenu != null)
                {
                    GUIBuild.instance.MainMenu.OnChestsButtonClick();
                }
            }
        }
    }

    /// <summary>
    /// Set when a steal starts so taps cannot select or steal again; cleared by Init and OnEnable.
    /// </summary>
    private bool disableSelectChest;
    /// <summary>
    /// With no selection (-1) it falls back to a random steal.
    /// </summary>
    public void StealSelectedChest()
    {
        if (CurrentBaseView.SelectedChest == -1)
            StealRandomChest();
        else
            OnChestStealed(CurrentBaseView.SelectedChest);
    }

    void OnChestStealed(int slotIndex)
    {
        StartCoroutine(StealChestAnimation(slotIndex));
    }

    IEnumerator StealChestAnimation(int slotIndex)
    {
        // When no chest view matches the index, such as -1, the animation is skipped but the event
        // still fires with a null chest.
        UserChestView stolenChest = CurrentBaseView.Chests.Find(delegate(UserChestView chest) { return chest.SlotIndex == slotIndex; });
        disableSelectChest = true;
        GUIGameplay.instance.victoryPanel.Hide();
        if (stolenChest)
            stolenChest.PlayStealAnimation();

        float moveTime = 1.5f;
        float timeElapsed = 0.0f;
        // The do-while waits at least one frame and then until 1.5 seconds of scaled frame time
        // have passed before raising the event.
        do
        {
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        while (timeElapsed < moveTime);
        if (onChestStealed != null)
            onChestStealed(slotIndex, stolenChest ? stolenChest.UserChest : null);
    }

    private void OnChestSelected(int slotIndex, UserChest chest)
    {
        if (onChestSelected != null)
            onChestSelected(slotIndex, chest);
    }
}
