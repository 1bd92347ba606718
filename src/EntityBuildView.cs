/*
 * Drives one placed entity through the base-building edit flow on a hex map grid. When editing
 * starts, the skin's materials are swapped for grayscale-plus-outline copies and the entity is
 * snapped to the nearest hex field. Pointer drags then move the entity toward a candidate field,
 * and the view is tinted enabled or disabled depending on whether that field can be built on.
 * StopEditing stores the placement in BuildManager and moves the grid occupancy; CancelEditing
 * restores the recorded transform. Both end in PutBuildToGround, which puts the original materials
 * back. Initialize and a finished LoadSkin must both run before StartEditing, because editing
 * reads the material arrays that InitSkinSetup captures.
 */
using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using Core;
using Core.Enums;
using Core.InitData;
using Core.InGameModels;
using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Occupies exactly one MapGrid field, recorded in takenFieldCoordinates. It is registered on the
/// grid in Initialize and released in OnDestroy.
/// </summary>
public class EntityBuildView : MapGridElement
{
    [Header("GameObject ref")]
    public Transform skinContainer;
    public GameObject buildViewBlob;
    public BuildViewRotate rotateCircle;
    public BuildViewFrame moveFrame;

    [Header("Misc")]
    public Transform spawnVFXPrefab;
    public AudioEvent spawnAudio;

    [Header("Materials")]
    public Material grayscaleMaterial;
    public Material grayscaleParticleMaterial;
    public Material outlineMaterial;
    public Material range180Material;
    public Material range360Material;

    public const float frameBoxHeight = 3f;

    private Animator animator;
    private EntitySkin entitySkin;
    /// <summary>
    /// Write through State rather than this field so that OnStateChanged runs and the animator and
    /// blob follow the change.
    /// </summary>
    private EntityBuildState state;
    /// <summary>
    /// Difference between the entity position and the first drag hit, captured in OnDragStart.
    /// Adding it back during the drag keeps the entity from jumping so that its pivot sits under
    /// the pointer.
    /// </summary>
    private Vector3 hitOffset;
    /// <summary>
    /// Material arrays captured in InitSkinSetup and reassigned in PutBuildToGround. StartEditing
    /// reads their textures to build the grayscale copies.
    /// </summary>
    private Material[] originalMainMaterials;
    /// <summary>
    /// Kept index-aligned with rendererSettings.otherRenderers: entry i holds the materials of
    /// renderer i.
    /// </summary>
    private List<Material[]> originalOtherMaterials;
    private NavMeshObstacle[] navmeshObstacles;
    private Vector3 oldPosition;
    private Quaternion oldRotation;
    private Renderer rangeRenderer;
    private List<Collider> collidingTriggers = new List<Collider>();
    private EntityInitData initData;
    /// <summary>
    /// -1 means no drag is in progress. Any other value is the pointer id that started the current
    /// drag.
    /// </summary>
    private int dragPointerId = -1;

    /// <summary>
    /// Candidate field while editing. It changes as the entity is dragged and only becomes the
    /// occupied field when StopEditing succeeds.
    /// </summary>
    private Vector2 currentFieldCoordinates;
    /// <summary>
    /// Field held when the current edit began, set at the end of StartEditing. StopEditing compares
    /// it with the candidate to decide whether grid occupancy must move.
    /// </summary>
    private Vector2 previousFieldCoordinates = new Vector2(-1, -1);
    /// <summary>
    /// Field this view has taken in MapGrid. MapGridPosition, CanBuild and OnDestroy read it.
    /// </summary>
    private Vector2 takenFieldCoordinates;

    public Vector2 CurrentFieldCoordinates => currentFieldCoordinates;
    public Vector2 TakenFieldCoordinates => takenFieldCoordinates;
    public Animator SkinAnimator { get; protected set; }
    public bool WasDragged { get; set; }
    public Entity Entity { get; protected set; }
    /// <summary>
    /// Depends on the collider size set in InitSkinSetup from the skin's bounds.
    /// </summary>
    public float Height => boxCollider.size.y;

    /// <summary>
    /// Looked up lazily from children and cached. The `this != null` test uses Unity's
    /// destroyed-object comparison, so a destroyed view skips the lookup.
    /// </summary>
    public EntitySkin EntitySkin
    {
        get
        {
            if (entitySkin == null && gameObject != null && this != null)
            {
                entitySkin = GetComponentInChildren<EntitySkin>();
            }
            return entitySkin;
        }
    }

    public override bool IsEditing
    {
        get { return state == EntityBuildState.Edit; }
    }
    public bool IsDragged
    {
        get { return dragPointerId > -1; }
    }
    /// <summary>
    /// True when the candidate field is the one this view already holds, so it can be dropped back
    /// in place, or when MapGrid reports the field free. It returns false while any required
    /// reference is missing.
    /// </summary>
    public bool CanBuild
    {
        get
        {
            if (Trans == null || moveFrame == null || MapSettings.instance == null) return false;
            
            bool canBuild = true;
            canBuild = currentFieldCoordinates == takenFieldCoordinates || MapGrid.instance.IsFieldFree(currentFieldCoordinates);
            return canBuild;
        }
    }

