/*
 * Runs a rotating pedestal of hero slots from which the player picks a starting hero. Show loads
 * one skin per entry of the game settings' hero selection list into the slots in order, makes slot
 * 1 the front and subscribes to pointer events; Hide restores the skins and unsubscribes. A
 * horizontal swipe, or a tap on a neighbouring slot, calls Rotate, which moves frontSlotIndex and
 * adds one slot's angle to pedestalRotationTarget. Update eases the pedestal toward that target
 * every frame and keeps the skins facing the camera. ConfirmBackend sends the front hero to the
 * backend and blocks input until the confirmed event has fired or the request has failed.
 */
using Core.Enums;
using Core.InitData;
using Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Heroes selection group.
/// Contain all logic is needed to provide heroes selection :
/// - instantiate heroes (<see cref="EntitySkin"/>) from <see cref="InitDataManager"/>
/// - make path from one hero to another
/// - display heroes on camera
/// - track rotation of group with user input
/// - etc.
/// </summary>
public class HeroGroup : MonoBehaviour {

    [Tooltip("Time out to custom confirm event")]
    public float delayTillConfirmEvent = 5;

    public bool IsPedestalRotating { get; private set; }

    /// <summary>
    /// Occured when an frontSlot is choosen
    /// </summary>
    public Action<string> onHeroChoiceChanged;

    /// <summary>
    /// Occured when frontSlot a hero was confirmed by backend response after AddUserStartHero
    /// </summary>
    public Action<string> onHeroChoiceBackendConfirmed;

    /// <summary>
    /// Factor to rotate pedestal
    /// </summary>
    public float pedestalRotationFactor = 0.1f;

    [Tooltip("Group of heroes")]
    public Transform pedestal;

    [Tooltip("List of heroes")]
    public HeroSelectionSlot[] slots;

    /// <summary>
    /// Hero front
    /// </summary>
    public HeroSelectionSlot FrontSlot {
        get {
            // Rotate keeps frontSlotIndex within [0, slots.Length), and Show sets it to 1.
            return slots[frontSlotIndex];
        }
    }

    // the camera resource itself
    public Camera cam;

    #region Input
    // Swipe settings
    [Header("Swipe settings")]
    [SerializeField]
    float minDragDsitanceToSwipe = 40;
    #endregion

    // private systems
    Vector3 pedestalRotationTarget;
    Quaternion pedestalCurrentRotation;
    int frontSlotIndex;
    /// <summary>
    /// Holds each skin's original animator controller. ProcessSkin stores it when it swaps in the
    /// lobby controller and removes it again when it restores the original.
    /// </summary>
    Dictionary<EntitySkin, RuntimeAnimatorController> defaultAnimControllers = new Dictionary<EntitySkin, RuntimeAnimatorController>();

    Vector2 dragStartPosition;
    /// <summary>
    /// Sign of the current swipe: 1 for a drag to the right, -1 for a drag to the left, and 0 while
    /// the drag is still below the threshold.
    /// </summary>
    int swipeDirection;
    /// <summary>
    /// Time of the last drag stop that ended a swipe; OnPointerUp ignores releases for 0.1 s after
    /// it.
    /// </summary>
    float lastDragStopTime;
    bool isWaitingForResponse;
    bool isBlockingInput;
    /// <summary>
    /// Is in command to change <see cref="EntitySkin"/>?
    /// </summary>
    bool IsBlockingInput
    {
        get
        {
            return isBlockingInput;
        }
        set
        {
            // The flag is mirrored to the hero selection UI when that UI exists, so both stop
            // reacting while a choice is being saved.
            isBlockingInput = value;

            if (PersistentSingleton<GUICommon>.instance != null && PersistentSingleton<GUICommon>.instance.heroSelectionUI != null) {
                PersistentSingleton<GUICommon>.instance.heroSelectionUI.IsBlockingInput = isBlockingInput;
            }
        }
    }

    public void Start() {
    }

    private void Reset() {
        if (pedestal == null) {
            // Editor reset fills empty references by searching all children, inactive ones
            // included: the first transform whose name contains Pedestal, and every slot
            // component.
            pedestal = base.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name.Contains("Pedestal"));
        }

