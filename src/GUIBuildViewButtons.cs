/*
 * Backs the floating confirm, cancel, rotate, storage, info, evolve and rearm buttons shown over
 * the map element being edited. SetTarget stores the element and anchors the buttons 6 units above
 * it. It also works out whether evolving and rearming are possible, and the rearm flag then picks
 * the matching button layout. Property setters notify bound views; the visibility setters notify
 * only when the value changes. Start subscribes to card-exp changes so the evolve state refreshes,
 * and OnDestroy removes that subscription. RearmAll sends one backend request per disarmed trap
 * and waits for each reply before sending the next.
 */
using System.Collections;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.Settings;
using UnityEngine;
using UnityEngine.UI;
using Entity = Core.InGameModels.Entity;
using EntityInstance = Core.Settings.EntityInstance;

public class GUIBuildViewButtons : GUIViewModel {
    [SerializeField]
    FollowTransformOnCanvas followComponent;
    [SerializeField]
    MapGridElement mapGridElement;
    public Canvas canvas;

    [Header("Button set")]
    public GUIBuildButtonsSet set2Buttons;
    public GUIBuildButtonsSet set3Buttons;
    public GUIBuildButtonsSet set4Buttons;

    Coroutine DelayedShowCor;
    Coroutine rearmAllCor;
    
    bool showStaticStorageButton;
    bool showRearmAllButton;
    Material evolveIconMaterial;
    bool canEvolve;
    bool confirmButtonVisibility;
    bool cancelButtonVisibility;
    bool toStorageButtonVisibility;

    public int fakeRearmCost = 100;

    public bool ShowStaticStorageButton {
        get { return showStaticStorageButton; }
        set {
            showStaticStorageButton = value;
            // Setting either optional button flag rebuilds the layout before notifying bindings.
            UpdateButtonSet();
            NotifyProperty("ShowStaticStorageButton", showStaticStorageButton);
        }
    }

    public bool ShowRearmAllButton {
        get { return showRearmAllButton; }
        set {
            showRearmAllButton = value;
            UpdateButtonSet();
            NotifyProperty("ShowRearmAllButton", showRearmAllButton);
        }
    }

    public Material EvolveIconMaterial
    {
        get { return evolveIconMaterial; }
        set
        {
            evolveIconMaterial = value;
            NotifyProperty("EvolveIconMaterial", this.EvolveIconMaterial);
        }
    }

    public bool CanEvolve
    {
        get { return this.canEvolve; }
        set
        {
            this.canEvolve = value;
            this.NotifyProperty("CanEvolve", this.CanEvolve);
        }
    }

    public bool ConfirmButtonVisibility {
        get { return confirmButtonVisibility; }
        set {
            // Notifies only on an actual change, so repeated equal assignments send no update.
            if (value != confirmButtonVisibility) {
                confirmButtonVisibility = value;
                NotifyProperty("ConfirmButtonVisibility", ConfirmButtonVisibility);
            }
        }
    }

    public bool CancelButtonVisibility {
        get { return cancelButtonVisibility; }
        set {
            if (value != cancelButtonVisibility) {
                cancelButtonVisibility = value;
                NotifyProperty("CancelButtonVisibility", CancelButtonVisibility);
            }
        }
    }

    public bool ToStorageButtonVisibility {
        get { return toStorageButtonVisibility; }
        set {
            if (value != toStorageButtonVisibility) {
                toStorageButtonVisibility = value;
                NotifyProperty("ToStorageButtonVisibility", ToStorageButtonVisibility);
            }
        }
    }

    public void SetTarget(MapGridElement element)
    {
        // Targets of any other field type are ignored, and the previous target stays in place.
        if (element.GridFieldType == MapGridFieldType.EntityBuildView)
        {
            SetTargetEntityBuildView((EntityBuildView)element);
        }
        else if (element.GridFieldType == MapGridFieldType.Growable || element.GridFieldType == MapGridFieldType.Decoration)
        {
            SetTargetBuildableEnvironment((BuildableEnvironment)element);
        }
    }

    public void ShowButtons() {
        ConfirmButtonVisibility = true;
        Animator.Play("Show");
    }

    public override void Hide() {
        Animator.Play("Hide");
        ConfirmButtonVisibility = false;
        CancelButtonVisibility = false;
        ToStorageButtonVisibility = false;

        // The bottom bar comes back only when the main menu has view models.
        if (Singleton<GUIBuild>.instance.MainMenuController.MenuViewModels.Count > 0)
        {
            Singleton<GUIBuild>.instance.ShowBottomBar();
        }
    }

    public void OnConfirm() {
        // Both the build manager and the element must allow leaving edit mode before editing
        // stops.
        if (DestroyableSingleton<BuildManager>.instance.CanToggleEdit && mapGridElement.CanToggleEdit)
        {
            mapGridElement.StopEditing();
        }
    }

    public void OnCancel() {
        mapGridElement.CancelEditing();
    }

    public void OnRotateLeft() {
        DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.RotateLeft();
    }

    public void OnRotateRight() {
        DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.RotateRight();
    }