    /// <summary>
    /// Toggling is blocked while this view or its rotate circle is being dragged, and always for
    /// the main base.
    /// </summary>
    public override bool CanToggleEdit
    {
        get { return !IsDragged && !rotateCircle.IsDragged && !Entity.IsMainBase; }
    }

    /// <summary>
    /// Assigning the current value again is ignored, so OnStateChanged only sees real transitions.
    /// </summary>
    public EntityBuildState State
    {
        get { return state; }
        set
        {
            if (state != value)
            {
                var oldState = state;
                state = value;
                OnStateChanged(oldState, state);
            }
        }
    }

    /// <summary>
    /// Uses the skin's rarity-to-color mapping when it exists and yields a Color for this rarity.
    /// Otherwise it falls back to the particle color table.
    /// </summary>
    public Color RarityColor
    {
        get
        {
            if (this.EntitySkin.rendererSettings.raritiesToColors != null)
            {
                if (this.EntitySkin.rendererSettings.raritiesToColors.Convert(Entity.Rarity) is Color rarityColor) return rarityColor;
            }

            return RarityToColor.ConvertForParticles(Entity.Rarity);
        }
    }
    /// <summary>
    /// Truncates the stored float coordinates to ints.
    /// </summary>
    public override Vector2Int MapGridPosition
    {
        get { return new Vector2Int((int)takenFieldCoordinates.x, (int)takenFieldCoordinates.y); }
    }
    public override MapGridFieldType GridFieldType
    {
        get { return MapGridFieldType.EntityBuildView; }
    }

