/*
 * Handles build-mode touch input that lets the player carry sheep, fitness dummies and happiness
 * balls to the dragon, or tap the dragon itself. Valid drops and taps become backend feed, train,
 * happiness, unstun or rename requests, and the dragon levels up or evolves afterwards. Pointer
 * down raycasts for an entity and starts a one-frame-delayed pickup that re-enters the hold
 * handler. Hold either picks an entity up or updates whether a carried sheep is close to the
 * dragon. Pointer up drops the entity or treats the release as a tap on the dragon.
 * currentPointerId, currentPickedUpEntity and canInteract are shared across these handlers and the
 * backend callbacks, and the per-type entity counters must be created in Start before any spawn or
 * destroy handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.InitData;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// One persistent instance, reached through the singleton base, owns every guardian interaction
/// entity it spawns and the dragon interaction state across scene loads.
/// </summary>
public class DragonManager : PersistentSingleton<DragonManager> {
    /// <summary>
    /// Raised from OnFeedEgg once the backend has accepted an egg feed, after any level-up attempt.
    /// </summary>
    public event Action onDragonEggFeed;
    /// <summary>
    /// Invoked with the new name only after the backend rename succeeds, and before the caller's
    /// onSuccess runs.
    /// </summary>
    public Action<string> onDragonNameChange;

    [Header("Interactive entity settings")]
    public string ballSkinName;
    public string dummySkinName;
    public string whiteSheepSkinName;
    /// <summary>
    /// Held pointers raycast against this mask alone for pickups, while pointer down and pointer up
    /// raycast against this mask combined with eggCastLayer.
    /// </summary>
    public LayerMask interactiveEntityLayer;

    public float[] RedDragonsSpritesXPositions => this.redDragonsSpritesXPositions;
    private float[] redDragonsSpritesXPositions = { 0, 0, 22f, 40f };

    [Header("Dragon settings")]
    public float ballSpawnDistanceFromBase = 20f;

    public float dummySpawnDistanceFromBase = 20f;
    public float sheepSpawnDistanceFromBase = 20f;
    /// <summary>
    /// Training and happiness drops compare squared XZ distance against this value squared. Sheep
    /// drops compare only the x offset against it, with the hysteresis in CheckSheepCloseToDragon.
    /// </summary>
    public float minFeedRange = 5f;
    public LayerMask eggCastLayer;
    public Transform stunDragonPrefab;
    public Transform vfxEvolveSmoke;
    public Shader dragonAlphaShader;
    public Transform ftueFakeEvolveRoot;
    public Transform ftueFakeEvolveSpawnPos;

    [Header("Dragon evolve cam settings")]

    [SerializeField] private Camera dragonEvolveCamera;
    /// <summary>
    /// The evolve coroutine indexes both arrays with newViewStage - 2, so element 0 belongs to
    /// stage 2. The FTUE level-up also reads element 0.
    /// </summary>
    [SerializeField] private Vector3[] offsetForEachStage;
    [SerializeField] private float[] viewportYForEachStage;

    /// <summary>
    /// -1 means no pointer is being tracked for a pickup or drop.
    /// </summary>
    private int currentPointerId = -1;
    /// <summary>
    /// Cleared before each backend interaction request and set again by the success or failure
    /// callback, so drops and taps are ignored while a request is pending.
    /// </summary>
    private bool canInteract = true;
    /// <summary>
    /// Lets only one unstun request be in flight at a time.
    /// </summary>
    private bool canUnstun = true;
    private bool canPickUp = true;
    private GuardianInteractionEntityView currentPickedUpEntity;
    /// <summary>
    /// Caps enforced by the TrySpawnDummy and TrySpawnBall loops. The sheep cap comes from
    /// GameSettings instead.
    /// </summary>
    private int maxDummyCount = 1;
    private int maxBallCount = 1;
    /// <summary>
    /// Created in Start. Spawn and destroy handlers index it directly, so they depend on Start
    /// having run first.
    /// </summary>
    private Dictionary<GuardianInteractionEntityView.IType, int> interactiveEntityCounter;
    /// <summary>
    /// Holds every spawned interaction entity of all three kinds, not only sheep.
    /// </summary>
    private List<GuardianInteractionEntityView> sheeps = new List<GuardianInteractionEntityView>();
    private Transform interactiveEntityContainer;

    /// <summary>
    /// Time of the last recomputation in CheckSheepCloseToDragon and its cached result, shared by
    /// whichever sheep is checked.
    /// </summary>
    private float lastSheepCloseToDragonUpdate = 0f;
    private bool lastSheepWasClose = false;
    /// <summary>
    /// Captured the first time the dragon is switched to the alpha shader, then used to restore it
    /// once it is fully opaque again.
    /// </summary>
    private Shader dragonDefaultShader;

    public bool HasPickedUpInteractiveEntity => currentPickedUpEntity != null;
    /// <summary>
    /// Created lazily. Unity's overloaded bool test also treats a destroyed container as missing,
    /// so a new one is made after it is destroyed.
    /// </summary>
    public Transform InteractiveEntityContainer => interactiveEntityContainer ? interactiveEntityContainer : (interactiveEntityContainer = new GameObject("_InteractiveEntityContainer").transform);

    /// <summary>
    /// Guards input handlers against running before the gameplay and build managers exist.
    /// </summary>
    private bool BasicNullCheckOk => GameplayManager.instance != null && GameplayManager.instance.GameSetup != null && BuildManager.instance != null;

    /// <summary>
    /// The dragon view is notified only when the value actually changes, so repeated identical
    /// assignments from hold events are cheap.
    /// </summary>
    public bool IsSheepCloseToDragon {
        get => isSheepCloseToDragon;
        private set {
            if (isSheepCloseToDragon != value) {
                isSheepCloseToDragon = value;
                if (DragonView.lastDragonView) {
                    DragonView.lastDragonView.OnSheepCloseStateChange(value);
                }
            }
        }
    }

    public GuardianInteractionEntityView CurrentPickedUpInteractiveEntity => currentPickedUpEntity;
    /// <summary>
    /// Reset on every level load, and incremented per dragon tap and per sheep pickup.
    /// </summary>
    private int dragonTapCounter = 0;
    private int sheepPickupCounter = 0;
    /// <summary>
    /// Throttles dragon taps to at most one per second in TryFeedEggOrSendTouch.
    /// </summary>
    private float lastTouchTime;
    private bool isSheepCloseToDragon;
    /// <summary>
    /// When set, releasing the pointer drops the entity only if it is close to the dragon.
    /// Otherwise the entity stays held and the pointer stays tracked.
    /// </summary>
    private bool forceDropOnDragon;

    public bool CanPickUp {
        get { return canPickUp; }
        set { canPickUp = value; }
    }

    public bool CanInteract {
        get => canInteract;
        set => canInteract = value;
    }

    public List<GuardianInteractionEntityView> InteractiveEntities => sheeps;

    /// <summary>
    /// Forwards the argument unchanged to every SheepView in the list. Dummies and balls are
    /// skipped.
    /// </summary>
    public void DisableSheepsMovement(bool enable) {
        foreach (var e in sheeps) {
            if (e is SheepView s) {
                s.DisableMovement(enable);
            }
        }
    }

    /// <summary>
    /// Returns false without changes if the current dragon cannot level up. For an egg, it first
    /// updates the view: it hatches if the next level's stage exceeds 1, and otherwise advances the
    /// egg's visual stage. It then sends the level-up request and returns true immediately, without
    /// waiting for the backend reply.
    /// </summary>
    public bool TryLevelUpDragon(DragonView dragonView) {
        UserDragon currentDragon = User.LocalUser.GetCurrentDragon();
        if (!currentDragon.CanLevelUp) {
            return false;
        }

        DragonLevelInitData newDragonLevelData = currentDragon.GetNextLevelInitData();
        DragonLevelInitData currentDragonLevelData = currentDragon.GetCurrentLevelInitData();
        if (currentDragon.stage == 1) {
            if (newDragonLevelData.stage > 1) {
                dragonView.HatchEgg();
            }
            else {
                SetNextEggViewStage(dragonView, currentDragon);
            }
        }
        
        
        BackendServices.instance.LevelUpDragon(() => {
            
            Debug.Log($"Dragon level up");
           
        });
        return true;
    }

    /// <summary>
    /// Picks a point to the +x side of the main base. Example: base x 10, margin x 3, random 0.5
    /// and distance 20 give x = 10 + 3 + 10 = 23. The z offset is a random fraction in [-0.5, 0.5]
    /// of the base margin's y. The point is then snapped to the NavMesh and adjusted until it is
    /// buildable.
    /// </summary>
    public GuardianInteractionEntityView SpawnDummy(bool instantAppear = false) {
        // Of the three spawn methods, only this one checks MapGrid first.
        if (MapGrid.instance == null) {
            this.LogError("MapGrid instance == null");
            return null;
        }

        Entity main = GameplayManager.instance.PlayerDefender.MainBase;
        Vector3 position = main.Position;
        position.x += main.marginBoundingSize.x + UnityEngine.Random.value * dummySpawnDistanceFromBase;
        position.z += (UnityEngine.Random.value - 0.5f) * main.marginBoundingSize.y;
        NavMeshHit hit = new NavMeshHit();
        // If no NavMesh point lies within 100 units, the unsnapped position is kept.
        if (NavMesh.SamplePosition(position, out hit, 100f, NavMesh.AllAreas)) {
            position = hit.position;
        }

        if (!EntityBuildView.CheckIfCanBuildAtPos(position)) {
            BuildManager.instance.TryFindBuildPositionAround(ref position);
        }

        FitnessDummy skin = GuardianInteractionEntityView.Spawn<FitnessDummy>(dummySkinName, position);
        if (skin) {
            this.sheeps.Add(skin);
            // The counter moves only on a successful spawn, so a failed spawn leaves TrySpawnDummy
            // retrying on the next frame.
            this.interactiveEntityCounter[GuardianInteractionEntityView.IType.Fitness]++;
            skin.Trans.parent = InteractiveEntityContainer;
            // The destroy handler undoes this bookkeeping and schedules a respawn.
            skin.onDestroy += OnDummyDestroy;
            if (instantAppear) skin.InstantAppear();
        }

        return skin;
    }

    /// <summary>
    /// Same placement and registration as SpawnDummy, using ballSpawnDistanceFromBase and the
    /// Happiness counter.
    /// </summary>
    public GuardianInteractionEntityView SpawnBall(bool instantAppear = false) {
        Entity main = GameplayManager.instance.PlayerDefender.MainBase;
        Vector3 position = main.Position;
        position.x += main.marginBoundingSize.x + UnityEngine.Random.value * ballSpawnDistanceFromBase;
        position.z += (UnityEngine.Random.value - 0.5f) * main.marginBoundingSize.y;
        NavMeshHit hit = new NavMeshHit();
        if (NavMesh.SamplePosition(position, out hit, 100f, NavMesh.AllAreas)) {
            position = hit.position;
        }

        if (!EntityBuildView.CheckIfCanBuildAtPos(position)) {
            BuildManager.instance.TryFindBuildPositionAround(ref position);
        }

        HappinessBall skin = GuardianInteractionEntityView.Spawn<HappinessBall>(ballSkinName, position);
        if (skin) {
            this.sheeps.Add(skin);
            this.interactiveEntityCounter[GuardianInteractionEntityView.IType.Happiness]++;
            skin.Trans.parent = InteractiveEntityContainer;
            skin.onDestroy += OnBallDestroy;
            if (instantAppear) skin.InstantAppear();
        }

        return skin;
    }

    /// <summary>
    /// Same placement and registration as SpawnDummy, using sheepSpawnDistanceFromBase and the Feed
    /// counter.
    /// </summary>
    public GuardianInteractionEntityView SpawnSheep(bool instantAppear = false) {
        Entity main = GameplayManager.instance.PlayerDefender.MainBase;
        Vector3 position = main.Position;
        position.x += main.marginBoundingSize.x + UnityEngine.Random.value * sheepSpawnDistanceFromBase;
        position.z += (UnityEngine.Random.value - 0.5f) * main.marginBoundingSize.y;
        NavMeshHit hit = new NavMeshHit();
        if (NavMesh.SamplePosition(position, out hit, 100f, NavMesh.AllAreas)) {
            position = hit.position;
        }

        if (!EntityBuildView.CheckIfCanBuildAtPos(position)) {
            BuildManager.instance.TryFindBuildPositionAround(ref position);
        }

        SheepView skin = GuardianInteractionEntityView.Spawn<SheepView>(whiteSheepSkinName, position);
        if (skin) {
            this.interactiveEntityCounter[GuardianInteractionEntityView.IType.Feed]++;
            this.sheeps.Add(skin);
            skin.onDestroy += OnSheepDestroy;
            skin.Trans.parent = InteractiveEntityContainer;
            if (instantAppear) skin.InstantAppear();
        }

        return skin;
    }

    /// <summary>
    /// Subscribes to the main pointer events, hides the evolve camera until an evolution needs it,
    /// and creates the per-type counters at zero.
    /// </summary>
    protected void Start() {
        //Listen to touch events
        Singleton<PointerController>.instance.eventMainPointerDown += OnPointerDown;
        Singleton<PointerController>.instance.eventMainPointerHold += OnPointerHold;
        Singleton<PointerController>.instance.eventMainPointerUp += OnPointerUp;
        if (vfxEvolveSmoke) {
            FXPoolController.PreloadEffect(vfxEvolveSmoke);
        }
        if (dragonEvolveCamera) {
            dragonEvolveCamera.gameObject.SetActive(false);
        }
        CanPickUp = true;
        interactiveEntityCounter = new Dictionary<GuardianInteractionEntityView.IType, int>();
        interactiveEntityCounter[GuardianInteractionEntityView.IType.Feed] = 0;
        interactiveEntityCounter[GuardianInteractionEntityView.IType.Fitness] = 0;
        interactiveEntityCounter[GuardianInteractionEntityView.IType.Happiness] = 0;
    }

    /// <summary>
    /// Unsubscribes only if the pointer controller still exists, since it may be torn down first on
    /// shutdown.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        if (Singleton<PointerController>.instance) {
            Singleton<PointerController>.instance.eventMainPointerDown -= OnPointerDown;
            Singleton<PointerController>.instance.eventMainPointerHold -= OnPointerHold;
            Singleton<PointerController>.instance.eventMainPointerUp -= OnPointerUp;
        }
    }

    /// <summary>
    /// Unity message sent after each scene load. It resets the tap and pickup counters and the
    /// interaction gates, then starts the deferred setup.
    /// </summary>
    private void OnLevelWasLoaded(int level) {
        dragonTapCounter = 0;
        sheepPickupCounter = 0;
        StartCoroutine(OnLevelWasLoadedCoroutine());
        canInteract = true;
        canUnstun = true;
    }

    /// <summary>
    /// Waits for the gameplay setup before spawning, then waits for the camera before hooking the
    /// dragon fade.
    /// </summary>
    IEnumerator OnLevelWasLoadedCoroutine() {
        while (GameplayManager.instance == null || GameplayManager.instance.GameSetup == null) {
            yield return null;
        }

        StartCoroutine(TrySpawnInteractiveEntitiessAndInitDragon(0f));
        while (CameraController.instance == null) {
            yield return null;
        }

        // Removing the handler before adding it keeps a single subscription when the same camera
        // instance survives several loads.
        CameraController.instance.onLookAtBaseCurveProgressChanged -= OnCameraLookAtBaseProgressChange;
        CameraController.instance.onLookAtBaseCurveProgressChanged += OnCameraLookAtBaseProgressChange;
    }

    /// <summary>
    /// Ignores presses outside build mode or while a building is being edited. It also ignores them
    /// when BuildManager forbids pickup, unless the GuardianFeed tutorial stage is active. On a
    /// hit, the pickup itself is deferred to TryPickupCoroutine.
    /// </summary>
    private void OnPointerDown(int pointerId, Vector2 screenPos) {
        if (!BasicNullCheckOk) {
            return;
        }

        bool tutorialIsActive = PersistentSingleton<TutorialManager>.instance != null &&
                                PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage != null &&
                                PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.stageType ==
                                TutorialStageType.GuardianFeed;
        var canPickupSomething = BuildManager.instance.CheckIfCanPickupSomething(pointerId);

        if (!GameplayManager.instance.GameSetup.isBuildMode ||
            BuildManager.instance.CurrentEditedBuildView != null || (!canPickupSomething && !tutorialIsActive)) {
            return;
        }

        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
        // While the tutorial blocks normal pickup, only objects on the TutorialLayer can be
        // grabbed.
        if (canPickupSomething == false && tutorialIsActive) {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask.GetMask("TutorialLayer"))) {
                GuardianInteractionEntityView guardianEntityView = hit.collider.gameObject.GetComponentInParent<GuardianInteractionEntityView>();
                if (guardianEntityView != null) {
                    currentPointerId = pointerId;
                    StartCoroutine(TryPickupCoroutine());
                }
            }
        }
        else {
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, interactiveEntityLayer | eggCastLayer)) {
                GuardianInteractionEntityView touchable = hit.collider.gameObject.GetComponentInParent<GuardianInteractionEntityView>();
                if (touchable) {
                    currentPointerId = pointerId;
                    StartCoroutine(TryPickupCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless a pointer is tracked. While carrying an entity, it refreshes the
    /// sheep-near-dragon highlight only for a hatched dragon that is ready to feed and not stunned.
    /// Otherwise it tries to pick up whatever entity lies under the pointer.
    /// </summary>
    private void OnPointerHold(int pointerId, Vector2 screenPos) {
        if (currentPointerId == -1 || User.LocalUser == null) {
            return;
        }

        if (HasPickedUpInteractiveEntity) {
            UserDragon dragon = User.LocalUser.GetCurrentDragon();
            if (dragon.stage > 1) {
                if (dragon.TimeLeftForFeed <= 0f && !dragon.isStunned) {
                    IsSheepCloseToDragon = CheckSheepCloseToDragon(currentPickedUpEntity);
                }
            }
        }
        else {
            if (CanPickUp && BasicNullCheckOk) {
                Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, interactiveEntityLayer)) {
                    GuardianInteractionEntityView entityView = hit.collider.gameObject.GetComponentInParent<GuardianInteractionEntityView>();
                    if (entityView) {
                        PickUp(entityView);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A release of the tracked pointer ends the carry and consumes the pointer-up event. It
    /// returns whether or not anything was dropped, so it is never also treated as a tap on the
    /// dragon.
    /// </summary>
    private void OnPointerUp(int pointerId, Vector2 screenPos) {
        if (currentPointerId == pointerId && !PointerController.IsMainPointerUpUsed) {
            // With a forced drop, releasing away from the dragon does nothing. currentPointerId
            // stays set and the entity remains held.
            if (forceDropOnDragon) {
                if (IsSheepCloseToDragon) {
                    currentPointerId = -1;
                    if (currentPickedUpEntity != null) {
                        DropInteractiveEntity(currentPickedUpEntity);
                        PointerController.UseMainPointerUpEvent();
                    }
                }
            }
            else {
                currentPointerId = -1;
                if (currentPickedUpEntity != null) {
                    DropInteractiveEntity(currentPickedUpEntity);
                    PointerController.UseMainPointerUpEvent();
                }
            }
            return;
        }

        if (!BasicNullCheckOk) {
            return;
        }

        // Tap handling requires build mode, no camera drag, no building being edited and
        // permission from BuildManager.
        if (CameraController.instance.IsDragged || !GameplayManager.instance.GameSetup.isBuildMode ||
            BuildManager.instance.CurrentEditedBuildView != null || !BuildManager.instance.CheckIfCanPickupSomething(pointerId)) {
            return;
        }

        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, interactiveEntityLayer | eggCastLayer)) {
            DragonView dragonView = hit.collider.gameObject.GetComponentInParent<DragonView>();
            if (dragonView != null && canInteract) {
                TryFeedEggOrSendTouch(dragonView);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then replays the hold logic at the pointer's current position, so a press
    /// can pick an entity up without a separate hold event. If the pointer was released in the
    /// meantime, currentPointerId is -1 and nothing happens.
    /// </summary>
    private IEnumerator TryPickupCoroutine() {
        yield return null;
        if (currentPointerId == -1) {
            yield break;
        }

        if (Singleton<PointerController>.instance.currentPointers[currentPointerId] != null) {
            Vector2 currentMousePos = Singleton<PointerController>.instance.currentPointers[currentPointerId].currentPos;
            OnPointerHold(currentPointerId, currentMousePos);
        }
    }

    /// <summary>
    /// Hands the pointer id to the entity, records it as carried, and sends one analytics
    /// checkpoint per entity type. Only sheep pickups are counted.
    /// </summary>
    private void PickUp(GuardianInteractionEntityView interactiveView) {
        interactiveView.OnBeingPickedUp(currentPointerId);
        currentPickedUpEntity = interactiveView;
        switch (interactiveView.Type) {
            case GuardianInteractionEntityView.IType.Feed:
                sheepPickupCounter++;
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.PickupSheep);
                break;
            case GuardianInteractionEntityView.IType.Fitness:
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.PickupFitnessDummy);
                break;
            case GuardianInteractionEntityView.IType.Happiness:
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.PickupHappinessBall);
                break;
            default:
                this.LogError("Really, error : {0}", interactiveView.Type);
                break;
        }
    }

    /// <summary>
    /// The carried entity is cleared first. The dragon reacts only if it is hatched, not stunned,
    /// and no request is pending. Needs are checked in priority order feed, training, happiness,
    /// and only the first pending need can be met. Example: if feeding is due, dropping a ball
    /// triggers nothing even when happiness is also due.
    /// </summary>
    private void DropInteractiveEntity(GuardianInteractionEntityView interactiveView) {
        currentPickedUpEntity = null;
        DragonView dragonView = DragonView.lastDragonView;
        UserDragon dragon = User.LocalUser.GetCurrentDragon();
        bool dragonHasReaction = false;
        if (!dragon.isStunned && canInteract && dragon.stage > 1) {
            DragonLevelInitData currentDragonLevelData = dragon.GetCurrentLevelInitData();
            bool dragonWillFeed = dragon.TrueFeedPoints < currentDragonLevelData.maxFeedPoints && dragon.TimeLeftForFeed <= 0f;
            bool dragonWillTraining = dragon.TrueTrainingPoints < currentDragonLevelData.maxTrainingPoints && dragon.TimeLeftForTraining <= 0f;
            bool dragonWillHappy = dragon.TrueHappinessPoints < currentDragonLevelData.maxHappinessPoints && dragon.TimeLeftForHappiness <= 0f;

            if (dragonWillFeed) {
                if (interactiveView.Type == GuardianInteractionEntityView.IType.Feed) {
                    if (CheckSheepCloseToDragon(interactiveView)) {
                        MakeDragonFeed();
                        dragonHasReaction = true;
                    }
                }
            }
            else if (dragonWillTraining) {
                if (interactiveView.Type == GuardianInteractionEntityView.IType.Fitness) {
                    Vector3 dragonPost = dragonView.Position;
                    Vector3 dragonForward = dragonView.RotationRoot.forward;
                    Vector3 pickupEntityPos = interactiveView.fingerKeepPoint.position;
                    // Squared distances avoid a square root. With minFeedRange 5, a dummy within 5
                    // units on the XZ plane (25 squared) counts.
                    float dist = (pickupEntityPos.ToVec2XZ() - dragonPost.ToVec2XZ()).sqrMagnitude;
                    if (dist <= minFeedRange * minFeedRange) {
                        MakeDragonTraining();
                        dragonHasReaction = true;
                    }
                }
            }
            else if (dragonWillHappy) {
                if (interactiveView.Type == GuardianInteractionEntityView.IType.Happiness) {
                    Vector3 dragonPost = dragonView.Position;
                    Vector3 dragonForward = dragonView.RotationRoot.forward;
                    Vector3 pickupEntityPos = interactiveView.fingerKeepPoint.position;
                    float dist = (pickupEntityPos.ToVec2XZ() - dragonPost.ToVec2XZ()).sqrMagnitude;
                    if (dist <= minFeedRange * minFeedRange) {
                        MakeDragonHappiness();
                        dragonHasReaction = true;
                    }
                }
            }
        }

        // The dragon view is passed only when the dragon reacted, and null otherwise.
        interactiveView.OnBeingDropped(dragonHasReaction ? dragonView : null);

        // Resetting the flag turns off the dragon's sheep-close reaction if it was on.
        IsSheepCloseToDragon = false;
    }

    /// <summary>
    /// Returns false for anything that is not a Feed entity.
    /// </summary>
    private bool CheckSheepCloseToDragon(GuardianInteractionEntityView interactiveView) {
        if (interactiveView.Type == GuardianInteractionEntityView.IType.Feed) {
            // This check runs at most once per second and otherwise returns the cached answer, so
            // the highlight does not flicker while the sheep is dragged. The threshold also shifts
            // with the last answer. With minFeedRange 5, a sheep becomes close at an x offset of
            // 4.5 or less and stays close until the offset passes 5.5. Only the absolute x offset
            // from the dragon is compared, on either side.
            if (lastSheepCloseToDragonUpdate + 1f < Time.time) {
                lastSheepCloseToDragonUpdate = Time.time;
                float offsetSign = lastSheepWasClose ? 0.5f : -0.5f;
                lastSheepWasClose = Mathf.Abs(interactiveView.fingerKeepPoint.position.x - DragonView.lastDragonView.Position.x) <=
                                    minFeedRange + offsetSign;
            }

            return lastSheepWasClose;
        }

        return false;
    }

    /// <summary>
    /// Taps within one second of the previous accepted tap are ignored. An egg still on feed
    /// cooldown shows a clock cloud for five seconds. The tap animation plays in every case, and
    /// the tap checkpoint and counter are recorded whether the dragon is stunned or not.
    /// </summary>
    private void TryFeedEggOrSendTouch(DragonView dragonView) {
        if (lastTouchTime + 1f > Time.time) {
            return;
        }

        lastTouchTime = Time.time;

        UserDragon dragon = User.LocalUser.GetCurrentDragon();

        if (dragon.TimeLeftForFeed > 0f && dragon.stage == 1) {
            GUIBuildDragon3D.instance.ShowClockCloudForTime(5f);
        }

        dragonView.OnTouch();

        if (dragon.isStunned) {
            if (canUnstun) {
                canUnstun = false;
                // canUnstun is restored by both the success and the failure callback. The view is
                // un-stunned immediately without waiting for the reply.
                BackendServices.instance.RespawnDragon(() => {
                    Debug.Log($"Dragon is unsunned");
                    canUnstun = true;
                }, () => {
                    canUnstun = true;
                });
                DragonView.lastDragonView.OnIsStunnedChange(false);
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.UnstunDragon);
            }
        }
        else {
            if (canInteract) {
                PlayWithDragon(dragonView);
            }
        }

        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.TapDragon);
        dragonTapCounter++;
    }

    /// <summary>
    /// An egg that is ready to feed and below max feed points is fed. An egg that is ready but
    /// already full gets no action. An egg on cooldown, or any hatched dragon, opens the guardian
    /// menu once the tutorial is finished.
    /// </summary>
    private void PlayWithDragon(DragonView dragonView) {
        UserDragon dragon = User.LocalUser.GetCurrentDragon();
        DragonLevelInitData currentDragonLevelData = dragon.GetCurrentLevelInitData();
        if (dragon.stage == 1 && dragon.TimeLeftForFeed <= 0f) {
            if (dragon.TrueFeedPoints < currentDragonLevelData.maxFeedPoints) {
                FeedEgg(dragonView, dragon);
            }
        }
        else if (User.LocalUser.TutorialFinished) {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.GuardianMenu);
        }
    }

    /// <summary>
    /// MakeDragonHappiness, MakeDragonTraining and MakeDragonFeed block interaction until the
    /// backend replies. On success they try a level-up, while the UI and dragon animation start
    /// right away.
    /// </summary>
    private void MakeDragonHappiness() {
        this.Log("MakeDragonHappiness");
        canInteract = false;
        BackendServices.instance.HappinessDragon(GuardianInteractionCallbackOnSuccess, GuardianInteractionCallbackOnFailure);
        GUIBuildDragon3D.instance.OnDragonHappiness(1.5f);
        DragonView.lastDragonView.OnHappy();
        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.HappinessDragon);
    }

    private void MakeDragonTraining() {
        this.Log("MakeDragonTraining");
        canInteract = false;
        BackendServices.instance.TrainDragon(GuardianInteractionCallbackOnSuccess, GuardianInteractionCallbackOnFailure);
        GUIBuildDragon3D.instance.OnDragonTrain(1.5f);
        DragonView.lastDragonView.OnTrain();
        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.TrainDragon);
    }

    private void MakeDragonFeed() {
        this.Log("MakeDragonFeed");
        GUIBuildDragon3D.instance.OnDragonFeed(1.5f);
        canInteract = false;
        BackendServices.instance.FeedDragon(GuardianInteractionCallbackOnSuccess, GuardianInteractionCallbackOnFailure);
        DragonView.lastDragonView.OnFeed();
        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.FeedDragonWithSheep);
    }

    /// <summary>
    /// Raised as soon as an egg-feed input is accepted, before the backend request is sent.
    /// </summary>
    public event Action onFeedEggInputCatch;

    /// <summary>
    /// Success goes to OnFeedEgg instead of the shared callback, so the egg gets its own touch
    /// reaction and event.
    /// </summary>
    private void FeedEgg(DragonView dragonView, UserDragon userDragon) {
        canInteract = false;
        if(onFeedEggInputCatch != null) {
            onFeedEggInputCatch.Invoke();
        }
        BackendServices.instance.FeedDragon(OnFeedEgg, GuardianInteractionCallbackOnFailure);
    }

    /// <summary>
    /// Reopens interaction after a failed request so the player can try again.
    /// </summary>
    private void GuardianInteractionCallbackOnFailure() {
        canInteract = true;
    }

    /// <summary>
    /// Reopens interaction and immediately attempts a level-up with the latest dragon data.
    /// </summary>
    private void GuardianInteractionCallbackOnSuccess() {
        canInteract = true;
        TryLevelUpDragon(DragonView.lastDragonView);
    }

    private void OnFeedEgg() {
        this.Log("OnFeedEgg");
        canInteract = true;

        // When no level-up happens, the egg plays its touch reaction with the true flag instead.
        if(DragonView.lastDragonView && !TryLevelUpDragon(DragonView.lastDragonView)) {
            DragonView.lastDragonView.OnTouch(true);
        }

        if(onDragonEggFeed != null) {
            onDragonEggFeed();
        }
        GUIBuildDragon3D.instance.OnDragonFeed(1.5f);
    }

    /// <summary>
    /// Passes the dragon's level and the zero-based index of the first evolved level.
    /// SetCurrentEggViewStage passes level - 1 instead. Example: with the first evolved level at
    /// 1-based position 4, the second argument is 3 in both.
    /// </summary>
    private void SetNextEggViewStage(DragonView dragonView, UserDragon userDragon) {
        dragonView.SetEggStage(userDragon.level, CalcEggEvolveLevel() - 1);
    }

    private void SetCurrentEggViewStage(DragonView dragonView, UserDragon userDragon) {
        dragonView.SetEggStage(userDragon.level - 1, CalcEggEvolveLevel() - 1);
    }

    /// <summary>
    /// Returns the 1-based position of the first level whose stage is above 1. Example: stages 1,
    /// 1, 1, 2 give 4. It returns 1 if no level qualifies.
    /// </summary>
    private int CalcEggEvolveLevel() {
        for(int i = 0; i < PersistentSingleton<InitDataManager>.instance.DragonLevels.Count; i++) {
            DragonLevelInitData dragonLevelInitData = PersistentSingleton<InitDataManager>.instance.DragonLevels[i];
            if(dragonLevelInitData.stage > 1) {
                return i + 1;
            }
        }
        return 1;
    }

    /// <summary>
    /// Removes the entity and decrements its counter. It schedules a respawn after
    /// GameSettings.sheepSpawnInterval only while this manager is alive and active and the game is
    /// still in build mode. OnBallDestroy and OnSheepDestroy follow the same pattern.
    /// </summary>
    private void OnDummyDestroy(MiscUnitView obj) {
        sheeps.Remove(obj as GuardianInteractionEntityView);
        interactiveEntityCounter[GuardianInteractionEntityView.IType.Fitness]--;
        // Unity's this != null test catches a destroy event arriving after this manager was itself
        // destroyed.
        if (PersistentSingleton<InitDataManager>.instance != null && this != null && gameObject.activeSelf && GameplayManager.instance!=null && GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            StartCoroutine(TrySpawnDummy(PersistentSingleton<InitDataManager>.instance.GameSettings.sheepSpawnInterval));
        }
    }

    private void OnBallDestroy(MiscUnitView obj) {
        sheeps.Remove(obj as GuardianInteractionEntityView);
        interactiveEntityCounter[GuardianInteractionEntityView.IType.Happiness]--;
        if (PersistentSingleton<InitDataManager>.instance != null && this != null && gameObject.activeSelf && GameplayManager.instance!=null && GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            StartCoroutine(TrySpawnBall(PersistentSingleton<InitDataManager>.instance.GameSettings.sheepSpawnInterval));
        }
    }

    private void OnSheepDestroy(MiscUnitView sheep) {
        this.sheeps.Remove(sheep as GuardianInteractionEntityView);
        this.interactiveEntityCounter[GuardianInteractionEntityView.IType.Feed]--;
        if (PersistentSingleton<InitDataManager>.instance != null && this != null && gameObject.activeSelf && GameplayManager.instance!=null && GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            StartCoroutine(TrySpawnSheeps(PersistentSingleton<InitDataManager>.instance.GameSettings.sheepSpawnInterval));
        }
    }

    /// <summary>
    /// Sheep are topped up first, and TrySpawnSheeps checks for build mode itself. In build mode it
    /// waits for the dragon view. An egg only has its view stage set, while a hatched dragon also
    /// gets its dummy and ball.
    /// </summary>
    private IEnumerator TrySpawnInteractiveEntitiessAndInitDragon(float waitTime) {
        if (waitTime > 0) {
            yield return new WaitForSeconds(waitTime);
        }

        yield return TrySpawnSheeps(0);
        if (GameplayManager.instance.GameSetup.isBuildMode) {
            yield return new WaitWhile(() => DragonView.lastDragonView == null);
            UserDragon userDragon = User.LocalUser.GetCurrentDragon();
            if (userDragon.stage == 1) {
                SetCurrentEggViewStage(DragonView.lastDragonView, userDragon);
            }
            else {
                yield return TrySpawnDummy(0);
                yield return TrySpawnBall(0);
            }
        }
    }

    /// <summary>
    /// Fades the dragon as the camera looks toward the base. alpha = 1.1 - 1.2 × progress, so it
    /// stays opaque up to progress 1/12, reaches 0.5 at progress 0.5, and is clamped to 0 past
    /// 11/12.
    /// </summary>
    private void OnCameraLookAtBaseProgressChange(float progress) {
        if(DragonView.lastDragonView == null) {
            return;
        }
        float alpha = Mathf.Lerp(1.1f, -0.1f, progress);
        if (alpha >= 1f) {
            alpha = 1f;
            // The default shader is restored only if one was captured during an earlier fade.
            if (dragonDefaultShader) {
                DragonView.lastDragonView.MainRenderer.material.SetColor("_Color", Color.white);
                DragonView.lastDragonView.MainRenderer.material.shader = dragonDefaultShader;
            }

            // At full opacity the real stun state is shown again. During the fade, the stun
            // visuals are forced off.
            DragonView.lastDragonView.OnIsStunnedChange(User.LocalUser.GetCurrentDragon().isStunned);
        }
        else {
            if (alpha < 0f) {
                alpha = 0f;
            }
            DragonView.lastDragonView.MainRenderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alpha));
            // Captures the default shader only on the first switch, so the alpha shader is never
            // stored as the default.
            if (DragonView.lastDragonView.MainRenderer.material.shader != dragonAlphaShader) {
                dragonDefaultShader = DragonView.lastDragonView.MainRenderer.material.shader;
                DragonView.lastDragonView.MainRenderer.material.shader = dragonAlphaShader;
                DragonView.lastDragonView.MainRenderer.material.EnableKeyword("COLORIZE");
            }

            DragonView.lastDragonView.OnIsStunnedChange(false);
        }
    }

    /// <summary>
    /// A zero wait spawns immediately. A wait under 0.01 also makes the entity appear instantly, so
    /// initial spawns pop in while timed respawns animate. It spawns one ball per frame until the
    /// counter reaches maxBallCount. TrySpawnDummy works the same way.
    /// </summary>
    private IEnumerator TrySpawnBall(float waitTime) {
        if (waitTime!=0) {
            yield return new WaitForSeconds(waitTime);
        }

        if (GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            while (interactiveEntityCounter[GuardianInteractionEntityView.IType.Happiness] < maxBallCount) {
                SpawnBall(waitTime<0.01f);
                yield return null;
            }
        }
    }

    private IEnumerator TrySpawnDummy(float waitTime) {
        if (waitTime != 0) {
            yield return new WaitForSeconds(waitTime);
        }

        if (GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            while (interactiveEntityCounter[GuardianInteractionEntityView.IType.Fitness] < maxDummyCount) {
                SpawnDummy(waitTime < 0.01f);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same loop as TrySpawnBall, capped by GameSettings.maxSheepCount.
    /// </summary>
    private IEnumerator TrySpawnSheeps(float waitTime) {
        if (waitTime != 0) {
            yield return new WaitForSeconds(waitTime);
        }

        if (GameplayManager.instance.GameSetup != null && GameplayManager.instance.GameSetup.isBuildMode) {
            while (interactiveEntityCounter[GuardianInteractionEntityView.IType.Feed] <
                   PersistentSingleton<InitDataManager>.instance.GameSettings.maxSheepCount) {
                SpawnSheep(waitTime < 0.01f);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Does nothing unless the stage changed. The evolve camera is aimed using per-stage arrays
    /// indexed by newViewStage - 2, so newViewStage must be at least 2. The new dragon is created
    /// hidden, the old one is destroyed only after the new one exists, and the new one is shown
    /// only after the old one's destroy callback has fired.
    /// </summary>
    public IEnumerator OnDragonLevelUpCoroutine(bool stageChanged, DragonView oldDragonView, int newViewStage, bool useFakeSkinAsNext = false) {
        if(stageChanged) {
            bool newDragonViewIsCreated = false;
            bool oldDragonIsDestroyed = false;
            if(dragonEvolveCamera) {
                dragonEvolveCamera.gameObject.SetActive(true);
                dragonEvolveCamera.transform.position = oldDragonView.transform.position + offsetForEachStage[newViewStage - 2];
                dragonEvolveCamera.transform.LookAt(oldDragonView.transform);
                Rect newViewportRect = dragonEvolveCamera.rect;
                newViewportRect.y = viewportYForEachStage[newViewStage - 2];
                dragonEvolveCamera.rect = newViewportRect;
                GUIBuild.instance.dragonEvolveWindow.ShowDragonEvolveStart(newViewStage, dragonEvolveCamera);
            }

            oldDragonView.AnimController.SetBool("isStartEvolving", true);
            Action<UserDragon, bool, bool> onNewDragonViewCreated = null;
                // Reacts only to the creation done for this evolution. It removes itself and hides
                // the new DragonView.lastDragonView until the old dragon has gone.
                onNewDragonViewCreated = delegate(UserDragon userDragon, bool isAfterEvolve, bool useFake) {
                    if(isAfterEvolve) {
                        GameplayManager.instance.PlayerDefender.onDragonCreated -= onNewDragonViewCreated;
                        newDragonViewIsCreated = true;
                        DragonView.lastDragonView.Entity.gameObject.SetActive(false);
                    }
                };
                Action<DragonView> onDragonViewBeingDestroyed = null;
                // The destroy notification sets the flag that ends the second wait loop. The
                // handler removes itself when the destroyed view is the old dragon.
                onDragonViewBeingDestroyed = delegate(DragonView dragonView) {
                    if(oldDragonView == dragonView) {
                        oldDragonView.onViewBeingDestroyed -= onDragonViewBeingDestroyed;
                    }
                    oldDragonIsDestroyed = true;
                };
                oldDragonView.onViewBeingDestroyed += onDragonViewBeingDestroyed;
                GameplayManager.instance.PlayerDefender.onDragonCreated += onNewDragonViewCreated;
                // DefendSettings.dragon is refreshed from the user before the new view is created
                // from it.
                GameplayManager.instance.DefendSettings.dragon = User.LocalUser.GetCurrentDragon();
                GameplayManager.instance.PlayerDefender.CreateBuildModeDragon(isAfterEvolve: true, useFakeSkinAsNext: useFakeSkinAsNext);
                yield return new WaitForSeconds(oldDragonView.DragonSkin.disappearWhenEvolveDelay);
                if(vfxEvolveSmoke) {
                    FXPoolController.CreateFxEffect(vfxEvolveSmoke, FXPoolController.Transform, oldDragonView.transform.position, oldDragonView.transform.rotation);
                }

            while (!newDragonViewIsCreated) {
                yield return null;
            }
            Destroy(oldDragonView.Entity.gameObject);

            while (!oldDragonIsDestroyed) {
                yield return null;
            }
            DragonView.lastDragonView.Entity.gameObject.SetActive(true);
            DragonView.lastDragonView.AnimController.SetBool("isFinishEvolving", true);
            // Waits the skin's wake-up time, or 3 seconds when the new dragon has no skin, before
            // showing the finish window.
            yield return new WaitForSeconds(DragonView.lastDragonView.DragonSkin == null ? 3f : DragonView.lastDragonView.DragonSkin.wakeUpAfterEvolveTime);
            GUIBuild.instance.dragonEvolveWindow.ShowDragonEvolveFinish();
        }
    }

    /// <summary>
    /// Reuses element 0 of the per-stage camera arrays for the scripted FTUE evolution. That is the
    /// same entry the real evolution uses for stage 2.
    /// </summary>
    public void ShowDragonFTUELevelUp(Action<Camera, Mover, Mover> onFinish = null) {
        int oldDragonLevel = 1;
        GameplayManager.instance.PlayerDefender.CreateFakeEvolveScene(
            ftueFakeEvolveRoot,
            ftueFakeEvolveSpawnPos,
            dragonEvolveCamera,
            viewportYForEachStage[oldDragonLevel - 1],
            offsetForEachStage[oldDragonLevel - 1],
            onFinish,
            vfxEvolveSmoke
        );
    }

    /// <summary>
    /// Runs only in build mode. It passes the current dragon view and the stage read from
    /// DefendSettings.dragon.
    /// </summary>
    public void OnDragonLevelUp(bool stageChanged) {
        if(GameplayManager.instance.GameSetup.isBuildMode) {
            StartCoroutine(OnDragonLevelUpCoroutine(stageChanged, DragonView.lastDragonView, GameplayManager.instance.DefendSettings.dragon.stage));
        }
    }

    /// <summary>
    /// On success the rename event is raised before onSuccess. On failure onFail is passed straight
    /// through to the backend.
    /// </summary>
    public void ChangeGuardianName(string newName, Action onSuccess, Action onFail) {
        BackendServices.instance.RenameDragon(newName, () => {
            if (onDragonNameChange != null) {
                onDragonNameChange(newName);
            }

            onSuccess();
        }, onFail);
    }

    /// <summary>
    /// Used to require drops to land near the dragon. See the pointer-up handling.
    /// </summary>
    public void ForceDropOnDragon(bool force) {
        this.forceDropOnDragon = force;
    }
}