    public void OnToStorage() {
        if (mapGridElement.GridFieldType == MapGridFieldType.EntityBuildView) {
            DestroyableSingleton<BuildManager>.instance.RemoveEntity(((EntityBuildView)mapGridElement).Entity);
        } else if (mapGridElement.GridFieldType == MapGridFieldType.Growable) {

            // A growable leaves edit mode before it is removed; a decoration has no storage action
            // here.
            mapGridElement.CancelEditing();
            PersistentSingleton<GrowableSpawnManager>.instance.RemoveGrowable((Growable)mapGridElement);
        }
    }

    public void OnInfo()
    {
        // Assumes the target is an entity and finds its card by the entity's package name.
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCardInfo(PersistentSingleton<BackendServices>.instance.LinkedCards[((EntityBuildView)mapGridElement).Entity.PackageName], ParentWindow.None);
    }

    public void OnLevelUp()
    {
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowEvolve(PersistentSingleton<BackendServices>.instance.LinkedCards[((EntityBuildView)mapGridElement).Entity.PackageName], ParentWindow.None);
    }

    public void OnRearmAll() {
        // Ignored while a rearm run holds the handle.
        if (rearmAllCor != null) {
            return;
        }

        rearmAllCor = StartCoroutine(RearmAll());
    }

    /// <summary>
    /// Left empty; the buttons appear through ShowButtons instead.
    /// </summary>
    public override void Show() {

    }

    void SetTargetEntityBuildView(EntityBuildView target)
    {
        mapGridElement = target;
        followComponent.SetTarget(target.Trans, new Vector3(0, 6, 0), canvas);
        SetEvolveState();
        bool canRearm = target.Entity.IsTrap;

        // The rearm button is offered only for a trap not being placed from the stash, and only
        // when at least one of the player's traps is disarmed. With three traps and one disarmed,
        // it is shown.
        if (!canRearm || DestroyableSingleton<BuildManager>.instance.EditItemFromStash) {
            ShowRearmAllButton = false;
        }
        else {
            int disarmedTraps = 0;
            foreach (Entity establishedGameEntity in Player.LocalPlayer.Entities) {
                if (!establishedGameEntity.IsArmed && establishedGameEntity.IsTrap) {
                    ++disarmedTraps;
                }
            }
            ShowRearmAllButton = disarmedTraps > 0;
        }
    }

    void SetTargetBuildableEnvironment(BuildableEnvironment target)
    {
        mapGridElement = target;
        followComponent.SetTarget(target.Trans, new Vector3(0, 6, 0), canvas);
        ShowRearmAllButton = false;
    }

    void UpdateButtonSet() {

        int numberOfButtons = 0;

        if (ShowStaticStorageButton) {
            numberOfButtons++;
        }
        if (ShowRearmAllButton) {
            numberOfButtons++;
        }
        

        // The two fixed buttons plus each optional one; with both flags set this is 4.
        int totalButtons = numberOfButtons + 2;
        // All sets are turned off first so that exactly one layout is active afterwards.
        set2Buttons.gameObject.SetActive(false);
        set3Buttons.gameObject.SetActive(false);
        set4Buttons.gameObject.SetActive(false);

        switch (totalButtons)
        {
            case 2:

                set2Buttons.gameObject.SetActive(true);
                break;

            case 3:

                set3Buttons.gameObject.SetActive(true);
                break;

            case 4:

                set4Buttons.gameObject.SetActive(true);
                break;
            default:

                Debug.LogError("Check pls, totalButton= " + totalButtons);
                break;
        }
    }

    IEnumerator RearmAll() {
        foreach (Entity e in Player.LocalPlayer.Entities) {
            if (!e.IsArmed && e.IsTrap) {
                bool pass = false;
                // Sends the trap's current x/z position and yaw with armed set to true.
                PersistentSingleton<BackendServices>.instance.UpdateEntityInstance(e.DefendSettingsInstanceId,
                    new EntityInstance(
                        e.EntityCodeName, new Vector2(e.transform.position.x, e.transform.position.z), e.transform.rotation.eulerAngles.y, true,
                        new EntitySettings(), null),
                    () => {
                        rearmAllCor = null;
                        // Only a success arms the trap locally and updates its visuals; a failure
                        // leaves it disarmed.
                        e.Arm();
                        e.EntityBuildView.SkinAnimator.SetBool("isArmed", true);
                        e.EntityBuildView.EntitySkin.SetupTrapVisualState(true);
                        pass = true;
                    },
                    () => {
                        rearmAllCor = null;
                        pass = true;
                    });

                // Either reply sets pass, so the loop moves on to the next trap.
                while (!pass) {
                    yield return null;
                }
            }
        }
    }

    private void SetEvolveState()
    {
        bool levelUpPossible = PersistentSingleton<BackendServices>.instance.LinkedCards[((EntityBuildView)mapGridElement).Entity.InitData.packageName].CanUpgrade();
        // A trap that cannot be upgraded gets the grayscale icon material; an upgradable one gets
        // no override.
        this.EvolveIconMaterial = levelUpPossible ? null : PersistentSingleton<MaterialsManager>.instance.GrayscaleIcons;
        this.CanEvolve = levelUpPossible;
    }

    private void OnUserCardExpChange(string name, int value)
    {
        // The evolve state is refreshed only while something is being edited.
        if (DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView == null) return;
        this.SetEvolveState();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;
    }

    void Start() {
        GlobalResponse.onUserCardExpChange += OnUserCardExpChange;
    }
}