    /// <summary>
    /// Static check of a world point with three tests: it must be inside the build area, there must
    /// be a NavMesh point within 1 unit on any area (mask -1), and no collider on the
    /// BuildMoveFrame layer may lie under it.
    /// </summary>
    public static bool CheckIfCanBuildAtPos(Vector3 position)
    {
        if (!MapSettings.instance.IsPointInBuildArea(position))
        {
            return false;
        }

        NavMeshHit navHit;
        if (!NavMesh.SamplePosition(position, out navHit, 1f, -1))
        {
            return false;
        }

        RaycastHit hit;
        // Casts down from 100 units above the point so that frames standing on the point are hit
        // from above. Any hit means another build frame occupies the spot.
        if (Physics.Raycast(position + Vector3.up * 100, Vector3.down, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("BuildMoveFrame")))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Needs Awake to have run, since it uses the animator, and needs the entity's position to be
    /// set. The entity's field is registered and taken here, before any editing.
    /// </summary>
    public void Initialize(Entity entity)
    {
        Entity = entity;

        initData = InitDataManager.instance.GetUnitData(entity.CodeName, true);
        navmeshObstacles = GetComponentsInChildren<NavMeshObstacle>();
        // Obstacles start disabled so the build view does not carve the NavMesh.
        if (navmeshObstacles != null)
        {
            foreach (NavMeshObstacle navmeshObstacle in navmeshObstacles)
            {
                navmeshObstacle.enabled = false;
            }
        }
        // The range mesh is created hidden; ShowRange reveals it during editing.
        GenerateRangeMesh();
        // The animator runs only in edit mode and is turned back on by OnStateChanged.
        animator.enabled = false;
        moveFrame.frameBG.localScale = Vector3.one * MapGrid.instance.hexScale;
        
        takenFieldCoordinates = MapGrid.instance.FindClosestField(Entity.Position);
        MapGrid.instance.Register(this);
        MapGrid.instance.Take(takenFieldCoordinates, this);
    }

    /// <summary>
    /// Changes only the candidate field. It neither moves the entity nor touches grid occupancy;
    /// that happens in StopEditing.
    /// </summary>
    public void ManualMoveTo(Vector2 hexCooridinate)
    {
        currentFieldCoordinates = hexCooridinate;
    }
    
    /// <summary>
    /// Asynchronous: the new skin replaces the old one only in OnFinishedSkinPreloading, once the
    /// prefab is preloaded.
    /// </summary>
    public void LoadSkin(string skinName)
    {
        AssetPool.Preload<GameObject>(
            new AssetKey[] { new AssetKey(skinName, AssetType.SkinPrefab) }, 
            () => OnFinishedSkinPreloading(skinName), 
            BundlePreloadType.DownloadAndPreload, 
            BundleDownloadPriority.High);
    }

    /// <summary>
    /// Sets _EmissionCol to RarityColor through a property block, so shared materials are left
    /// unchanged. A renderer has one block, so several matching materials all end up with the same
    /// color.
    /// </summary>
    public void RefreshRendererPropertyBlock(Renderer renderer)
    {
        foreach (Material sharedMaterial in renderer.sharedMaterials)
        {
            if (sharedMaterial.HasProperty("_EmissionCol"))
            {
                MaterialPropertyBlock props = new MaterialPropertyBlock();
                props.SetColor("_EmissionCol", RarityColor);
                renderer.SetPropertyBlock(props);
            }
        }
    }

    /// <summary>
    /// ColorizeDefault runs first so the frame does not briefly show a leftover disabled tint.
    /// </summary>
    public void ShowBuildFrame()
    {
        ColorizeDefault();
        moveFrame.gameObject.SetActive(true);
    }

    public void HideBuildFrame()
    {
        moveFrame.gameObject.SetActive(false);
    }

    public void ShowRange()
    {
        ColorizeDefault();
        if (rangeRenderer)
        {
            rangeRenderer.gameObject.SetActive(true);
        }
    }

    public void HideRange()
    {
        if (rangeRenderer)
        {
            rangeRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false if already editing. Any other view in edit mode is stopped first, so at most
    /// one view is edited through BuildManager at a time.
    /// </summary>
    public override bool StartEditing(bool fromStash = false)
    {
        if (IsEditing)
        {
            return false;
        }
        if (BuildManager.instance.CurrentEditedBuildView != null && BuildManager.instance.CurrentEditedBuildView != this)
        {
            BuildManager.instance.CurrentEditedBuildView.StopEditing();
        }
        // The pre-edit transform is recorded for CancelEditing02 to restore.
        oldPosition = Entity.Position;
        oldRotation = Entity.Trans.rotation;
        collidingTriggers.Clear();
        BuildManager.instance.EditItemFromStash = fromStash;
        BuildManager.instance.CurrentEditedBuildView = this;
        GUIBuild.instance.BuildViewButtons.ShowButtons();
        UpdateCurrentFieldCoordinatedInGridView(Entity.Position);
        State = EntityBuildState.Edit;
        // Snaps yaw to a multiple of 60 degrees to match the hex directions and
        // RotateLeft/RotateRight. For example, 95 gives 95/60 = 1.58, which rounds to 2, so the
        // yaw becomes 120.
        Entity.Trans.rotation = Quaternion.Euler(new Vector3(0, (Mathf.Round(Entity.Trans.rotation.eulerAngles.y / 60) * 60), 0));

        try
        {
            // Each original slot becomes two: an even slot with a grayscale material carrying the
            // original texture, and an odd outline slot. For example, 3 materials become 6.
            Material[] grayscaleMats = new Material[originalMainMaterials.Length * 2];
            for (var i = 0; i < originalMainMaterials.Length; i++)
            {
                grayscaleMats[i * 2] = new Material(grayscaleMaterial.shader);
                if (originalMainMaterials != null && originalMainMaterials.Length > 0)
                {
                    grayscaleMats[i * 2].mainTexture = originalMainMaterials[i].mainTexture;
                }
                grayscaleMats[i * 2 + 1] = new Material(outlineMaterial.shader);
                grayscaleMats[i * 2 + 1].SetFloat("_OutlineWidth", 0.05f);
            }
            this.EntitySkin.rendererSettings.mainRenderer.materials = grayscaleMats;
            var originalOtherMaterialsCount = originalOtherMaterials.Count;
            // Particle renderers get only the grayscale particle material (multiplicator 1). Other
            // renderers get a grayscale-plus-outline pair per slot, as for the main renderer.
            for (var j = 0; j < originalOtherMaterialsCount; j++)
            {
                var renderer = this.EntitySkin.rendererSettings.otherRenderers[j];
                var isParticleSystemRenderer = renderer.GetType() == typeof (ParticleSystemRenderer);
                var originalMaterial = originalOtherMaterials[j];
                var multiplicator = isParticleSystemRenderer ? 1 : 2;
                var mats = new Material[multiplicator * originalMaterial.Length];
                for (var i = 0; i < originalMaterial.Length; i++)
                {
                    mats[i * multiplicator] = new Material(isParticleSystemRenderer ? grayscaleParticleMaterial.shader : grayscaleMaterial.shader);
                    mats[i * multiplicator].mainTexture = originalMaterial[i].mainTexture;
                    if (!isParticleSystemRenderer)
                    {
                        mats[i * multiplicator + 1] = new Material(outlineMaterial.shader);
                        mats[i * multiplicator + 1].SetFloat("_OutlineWidth", 0.05f);
                    }
                }
                this.EntitySkin.rendererSettings.otherRenderers[j].materials = mats;
            }
        }
        catch (Exception e)
        {
            // Errors are logged and editing still proceeds with whatever materials were assigned
            // before the failure.
            Debug.LogError(e);
        }

        ShowRange();
        ShowBuildFrame();
        ColorizeEnabled();
        // The frame collider is solid while editing and goes back to being a trigger in
        // PutBuildToGround.
        moveFrame.moveFrameCollider.isTrigger = false;
        WasDragged = false;
        // Recorded after UpdateCurrentFieldCoordinatedInGridView snapped the entity, so it is the
        // field the edit started from.
        previousFieldCoordinates = currentFieldCoordinates;

        return true;
    }

    /// <summary>
    /// Refuses when not editing, when a drag just ended (unless noInputMode), or while the camera
    /// is being dragged. WasDragged is cleared either way, so only the first call after a drag is
    /// swallowed.
    /// </summary>
    public override bool CancelEditing(bool noInputMode = false)
    {
        if (!IsEditing || (!noInputMode && WasDragged) || CameraController.instance.IsDragged)
        {
            WasDragged = false;
            return false;
        }
        var entityBuildView = BuildManager.instance.CurrentEditedBuildView;
        BuildManager.instance.CurrentEditedBuildView = null;
        // An item placed from the stash has no earlier placement to return to, so it is removed
        // instead of restored.
        if (BuildManager.instance.EditItemFromStash)
        {
            BuildManager.instance.RemoveEntityInstance(entityBuildView.Entity);
            BuildManager.instance.ResetEditItemFromStash();
        }
        else
        {
            // The restore is deferred to the end of the frame by CancelEditing02.
            StartCoroutine(CancelEditing02());
        }
        WasDragged = false;

        return true;
    }

    /// <summary>
    /// A candidate that cannot be built turns into a cancel, so an invalid placement is never
    /// stored.
    /// </summary>
    public override bool StopEditing(bool noInputMode = false)
    {
        if (!CanBuild)
        {
            return CancelEditing(false);
        }
        if (!IsEditing || (!noInputMode && WasDragged) || CameraController.instance.IsDragged)
        {
            WasDragged = false;
            return false;
        }
        // An instance id of -1 means the entity has never been stored, so it is added. Otherwise
        // it is updated only when position or rotation actually changed.
        if (Entity.DefendSettingsInstanceId == -1)
        {
            BuildManager.instance.AddEntityInstance(Entity);
        }
        else if (Entity.Position != oldPosition || Entity.Trans.rotation != oldRotation)
        {
            BuildManager.instance.UpdateEntityInstance(Entity);
        }
        BuildManager.instance.CurrentEditedBuildView = null;
        
        if (BuildManager.instance.EditItemFromStash)
        {
            BuildManager.instance.ResetEditItemFromStash();
        }

        PutBuildToGround();

        WasDragged = false;

        // Occupancy moves only when the field changed: the start field is freed, the candidate is
        // taken, and takenFieldCoordinates follows.
        if (previousFieldCoordinates != currentFieldCoordinates)
        {
            MapGrid.instance.Free(previousFieldCoordinates);
            MapGrid.instance.Take(currentFieldCoordinates, this);
            takenFieldCoordinates = currentFieldCoordinates;
        }

        return true;
    }

    /// <summary>
    /// A tap first tries to finish an active edit. If StopEditing declines, a tap on the view's own
    /// box collider or frame colliders starts editing.
    /// </summary>
    public void OnPointerUp(int pointerId, Vector2 screenPos, RaycastHit hit)
    {
        if (PointerController.IsMainPointerUpUsed)
        {
            return;
        }
        
        if (!CanToggleEdit) return;
        
        if (StopEditing(false))
        {
            return;
        }

        if (boxCollider != null && hit.collider.Equals(boxCollider) || hit.collider.Equals(moveFrame.marginBoundsCollider) || hit.collider.Equals(moveFrame.moveFrameCollider))
        {
            StartEditing(false);
        }
    }

    /// <summary>
    /// The drag pointer id is stored even when the raycast misses. In that case hitOffset keeps its
    /// value from the previous drag.
    /// </summary>
    public void OnDragStart(int pointerId, Vector2 screenPos, Vector3 hitPoint)
    {
        dragPointerId = pointerId;
        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)BuildManager.instance.buildViewRaycastMask))
        {
            // Moves the shared BuildManager raycast collider to the hit point.
            BuildManager.instance.raycastCollider.position = hit.point;
            hitOffset = Entity.Position - hit.point;
        }
    }