        if (slots == null || slots.Length == 0) {
            slots = base.GetComponentsInChildren<HeroSelectionSlot>(true);
        }

    }

    /// <summary>
    /// Send <see cref="GameSparks"/> request to save choosen <see cref="EntitySkin"/>
    /// </summary>
    public void ConfirmBackend() {
        // Nothing is sent when the front slot has no hero code name.
        if (FrontSlot.HeroCodeName != null) {
            IsBlockingInput = true;
            isWaitingForResponse = true;
            // The throbber stays up until one of the two callbacks clears isWaitingForResponse.
            LoadingThrobber.instance.WaitFor(() => isWaitingForResponse == false);
            PersistentSingleton<BackendServices>.instance.AddUserStartHero(Card.SimpleToCardCodeName(FrontSlot.HeroCodeName), () => {
                // On success, input stays blocked; the coroutine unblocks it only after the delay
                // and the confirmed event.
                StartCoroutine(OnHeroChoiceBackendConfirmed());
                isWaitingForResponse = false;
            }, () => {
                this.LogError("Failed to AddUserStartHero");
                // On failure, input is unblocked at once and no event is raised.
                IsBlockingInput = false;
                isWaitingForResponse = false;
            });
        }
    }

    private IEnumerator OnHeroChoiceBackendConfirmed() {
        UpdateAnimation(FrontSlot);

        if (delayTillConfirmEvent > 0) {
            // A realtime wait, so Time.timeScale does not change the delay.
            yield return new WaitForSecondsRealtime(delayTillConfirmEvent);
        }

        // Swipes and taps cannot move the front slot during the wait, because their handlers check
        // IsBlockingInput, which is still true here.
        if (onHeroChoiceBackendConfirmed != null)
            onHeroChoiceBackendConfirmed(FrontSlot.HeroCodeName);

        IsBlockingInput = false;
    }

    private void RegisterEvents(bool reg) {
        // Handlers are always removed first, so calling this with true twice does not subscribe
        // them twice. The double negation turns the instance into a bool to test that it exists.
        if (!! Singleton<PointerController>.instance) {
            Singleton<PointerController>.instance.eventMainPointerUp -= OnPointerUp;
            Singleton<PointerController>.instance.eventMainPointerDragStart -= OnPointerDragStart;
            Singleton<PointerController>.instance.eventMainPointerDragMove -= OnPointerDragMove;
            Singleton<PointerController>.instance.eventMainPointerDragStop -= OnPointerDragStop;
        }

        if (reg) {
            Singleton<PointerController>.instance.eventMainPointerUp += OnPointerUp;
            Singleton<PointerController>.instance.eventMainPointerDragStart += OnPointerDragStart;
            Singleton<PointerController>.instance.eventMainPointerDragMove += OnPointerDragMove;
            Singleton<PointerController>.instance.eventMainPointerDragStop += OnPointerDragStop;
        }
    }

    private void OnPointerDragStop(int pointerId, Vector2 screenPos) {
        if (IsBlockingInput) {
            return;
        }

        // A swipe to the right (1) turns the pedestal left, and a swipe to the left (-1) turns it
        // right. A value of 0 means the drag never passed the threshold, so nothing rotates.
        switch (this.swipeDirection) {
            case 1:
                RotatePedestalLeft();
                break;
            case -1:
                RotatePedestalRight();
                break;
        }

        if (swipeDirection != 0) {
            // Only real swipes record the time, so ordinary taps are not suppressed afterwards.
            lastDragStopTime = Time.time;
        }

        this.swipeDirection = 0;
    }

    private void OnPointerDragStart(int pointerId, Vector2 screenPos) {
        if (IsBlockingInput) {
            return;
        }

        this.dragStartPosition = screenPos;
        this.swipeDirection = 0;
    }

    private void OnPointerDragMove(int pointerId, Vector2 screenPos) {
        if (IsBlockingInput) {
            return;
        }

        var sdp = screenPos - this.dragStartPosition;

        // A move is below the threshold when the horizontal offset is under half the setting (20
        // px with the default 40) or the squared offset is under the setting. The start point then
        // drifts toward the pointer by Time.deltaTime on each move, so a slow drag keeps resetting
        // its own baseline.
        if (Mathf.Abs(sdp.x) < minDragDsitanceToSwipe * 0.5f || sdp.sqrMagnitude < minDragDsitanceToSwipe) {
            //если недостаточная амплитуда смещения - смещаем стартовую позицию.
            this.dragStartPosition = Vector2.Lerp(dragStartPosition, screenPos, Time.deltaTime);
            return;
        } else {

            // Once past the threshold, the direction is the sign of the horizontal offset, and it
            // is recomputed on every later move.
            this.swipeDirection = (int)Mathf.Sign(sdp.x);
        }
    }

    // unregister events

    private void OnDisable() {
        // Hide deactivates the object and so triggers this as well; removing the handlers a second
        // time changes nothing.
        RegisterEvents(false);
    }

    public void Hide() {
        gameObject.SetActive(false);

        foreach (var slot in slots) {
            if (slot.HeroSkin != null) {
                // Puts the skin back on the Default layer and restores its cached controller
                // before the slot drops its reference.
                ProcessSkin(slot.HeroSkin, false);
                slot.Init(null, null);
            }
        }

        // Cleared only after the controllers are restored; see the ProcessSkin(false) calls above,
        // which read this cache.
        defaultAnimControllers.Clear();
        
        PersistentSingleton<InputManager>.instance.IsGUIBlocked = false;
        RegisterEvents(false);
    }

    /// <summary>
    /// Rotate <see cref="pedestal"/> by one item right
    /// </summary>
    public void RotatePedestalRight() {
        // One step is a full turn divided by the slot count, for example 72 degrees for five
        // slots.
        Rotate(1, 360.0f / slots.Length);
    }

    /// <summary>
    /// Rotate <see cref="pedestal"/> by one item left
    /// </summary>
    public void RotatePedestalLeft() {
        Rotate(-1, 360.0f / slots.Length);
    }

    /// <summary>
    /// dir 1 (right) lowers frontSlotIndex and dir -1 (left) raises it. The C# remainder can be
    /// negative, hence the wrap: with four slots and index 0, dir 1 gives (0 - 1) % 4 = -1, which
    /// wraps to 3. Empty slots are then skipped in up to slots.Length - 1 further steps, each
    /// adding another step to the target angle so the pedestal turns past them.
    /// </summary>
    private void Rotate(int dir, float amount) {
        int prevIndex = frontSlotIndex; //store for other logic

        if (slots.Length == 0) {
            this.LogWarn("Slots.lenght == 0");
            return;
        }

        // Remove marker
        slots[frontSlotIndex].HeroSkin.rendererSettings.markerTransform.gameObject.SetActive(false);

        // Rotate pedestal
        pedestalRotationTarget.z += dir * amount;

        // Rotete to next hero
        // Get a new frontSlotIndex
        frontSlotIndex = (frontSlotIndex - dir) % slots.Length;

        // Loop offset
        if (frontSlotIndex < 0) {
            frontSlotIndex += slots.Length;
        }

        // Skip missing heroes
        for (int try_skip = slots.Length - 1; slots[frontSlotIndex].HeroSkin == null && try_skip > 0; --try_skip) {
            // Rotate pedestal
            pedestalRotationTarget.z += dir * amount;

            // Rotete to next hero
            // Get a new frontSlotIndex
            frontSlotIndex = (frontSlotIndex - dir) % slots.Length;

            // Loop offset
            if (frontSlotIndex < 0) {
                frontSlotIndex += slots.Length;
            }
        }

        // Add marker
        slots[frontSlotIndex].HeroSkin.rendererSettings.markerTransform.gameObject.SetActive(true);

        // The change event fires only when the index really moved. With a single loaded hero, the
        // skips complete a full turn back to the same slot, so no event is raised.
        if (prevIndex != frontSlotIndex && onHeroChoiceChanged != null)
            onHeroChoiceChanged.Invoke(this.FrontSlot.HeroCodeName); //событие переключения героя
    }

    private void OnDestroy() {
        // Detaches the hero selection UI from this group and hides its top text, provided the GUI
        // singleton still exists.
        if (!!PersistentSingleton<GUICommon>.instance ) {
            PersistentSingleton<GUICommon>.instance.heroSelectionUI.RegisterEvents(this, false);
            PersistentSingleton<GUICommon>.instance.heroSelectionUI.DisplayTopText = false;
        }
    }

    public void Show() {
        PersistentSingleton<InputManager>.instance.IsGUIBlocked = true;
        gameObject.SetActive(true);

        // Slots are filled in list order. Entries without init data, or whose prefab fails to
        // load, are skipped without using a slot, so i counts filled slots only.
        var list = PersistentSingleton<InitDataManager>.instance.GameSettings.heroSelectionList;
        int i = 0;

        foreach (var heroCodeName in list) {
            var data = PersistentSingleton<InitDataManager>
                .instance.Heroes.Find(x => x.entityCodeName == heroCodeName);

            if (data == null) {
                this.LogError("Initdata null for {0}", heroCodeName);
                continue;
            }

            // Pick prefab for missing skin
            string package = data.skinNames.Count > 0 ? data.skinNames[0] : data.packageName;

            // Stops at the first entry that has data but finds no free slot left.
            if (i >= slots.Length) {
                this.LogError("Not enough slot for all available heros");
                break;
            }

            // Load new skin and init it into the correct slot
            var skin = AssetPool.LoadPrefabInstance<EntitySkin>(package, slots[i].transform.position, Quaternion.identity, false);
            if (skin == null) {
                this.LogError(
                    "Failed to load {0}", package
                    );
                continue;
            }

            slots[i].Init(heroCodeName, skin);

            //слот занят - применяем визуальные компоненты.
            ProcessSkin(skin, true);

            ++i;
        }

        // Set default value in to the null skins
        for (; i < slots.Length; i++) {
            slots[i].Init(null, null);
        }

        // Only the target is reset; Update then eases the pedestal back from its current rotation
        // to zero.
        pedestalRotationTarget = new Vector3(0, 0, 0); // set shortestPedestalRotationStep by rotating y
        // Slot 1 must hold a loaded skin at this point, since its marker is switched on without a
        // null check.
        frontSlotIndex = 1;

        // Add marker
        slots[frontSlotIndex].HeroSkin.rendererSettings.markerTransform.gameObject.SetActive(true);
        
        RegisterEvents(true);

        PersistentSingleton<GUICommon>.instance.heroSelectionUI.RegisterEvents(this, true);
        PersistentSingleton<GUICommon>.instance.heroSelectionUI.DisplayTopText = true;
        // Shows the description of the initial front hero, with a fallback text when the
        // localization key is missing.
        PersistentSingleton<GUICommon>.instance.heroSelectionUI.FrontHeroDescription
            = LocalizationService.Instance.Get(Card.AnyToDescriptionLocalizationKey(this.FrontSlot.HeroCodeName), "description not found for " + this.FrontSlot.HeroCodeName);
    }
    
    private Color GetColorOf(CustomRarityToColors raritiesToColors, Rarity rarity) {
        // A colour from the skin's own rarity mapping wins when it yields a value; otherwise the
        // shared particle colour for that rarity is used.
        if (raritiesToColors != null) {
            Color? mRV = raritiesToColors.Convert(rarity);
            if (mRV.HasValue) {
                return mRV.Value;
            }
        }
        return RarityToColor.ConvertForParticles(rarity);
    }

    private void SetColorBasedOnRarity(EntitySkin skin, Rarity rarity)
    {
        RendererSettings settings = skin.rendererSettings;
        Color color = GetColorOf(settings.raritiesToColors, rarity);
        RefreshRendererPropertyBlock(settings.mainRenderer, color);

        for (int i = 0; i < settings.otherRenderers.Length; i++)
            RefreshRendererPropertyBlock(settings.otherRenderers[i], color);
    }

    private void RefreshRendererPropertyBlock(Renderer renderer, Color color) {
        // For each material that has the emission property, a new block carrying the colour is set
        // on the renderer. A renderer with no such material keeps its current block.
        foreach (var mat in renderer.materials) {
            if (mat != null && mat.HasProperty("_EmissionCol")) {
                var bprops = new MaterialPropertyBlock();
                bprops.SetColor("_EmissionCol", color);
                renderer.SetPropertyBlock(bprops);
            }
        }
    }

    /// <summary>
    /// toUse true prepares a skin for the selection scene and false undoes it. This covers the
    /// layer, the animator controller, the marker (hidden while in use) and the blob shadow (shown
    /// while in use); the aura colour is only set when the skin is put to use.
    /// </summary>
    private void ProcessSkin(EntitySkin skin, bool toUse) {
        // Set layer

        // set layer to render them properly
        // toUse - Use layers by flag
        if (toUse) {
            // Skins take this object's layer while in the selection scene and return to Default
            // when released.
            if (skin.transform.gameObject.layer != this.gameObject.layer) {
                skin.transform.SetLayer(this.gameObject.layer);
            }

            // Change color of aura
            SetColorBasedOnRarity(skin, skin.rendererSettings.heroSelectionSceneSkinRarity);

            // Set hero outline
            LobbyAnimatorContainer lac = skin.GetComponent<LobbyAnimatorContainer>();
            if (!!lac) {
                // cache the animator controller and set LobbyAnimatorContainer clip to animator
                this.defaultAnimControllers[skin] = skin.animSettings.animator.Animator.runtimeAnimatorController;

                // Set outline width to heroes
                skin.rendererSettings.mainRenderer.material.SetFloat("_OutlineWidth", 2f);

                skin.animSettings.animator.Animator.runtimeAnimatorController = lac.controller;
            } else {
                this.LogError("Skin does not contain animator for lobby");
            }
        } else {
            // to default layer

            var layer = LayerMask.NameToLayer("Default");
            if (skin.transform.gameObject.layer != layer) {
                skin.transform.SetLayer(layer);
            }

            // restore animator controller
            LobbyAnimatorContainer lac = skin.GetComponent<LobbyAnimatorContainer>();
            if (!!lac) {
                RuntimeAnimatorController animController = null;

                // The controller is restored only when a cached one exists, and the entry is
                // removed, so the cache holds only skins still in use.
                if (this.defaultAnimControllers.TryGetValue(skin, out animController)) {
                    skin.animSettings.animator.Animator.runtimeAnimatorController = animController;
                    this.defaultAnimControllers.Remove(skin);
                }
            }
        }

        // Marker
        skin.rendererSettings.markerTransform.gameObject.SetActive(!toUse);
        
        // Blob shadow
        skin.rendererSettings.blobShadowRenderer.enabled = toUse;
    }

    private void UpdateAnimation(HeroSelectionSlot selected) {
        foreach (var slot in slots) {
            if (slot.HeroSkin == null) {
                continue;
            }

            var chosen = slot == selected;
            // Both flags are set on every loaded skin, so the chosen hero and all the others
            // switch animation together.
            slot.HeroSkin.animSettings.animator.SetBool("IsChosen", chosen);
            slot.HeroSkin.animSettings.animator.SetBool("OtherIsChosen", !chosen);
        }
    }

    private void Update() {
        // keep heroes rotated straight at camera
        Vector3 camPos = this.cam.transform.position;

        for (int i = 0; i < slots.Length; ++i) {
            var skin = slots[i].HeroSkin;

            if (!!skin)
            {
                Vector3 direction = camPos - skin.transform.position;
                // Height is flattened so skins only turn around the vertical axis toward the
                // camera.
                direction.y = 0.0f;
                direction.Normalize();

                skin.transform.rotation = Quaternion.LookRotation(direction);
            }
        }

        //  Animate pedestal rotation from curretn rotation to rotation target 
        Quaternion targetRotation = Quaternion.Euler(pedestalRotationTarget);
        // Each frame closes a fixed fraction of the remaining gap (0.1 by default), so the motion
        // slows as it nears the target.
        this.pedestalCurrentRotation = Quaternion.Lerp(this.pedestalCurrentRotation, targetRotation, pedestalRotationFactor);
        pedestal.localRotation = pedestalCurrentRotation;

        // The pedestal counts as rotating while more than one degree remains.
        if (Quaternion.Angle(pedestalCurrentRotation, targetRotation) > 1.0f) {
            this.IsPedestalRotating = true;
        } else {
            this.IsPedestalRotating = false;
        }
    }

    public void DeselectHero() {
    }

    public void SelectHero(HeroSelectionSlot slot) {
        int selectedSlotIndex = -1;
        int slotsLength = slots.Length;

        for (int i = 0; i < slotsLength; ++i) {
            if (slot == slots[i]) {
                selectedSlotIndex = i;
                break;
            }
        }

        if (selectedSlotIndex == -1) {
            this.LogError("Error");
            return;
        }

        int diff = (selectedSlotIndex - frontSlotIndex);
        // Maps the index difference into [-1, slotsLength - 2] so that neighbours across the
        // wrap-around read as ±1. With five slots and front 0, selecting slot 4 gives diff 4 and
        // (4 + 1 + 5) % 5 - 1 = -1, which turns right and lowers the index to 4.
        int diffAbs = (diff + 1 + slotsLength) % (slotsLength) - 1;

        switch (diffAbs) {
            case 0:
                break;
            case 1:
                RotatePedestalLeft();
                break;
            case -1:
                RotatePedestalRight();
                break;
            // Slots more than one place away are not reached by a tap; only an error is logged.
            default:
                this.LogError("Error");
                break;
        }
    }

    private void OnPointerUp(int pointerId, Vector2 screenPos) {
        if (IsBlockingInput) {
            return;
        }

        //если цикл начался до 0.1 сек, то не учитываем событие
        if (lastDragStopTime + 0.1f > Time.time) {
            return;
        }

        RaycastHit raycastHit;
        Ray ray = cam.ScreenPointToRay(screenPos.ToVec3XY());

        // Only colliders on the UI3D layer are hit. The hit collider is matched against each
        // slot's bcollider, and a hit on anything else does nothing.
        if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity, LayerMask.GetMask("UI3D"))) {

            HeroSelectionSlot slot = this.slots.FirstOrDefault(x => x.bcollider == raycastHit.collider);
            if (slot == null) {
                return;
            }

            SelectHero(slot);
        }
    }
}