    /// <summary>
    /// Only acts if a drag was started. It snaps the entity to the nearest field and sets
    /// WasDragged, so the next StopEditing or CancelEditing called with noInputMode false returns
    /// false and clears the flag.
    /// </summary>
    public void OnDragStop(int pointerId, Vector2 screenPos)
    {
        if (dragPointerId != -1)
        {
            WasDragged = true;
            Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)BuildManager.instance.terrainRaycastMask))
            {
                Vector3 relativePosition = new Vector3(hit.point.x + hitOffset.x, 0, hit.point.z + hitOffset.z);
                UpdateCurrentFieldCoordinatedInGridView(relativePosition);
            }
            CheckPosition();
        }

        dragPointerId = -1;
    }

    /// <summary>
    /// Ignores other pointers and any drag made outside edit mode.
    /// </summary>
    public void OnDragMove(int pointerId, Vector2 screenPos)
    {
        if (dragPointerId != pointerId || !IsEditing)
        {
            return;
        }
        Ray ray = CameraController.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)BuildManager.instance.terrainRaycastMask))
        {
            // Y is forced to 0, so placement is computed on the ground plane from the terrain hit
            // plus the grab offset.
            var relativePosition = new Vector3(hit.point.x + hitOffset.x, 0, hit.point.z + hitOffset.z);
            var hexCoordinates = MapGrid.instance.FindClosestField(relativePosition);
            var hexPosition = MapGrid.instance.FieldCoordinatesToPos(hexCoordinates);
            
            // Snaps to the field centre only within a quarter of the field size; otherwise the
            // entity follows the pointer freely. For example, with fieldSize 2, any point within
            // 0.5 of a centre snaps to it.
            if (Vector3.Distance(hexPosition, relativePosition) < (MapGrid.instance.fieldSize / 4))
            {
                Entity.Position = hexPosition;
                if (currentFieldCoordinates != hexCoordinates)
                {
                    currentFieldCoordinates = hexCoordinates;   
                    BuildViewMapGrid.Current.SetTarget(this);
                }
            }
            else
            {
                Entity.Position = relativePosition;
            }
            
            // Scrolls the camera when the pointer nears the screen edge, using a value of 10.
            CameraController.instance.RTSOffsetUpdate(screenPos.ToVec3XY(), 10f);
        }

        CheckPosition();
    }

    /// <summary>
    /// Outside edit mode the tint is left unchanged.
    /// </summary>
    public void CheckPosition()
    {
        if (IsEditing)
        {
            if (CanBuild)
            {
                ColorizeEnabled();
            }
            else
            {
                ColorizeDisabled();
            }
        }
    }

    public void ColorizeDefault()
    {
        moveFrame.moveFrameRenderer.material.color = BuildManager.instance.enabledColor;
        if (moveFrame.moveFrameBGRenderer)
            moveFrame.moveFrameBGRenderer.material.color = BuildManager.instance.enabledColor;
        if (moveFrame.moveFrameParticles)
            moveFrame.moveFrameParticles.startColor = BuildManager.instance.enabledColor;
    }
    
    /// <summary>
    /// Reading renderer.materials gives per-renderer material instances in Unity, so tinting here
    /// does not change shared assets.
    /// </summary>
    public void ColorizeEnabled()
    {
        for (var i = 0; i < this.EntitySkin.rendererSettings.mainRenderer.materials.Length; i++)
        {
            this.EntitySkin.rendererSettings.mainRenderer.materials[i].color = BuildManager.instance.enabledColor;
        }
        foreach (var renderer in this.EntitySkin.rendererSettings.otherRenderers)
        {
            for (var j = 0; j < renderer.materials.Length; j++)
            {
                renderer.materials[j].color = BuildManager.instance.enabledColor;
            }
        }

        moveFrame.moveFrameRenderer.material.color = BuildManager.instance.enabledColor;
        if (moveFrame.moveFrameBGRenderer)
            moveFrame.moveFrameBGRenderer.material.color = BuildManager.instance.enabledColor;
        if (moveFrame.moveFrameParticles)
            moveFrame.moveFrameParticles.startColor = BuildManager.instance.enabledColor;
    }

    public void ColorizeDisabled()
    {
        for (var i = 0; i < this.EntitySkin.rendererSettings.mainRenderer.materials.Length; i++)
        {
            this.EntitySkin.rendererSettings.mainRenderer.materials[i].color = BuildManager.instance.disabledColor;
        }
        foreach (var renderer in this.EntitySkin.rendererSettings.otherRenderers)
        {
            for (var j = 0; j < renderer.materials.Length; j++)
            {
                renderer.materials[j].color = BuildManager.instance.disabledColor;
            }
        }

        moveFrame.moveFrameRenderer.material.color = BuildManager.instance.disabledColor;
        if (moveFrame.moveFrameBGRenderer)
            moveFrame.moveFrameBGRenderer.material.color = BuildManager.instance.disabledColor;
        if (moveFrame.moveFrameParticles)
            moveFrame.moveFrameParticles.startColor = BuildManager.instance.disabledColor;
    }

    /// <summary>
    /// The list accepts duplicates. CheckPosition runs when the count changed and at least one
    /// trigger is present.
    /// </summary>
    public void AddCollidingTrigger(Collider trigger)
    {
        var countBefor = collidingTriggers.Count;
        collidingTriggers.Add(trigger);

        if (countBefor != collidingTriggers.Count && collidingTriggers.Count > 0)
        {
            CheckPosition();
        }
    }

    /// <summary>
    /// List.Remove takes one occurrence. The position is rechecked only when that removal empties
    /// the list.
    /// </summary>
    public void RemoveCollidingTrigger(Collider trigger)
    {
        var countBefor = collidingTriggers.Count;
        collidingTriggers.Remove(trigger);

        if (countBefor != collidingTriggers.Count && collidingTriggers.Count == 0)
        {
            CheckPosition();
        }
    }

    public void Enable()
    {
        if (navmeshObstacles != null)
        {
            foreach (NavMeshObstacle navmeshObstacle in navmeshObstacles)
            {
                navmeshObstacle.enabled = false;
            }
        }
    }

    public void Disable()
    {
        if (navmeshObstacles != null)
        {
            foreach (NavMeshObstacle navmeshObstacle in navmeshObstacles)
            {
                navmeshObstacle.enabled = true;
            }
        }
    }

    /// <summary>
    /// Steps of 60 degrees keep the yaw on the hex directions set in StartEditing.
    /// </summary>
    public void RotateLeft()
    {
        Entity.Trans.Rotate(Vector3.up, -60, Space.Self);
    }
    
    public void RotateRight()
    {
        Entity.Trans.Rotate(Vector3.up, 60, Space.Self);
    }

    /// <summary>
    /// Entering Edit turns the animator and build blob on and hides the skin's own blob shadow. Any
    /// other state schedules their shutdown after 1 second. The enum value is passed to the
    /// animator as the "State" integer.
    /// </summary>
    private void OnStateChanged(EntityBuildState oldState, EntityBuildState state)
    {
        if (oldState != state && animator)
        {
            if (state == EntityBuildState.Edit)
            {
                animator.enabled = true;
                buildViewBlob.SetActive(true);
                if (entitySkin.BlobShadowTransform)
                    entitySkin.BlobShadowTransform.gameObject.SetActive(false);
            }
            else
            {
                StartCoroutine(DisableAnimatorAfterTime(1f));
            }

            animator.SetInteger("State", (int)state);
        }
    }

    /// <summary>
    /// After the delay it waits for the current animation to reach 99% of its normalized time.
    /// State is checked twice, so re-entering edit mode during either wait keeps the animator
    /// running.
    /// </summary>
    private IEnumerator DisableAnimatorAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        if (State == EntityBuildState.Stay)
        {
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f) yield return null;
            if (State == EntityBuildState.Stay)
            {
                animator.enabled = false;
                buildViewBlob.SetActive(false);
                if (entitySkin.BlobShadowTransform)
                    entitySkin.BlobShadowTransform.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Both frames start hidden; StartEditing shows the move frame through ShowBuildFrame.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        animator = GetComponentInChildren<Animator>();
        boxCollider = GetComponentInChildren<BoxCollider>();
        rotateCircle.gameObject.SetActive(false);
        moveFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Frees the field only if this view still holds it, so a field already retaken by another
    /// element is left alone.
    /// </summary>
    void OnDestroy()
    {
        if (MapGrid.instance && MapSettings.instance && MapGrid.instance.Fields[(int) takenFieldCoordinates.x][(int) takenFieldCoordinates.y] == this)
        {
            MapGrid.instance.Free(takenFieldCoordinates);
        }
    }

    /// <summary>
    /// Drag-move events are received only while the component is enabled; OnDisable removes the
    /// same handler.
    /// </summary>
    void OnEnable()
    {
        if (PointerController.instance)
        {
            PointerController.instance.eventMainPointerDragMove += OnDragMove;
        }
    }

    void OnDisable()
    {
        if (PointerController.instance)
        {
            PointerController.instance.eventMainPointerDragMove -= OnDragMove;
        }
    }
    /// <summary>
    /// Remembers whether the old skin was the manager's CurrentBaseView before destroying it, so
    /// the manager can be re-initialised with the new skin afterwards.
    /// </summary>
    private void OnFinishedSkinPreloading(string skinName)
    {
        var replaceTV = false;
        if (this.EntitySkin != null)
        {
            replaceTV = (PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView != null && PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.gameObject == this.EntitySkin.gameObject);
            Destroy(this.EntitySkin.gameObject);
        }

        // The new skin is parented under skinContainer with its local transform reset, then its
        // EntitySkin is cached directly and not through the lazy getter.
        var skin = AssetPool.LoadPrefabInstance(skinName, AssetType.SkinPrefab, Vector3.zero, Quaternion.identity);
        skin.transform.parent = skinContainer.transform;
        skin.transform.ResetLocals();
        entitySkin = skin.transform.GetComponentInChildren<EntitySkin>();
        InitSkinSetup();
        if (Entity != null && SkinAnimator != null)
        {
            if (Entity.IsTrap)
            {
                SkinAnimator.SetBool("isArmed", Entity.IsArmed);
                this.EntitySkin.SetupTrapVisualState(Entity.IsArmed);
            }
            // The skin animator plays at half speed; traps first get their armed state applied.
            SkinAnimator.speed = 0.5f;
        }

        if (replaceTV)
        {
            PersistentSingleton<UserChestGameplayManager>.instance.ReInit();
        }
    }

    /// <summary>
    /// Must run before editing, because it captures the material arrays that StartEditing and
    /// PutBuildToGround depend on.
    /// </summary>
    private void InitSkinSetup()
    {
        SkinAnimator = this.EntitySkin.GetComponentInChildren<Animator>();
        if (!initData.entityCategories.Contains(EntityCategory.Base))
        {
            // The collider is a hex-wide box, HexExt.x on both ground axes, at 80% of the renderer
            // height. For example, bounds height 5 gives size.y 4 and centre y 1.6. Entities in
            // the Base category get no box collider.
            var bounds = this.EntitySkin.rendererSettings.mainRenderer.bounds;
            boxCollider.size = new Vector3(MapGrid.HexExt.x, bounds.size.y * 0.8f, MapGrid.HexExt.x);
            boxCollider.center = new Vector3(0, boxCollider.size.y * 0.8f / 2, 0);
        }
        else
        {
            Destroy(boxCollider);
        }

        if (this.EntitySkin.rendererSettings.mainRenderer == null)
        {
            Debug.LogError("Null EntitySkin.rendererSettings.mainRenderer for " + EntitySkin.name);
        }

        // Reading .materials here stores Unity's per-renderer material instances, which are
        // reassigned later.
        originalMainMaterials = this.EntitySkin.rendererSettings.mainRenderer.materials;
        originalOtherMaterials = new List<Material[]>();
        for (var i = 0; i < this.EntitySkin.rendererSettings.otherRenderers.Length; i++)
        {
            originalOtherMaterials.Add(this.EntitySkin.rendererSettings.otherRenderers[i].materials);
        }

        if (this.EntitySkin.navMeshObstacleGroup != null)
        {
            this.EntitySkin.navMeshObstacleGroup.SetActive(true);
        }
        
        // Each renderer of the skin gets the rarity emission color.
        foreach (var renderer in this.EntitySkin.AllRenderers)
        {
            RefreshRendererPropertyBlock(renderer);
        }

        if (this.EntitySkin.BlobShadowTransform)
        {
            // The build blob copies the skin's blob shadow rotation and world scale.
            buildViewBlob.transform.rotation = entitySkin.BlobShadowTransform.rotation;
            buildViewBlob.transform.localScale = entitySkin.BlobShadowTransform.lossyScale;
        }
    }

    /// <summary>
    /// Builds a flat range indicator only for an Attacker, in three angle bands. Angles above 180
    /// and below 360 get no mesh, leaving rangeRenderer null.
    /// </summary>
    private void GenerateRangeMesh()
    {
        if (Entity is Attacker attacker)
        {
            Mesh mesh = new Mesh();

            if (attacker.AttackRangeAngle <= 90)
            {
                // Dividing by cos(angle/2) makes the midpoint of the triangle's far edge lie
                // exactly at AttackRange. For example, range 10 and angle 60 give 10/cos30 ≈
                // 11.55.
                float exactRange = Mathf.Abs(attacker.AttackRange / (float)Math.Cos(attacker.AttackRangeAngle / 2 * Mathf.Deg2Rad));

                mesh.vertices = new Vector3[]
                {
                    Vector3.zero,
                    Quaternion.Euler(0, -attacker.AttackRangeAngle / 2, 0) * Vector3.forward * exactRange,
                    Quaternion.Euler(0, attacker.AttackRangeAngle / 2, 0) * Vector3.forward * exactRange
                };
                mesh.triangles = new int[]
                {
                    0, 1, 2
                };
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                GameObject rangeObj = new GameObject("Range");
                MeshFilter meshFilter = rangeObj.AddComponent<MeshFilter>();
                meshFilter.mesh = mesh;
                rangeObj.transform.parent = Trans;
                rangeObj.transform.localPosition = new Vector3(0, 0.1f, 0);
                rangeObj.transform.localRotation = Quaternion.identity;

                rangeRenderer = rangeObj.AddComponent<MeshRenderer>();
                rangeRenderer.material = new Material(range180Material);
            }
            else if (attacker.AttackRangeAngle > 90 && attacker.AttackRangeAngle <= 180)
            {
                // The diagonals have length range/cos45, so they end at (±range, range). With the
                // axis points, this gives a rectangle 2·range wide and range deep ahead of the
                // entity, whatever the exact angle.
                float exactRange = Mathf.Abs(attacker.AttackRange / (float)Math.Cos(45 * Mathf.Deg2Rad));

                mesh.vertices = new Vector3[]
                {
                    new Vector3(-attacker.AttackRange, 0, 0),
                    Quaternion.Euler(0, -45, 0) * Vector3.forward * exactRange,
                    Vector3.zero,
                    new Vector3(0, 0, attacker.AttackRange),
                    Quaternion.Euler(0, 45, 0) * Vector3.forward * exactRange,
                    new Vector3(attacker.AttackRange, 0, 0),
                };
                mesh.triangles = new int[]
                {
                    0, 1, 2,
                    2, 1, 3,
                    3, 4, 2,
                    2, 5, 4,
                };
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                GameObject rangeObj = new GameObject("Range");
                MeshFilter meshFilter = rangeObj.AddComponent<MeshFilter>();
                meshFilter.mesh = mesh;
                rangeObj.transform.parent = Trans;
                rangeObj.transform.localPosition = new Vector3(0, 0.1f, 0);
                rangeObj.transform.localRotation = Quaternion.identity;

                rangeRenderer = rangeObj.AddComponent<MeshRenderer>();
                rangeRenderer.material = new Material(range180Material);
            }
            else if (attacker.AttackRangeAngle == 360)
            {
                // A square of side 2·range centred on the entity. The UVs let range360Material
                // draw within it.
                mesh.vertices = new Vector3[]
                {
                    new Vector3(-attacker.AttackRange, 0, -attacker.AttackRange),
                    new Vector3(-attacker.AttackRange, 0, attacker.AttackRange),
                    new Vector3(attacker.AttackRange, 0, attacker.AttackRange),
                    new Vector3(attacker.AttackRange, 0, -attacker.AttackRange),
                };

                mesh.triangles = new int[]
                {
                    0, 1, 2,
                    2, 3, 0
                };

                mesh.uv = new Vector2[]
                {
                    new Vector2(0, 0),
                    new Vector2(0, 1),
                    new Vector2(1, 1),
                    new Vector2(1, 0),
                };
                mesh.RecalculateNormals();
                mesh.RecalculateBounds();

                GameObject rangeObj = new GameObject("Range");
                MeshFilter meshFilter = rangeObj.AddComponent<MeshFilter>();
                meshFilter.mesh = mesh;
                rangeObj.transform.parent = Trans;
                rangeObj.transform.localPosition = new Vector3(0, 0.1f, 0);
                rangeObj.transform.localRotation = Quaternion.identity;

                rangeRenderer = rangeObj.AddComponent<MeshRenderer>();
                rangeRenderer.material = range360Material;
            }

            // Kept hidden until ShowRange.
            if (rangeRenderer)
                rangeRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Snaps the entity to the centre of the nearest field and makes it the candidate. The grid
    /// view is retargeted every time, even when the field did not change.
    /// </summary>
    protected void UpdateCurrentFieldCoordinatedInGridView(Vector3 worldPosition)
    {
        var correctedHexPosition = MapGrid.instance.FieldCoordinatesToPos(MapGrid.instance.FindClosestField(worldPosition));
        var hexCoordinates = MapGrid.instance.FindClosestField(worldPosition);
        Entity.Position = correctedHexPosition;
        if (currentFieldCoordinates != hexCoordinates)
        {
            currentFieldCoordinates = hexCoordinates;   
        }
        BuildViewMapGrid.Current.SetTarget(this);
    }

    /// <summary>
    /// Waits until the end of the frame, then restores the recorded transform and grounds the view.
    /// </summary>
    private IEnumerator CancelEditing02()
    {
        yield return new WaitForEndOfFrame();
        Entity.Position = oldPosition;
        Entity.Trans.rotation = oldRotation;
        PutBuildToGround();
    }
    
    /// <summary>
    /// Leaves edit mode: the state goes to Stay, the drag ends and the triggers are cleared. The
    /// spawn effect is scaled to the entity radius and the spawn sound plays. The original
    /// materials, hidden range and frame, trigger collider and default frame color are restored.
    /// </summary>
    private void PutBuildToGround()
    {
        State = EntityBuildState.Stay;
        dragPointerId = -1;
        rotateCircle.gameObject.SetActive(false);
        collidingTriggers.Clear();

        if (spawnVFXPrefab)
        {
            var particleEffect = FXPoolController.CreateFxEffect(spawnVFXPrefab, FXPoolController.instance.trans, Position, Trans.rotation);
            particleEffect.GetComponent<ScalabeParticleSystemGroup>().Scale(Entity.Radius);
        }

        if (spawnAudio != null)
        {
            AudioPool.instance.PlayEvent(spawnAudio, Trans);
        }
        
        this.EntitySkin.rendererSettings.mainRenderer.materials = originalMainMaterials;
        for (var i = 0; i < this.EntitySkin.rendererSettings.otherRenderers.Length; i++)
        {
            this.EntitySkin.rendererSettings.otherRenderers[i].materials = originalOtherMaterials[i];
        }
        HideRange();
        HideBuildFrame();
        moveFrame.moveFrameCollider.isTrigger = true;
        ColorizeDefault();
    }
    
    private void UpdateRangeRendererPosition()
    {
        var attacker = Entity as Attacker;
        if (attacker && rangeRenderer.material.HasProperty("_PositionXZRange"))
        {
            rangeRenderer.material.SetVector("_PositionXZRange", new Vector4(Position.x, Position.z, attacker.AttackRange, 0));
        }
    }

    /// <summary>
    /// Uses the same collider set as the tap test in OnPointerUp.
    /// </summary>
    protected override bool CheckColliderForRayHit(RaycastHit hit)
    {
        return boxCollider != null && hit.collider.Equals(boxCollider) || hit.collider.Equals(moveFrame.marginBoundsCollider) || hit.collider.Equals(moveFrame.moveFrameCollider);
    }
}
