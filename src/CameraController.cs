/*
 * Moves and rotates the camera's parent container, while the camera itself only shifts on local Z
 * for zoom and on local X/Y for shake. Each Update, unless it is blocked or a base close-up is in
 * progress, does one of two things: it steers the container toward a target X taken from the local
 * hero's on-screen position and a Z taken from the in-game camera path, or in free mode it applies
 * drag momentum and bounces back inside the build limits. Start subscribes the pointer drag and
 * pinch handlers and OnDestroy removes them. Drags write ContainerPosition directly and leave a
 * decaying moveVector for Update. Map flight, zoom changes, shake and the fade into the base
 * close-up each run as coroutines that share TargetXPos, zoomFactor and LookAtBaseCurveProgress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.Factory;
using Core.InGameModels;
using QTree;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System;

[RequireComponent(typeof(Camera))]
public class CameraController : DestroyableSingleton<CameraController>
{
    /// <summary>
    /// Raised from MapFlight_Coroutine after the initial delay. onMapFlightFinished is raised when
    /// the flight time elapses or from SkipMapFlight, and onMapFlightSkip only on a skip, just
    /// before finished.
    /// </summary>
    public event Action onMapFlightStarted;
    public event Action onMapFlightSkip;
    public event Action onMapFlightFinished;
    /// <summary>
    /// Receives the clamped 0..1 curve progress on every UpdateFadeIntoLookAtBase step, in both
    /// directions.
    /// </summary>
    public event Action<float> onLookAtBaseCurveProgressChanged;
    /// <summary>
    /// Fired only when CloseBaseView actually changes, so setting the same value again stays
    /// silent.
    /// </summary>
    public event Action<bool> onCloseBaseViewValueChanged;

    #region Safezone

    /// <summary>
    /// Added to the camera path's Z for a given X wherever the container is placed on that path
    /// (LookAt, ForcePosition, Update).
    /// </summary>
    public float zOffsetFromCameraPath;

    /// <summary>
    /// x is the inset from the map's bottom edge and y from its top; leftRightBorderFromMapLimits
    /// does the same for left (x) and right (y). Both feed the Min/Max position properties.
    /// </summary>
    public Vector2 bottomTopBorderFromMapLimits;
    public Vector2 leftRightBorderFromMapLimits;

    /// <summary>
    /// Used only by free-camera Update: the container springs back toward MinXPosition plus the
    /// left delta, or toward MinXPosition plus the map's BuildLimitDistance plus the right delta.
    /// </summary>
    public float bounceXDeltaFromLeftBorder;
    public float bounceXDeltaFromRightBorder;

    #endregion

    #region Static

	/// <summary>
	/// Seconds MapFlight_Coroutine waits after jumping to the enemy base before the flight toward
	/// the hero begins.
	/// </summary>
	public const float mapFlightDelayTime = 1f;

	private const float mapFlightTime = 5f;
	private const float mapFlightPVPSpeedup = 3f;
	private const float mapFlightTutorial1stBattleSpeedup = 3f;

	private const float shakeDefaultMaxRotOffset = 1f;
	private const float shakeMaxDiff = 3f;

    /// <summary>
    /// PvP divides the 5 s flight by 3 (about 1.67 s). Otherwise a local user with an unfinished
    /// tutorial at or before FIGHTING_START also gets 5/3 s. Everyone else gets the full 5 s.
    /// Update reads this every frame during the flight.
    /// </summary>
    public static float MapFlightTime
    {
        get
        {
			if (instance != null && DestroyableSingleton<GameplayManager>.instance != null && DestroyableSingleton<GameplayManager>.instance.GameSetup != null && DestroyableSingleton<GameplayManager>.instance.GameSetup.enemyMode == EnemyMode.PvP)
			{
				return mapFlightTime / mapFlightPVPSpeedup;
			}
			if (User.LocalUser != null && !User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Core.Enums.TutorialStage.FIGHTING_START)
            {
                return mapFlightTime / mapFlightTutorial1stBattleSpeedup;
            }

            return mapFlightTime;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// True from StartMapFlight until the flight coroutine ends or SkipMapFlight runs; Update and
    /// OnDragStart check it to leave the camera to the flight.
    /// </summary>
    public bool IsInMapFlight {get; private set;}
    
    /// <summary>
    /// Set by CheckZoom_Coroutine to the living West entity with the highest list index. The
    /// position is only updated when such an entity is found, so otherwise the last known spot
    /// stays.
    /// </summary>
    public Entity ClosestMovingEntity { get; set; }
    public Vector3 ClosestMovingEntityPos { get; private set; }

	/// <summary>
	/// Set true by FadeInLookAtBase and false by FadeOutLookAtBase and Start, as soon as each call
	/// is made rather than when the motion ends.
	/// </summary>
	private bool closeBaseView;
	public bool CloseBaseView
	{
		get
		{
			return closeBaseView;
		}
		private set
		{
			if (value != closeBaseView)
			{
				closeBaseView = value;
				if (onCloseBaseViewValueChanged != null)
				{
					onCloseBaseViewValueChanged(value);
				}
			}
		}
	}

	/// <summary>
	/// Manual dragging is refused while skill input is capturing, while any base close-up progress
	/// remains above zero, or while the tutorial blocks the camera.
	/// </summary>
	public bool CanEnterManualMode
    {
        get
        {
            return !SkillInputController.IsCapturing && LookAtBaseCurveProgress <= 0f && !IsBlockedByTutorial;
        }
    }

    /// <summary>
    /// The four limits are the map rectangle (mapLeftBot plus mapSize, with the map's y used as
    /// world Z) shrunk by the border insets. For example, mapLeftBot.x 0, mapSize.x 200 and insets
    /// (10, 15) give an X range of 10..185.
    /// </summary>
    public float MinXPosition
    {
        get
        {
            return DestroyableSingleton<MapSettings>.instance.mapLeftBot.x + leftRightBorderFromMapLimits.x;
        }
    }

    public float MaxXPosition
    {
        get
        {
            return DestroyableSingleton<MapSettings>.instance.mapLeftBot.x + DestroyableSingleton<MapSettings>.instance.mapSize.x - leftRightBorderFromMapLimits.y;
        }
    }

    public float MinZPosition
    {
        get
        {
            return DestroyableSingleton<MapSettings>.instance.mapLeftBot.y + bottomTopBorderFromMapLimits.x;
        }
    }

    public float MaxZPosition
    {
        get
        {
            return DestroyableSingleton<MapSettings>.instance.mapLeftBot.y + DestroyableSingleton<MapSettings>.instance.mapSize.y - bottomTopBorderFromMapLimits.y;
        }
    }

    public Transform Trans { get; private set; }

    public Vector3 Position
    {
        get
        {
            return Trans.position;
        }
        set
        {
            Trans.position = value;
        }
    }

    /// <summary>
    /// Parent of the camera: panning, rotation and the base close-up all move this transform. It is
    /// set in Awake and again by CheckForContainerTrans.
    /// </summary>
    public Transform ContainerTrans { get; private set; }

    public Vector3 ContainerPosition
    {
        get
        {
            return ContainerTrans.position;
        }
        set
        {
            ContainerTrans.position = value;
        }
    }

    public Quaternion ContainerRotation
    {
        get
        {
            return ContainerTrans.rotation;
        }
        set
        {
            ContainerTrans.rotation = value;
        }
    }

    /// <summary>
    /// Written by the placement methods and by Update. Outside an active map flight, follow-mode
    /// Update recomputes them from the hero every frame, so values set elsewhere last only until
    /// then.
    /// </summary>
    public float TargetXPos { get; private set; }
    public float TargetZPos { get; private set; }

    /// <summary>
    /// Per-second rate of the Update lerp toward the target. The per-frame factor
    /// moveSpeed*deltaTime is capped at 1; for example, 10 at 0.016 s covers 0.16 of the remaining
    /// distance.
    /// </summary>
    public float moveSpeed = 10f;
    /// <summary>
    /// Converts screen pixels to world units for drags: a 100-pixel drag at 0.03 moves 3 units.
    /// </summary>
    public float manualMoveSpeed = 0.03f;
    /// <summary>
    /// CheckContainerPosition keeps the container within this many units of
    /// properCameraPositionCache on each axis.
    /// </summary>
    public float maxMoveDistanceX = 70f;
    public float maxMoveDistanceZ = 70f;
    public float moveCursorFactor = 1f;
    /// <summary>
    /// Fraction of drag momentum removed per free-camera frame; 0.05 keeps 95% each frame.
    /// </summary>
    public float moveSlowDownFactor = 0.05f;
    /// <summary>
    /// Per-frame lerp factor, not scaled by deltaTime, easing the camera's local Z toward
    /// startLocalPos.z + zoomFactor.
    /// </summary>
    public float zoomSlowDownFactor = 0.01f;
    /// <summary>
    /// Blend factor that folds each drag step's offset into moveVector, which becomes momentum
    /// after release.
    /// </summary>
    public float cameraDamping = 0.2f;
    public float maxMoveSpeed = 2f;

    [Header("Zoom parameters")]
    public float zoomFactorBasic;
    public float zoomFactorClose = 5f;
    public float zoomCheckInterval = 1f;
    /// <summary>
    /// Seconds after an accepted SetZoom during which later SetZoom requests are dropped, not
    /// queued.
    /// </summary>
    public float zoomChangeInterval = 3f;
    /// <summary>
    /// X width of the map-tall rectangle around the tracked entity, used by the zoom check and
    /// drawn as a gizmo.
    /// </summary>
    public float zoomAreaCheckWidth = 20f;
    /// <summary>
    /// Z distance below the map's middle line beyond which the zoom check switches to far zoom.
    /// </summary>
    public float zoomUnitCheckPosZ = 6f;
    public float buildModeCloserRoomDistanceDiff = 10f;

    public Vector3 cameraAdditionalRotation;

    /// <summary>
    /// Fraction of the visible width, measured at the hero's depth, subtracted from the hero's X to
    /// get the follow target. For example, 0.2 with a 50-unit view puts the target 10 units left of
    /// the hero.
    /// </summary>
    [Range(-0.5f, 0.5f)]
    public float heroPositionXOnScreenView;

    /// <summary>
    /// Fraction of the visible width that gives the half-width of the band around the follow target
    /// within which OnDragMove keeps the container's X.
    /// </summary>
    [Range(0f, 1.5f)]
    public float heroDeltaXOnScreenView;

    /// <summary>
    /// Per-frame factor blending the container rotation toward the view angle chosen by SwitchView.
    /// </summary>
    [Range(0f, 1f)]
    public float cameraChangeLerpFactor = 0.1f;

    /// <summary>
    /// Current target local Z offset. SetZoom, pinches and the base fade-in write it, and Update
    /// eases the camera toward startLocalPos.z plus this value.
    /// </summary>
    [Range(-10f, 10f)]
    public float zoomFactor;

    [Header("Player's base view parameters")]
    public BezierCurve lookAtMainBaseCurve;
    public AnimationCurve lookAtMainBaseSpeedCurve;
    public float lookAtMainBaseSpeed = 1f;
    /// <summary>
    /// Base per-second catch-up rate toward the curve point, raised toward 1 as the motion nears
    /// its end.
    /// </summary>
    public float lookAtMainBaseCurveLerp = 10f;

    [Header("Camera effects")]
    public ScreenSpaceAmbientOcclusion ssao;
    public DistortionCameraEffect distortionEffect;

    public Camera Cam { get; protected set; }

    /// <summary>
    /// A drag owns the camera from OnDragStart until the end of the frame after pointer up; -1
    /// means no drag.
    /// </summary>
    public bool IsDragged
    {
		get
		{
			return dragPointerId > -1;
		}
    }

    /// <summary>
    /// When set, Update does nothing: no following, momentum, zoom easing or rotation easing.
    /// </summary>
    public bool IsBlockedUpdate { get; set; }

	/// <summary>
	/// Switches Update from hero following to the momentum and bounce-back mode; without a local
	/// hero Update also uses that mode.
	/// </summary>
	public bool FreeCamera { get; set; }

	public bool IsMoving { get; private set; }

    public bool IsBlockedByTutorial { get; set; }

    /// <summary>
    /// 0..1 progress into the base close-up. Any value above 0 stops Update entirely and forbids
    /// manual drags.
    /// </summary>
    public float LookAtBaseCurveProgress { get; private set; }

	public Vector3 StartContainerPosition
	{
		get;
		private set;
	}

	/// <summary>
	/// Container rotation at Awake. SwitchView's yaw is added to its Euler angles, and the base
	/// fade-in returns to it.
	/// </summary>
	public Quaternion StartContainerRotation
	{
		get;
		private set;
	}

    public bool IsCameraFading
    {
        get { return isCameraFading; }
    }

    public bool IsPinching { get; private set; }

    /// <summary>
    /// Where the eased local Z sits between basic (0) and close (1) zoom. For example,
    /// startLocalPos.z -20, basic 0, close 5 and current z -17.5 give 0.5. Drags are ignored while
    /// this is strictly between 0.05 and 0.95, and a zoomFactor below basic gives negative values,
    /// which don't block drags.
    /// </summary>
    public float ZoomChangeProgress { get { return (cameraPositionOffset.z - (startLocalPos.z + zoomFactorBasic)) / (zoomFactorClose - zoomFactorBasic); } }

    #endregion

    #region Private Fields

    /// <summary>
    /// Amplitude of the current shake, raised only when a new shake starts and reset to 0 when it
    /// ends.
    /// </summary>
    private float shakeFactor;
    /// <summary>
    /// Total seconds of the current shake. Shake extends it while one runs, and ShakeCoroutine
    /// rereads it each frame.
    /// </summary>
    private float shakingDuration;

    /// <summary>
    /// Camera local position at Start; zoom and shake are expressed relative to it.
    /// </summary>
    private Vector3 startLocalPos;
    /// <summary>
    /// Screen position of the previous drag event, so each OnDragMove applies only the movement
    /// since then.
    /// </summary>
    private Vector3 oldMousePos;
    /// <summary>
    /// Anchor for the maxMoveDistance cap in CheckContainerPosition, set by LookAt, TrueLookAt,
    /// Offset and at drag start.
    /// </summary>
    private Vector3 properCameraPositionCache;
    /// <summary>
    /// Drag momentum in world units per frame: blended during drags and decayed in free-camera
    /// Update.
    /// </summary>
    private Vector3 moveVector;
    /// <summary>
    /// Eased camera local position, kept equal to Trans.localPosition so zoom easing continues from
    /// it and the shake can restore it.
    /// </summary>
    private Vector3 cameraPositionOffset;
    private int dragPointerId = -1;

    /// <summary>
    /// Set once the enemy player exists; before that, Update's follow branch runs as usual.
    /// </summary>
    private bool isMapFlightInited;
    /// <summary>
    /// Set after mapFlightDelayTime; until then an initialized flight leaves TargetXPos/TargetZPos
    /// at the enemy base.
    /// </summary>
    private bool isMapFlightStarted;

    /// <summary>
    /// Normalized flight progress, accumulated in Update as deltaTime / MapFlightTime. Mathf.Lerp
    /// clamps it to 0..1 when used.
    /// </summary>
    private float mapFlightCurrentTime;
    private float startMapFlightPosX;
    private Coroutine mapFlightCoroutine;

    /// <summary>
    /// False while SetZoom holds its lock.
    /// </summary>
    private bool canChangeZoomFactor = true;

    private Coroutine fadeIntoBaseCoroutine;
    /// <summary>
    /// Container pose before entering the close-up, recorded again after the zoom and angle reset
    /// so the fade-out can blend back to it.
    /// </summary>
    private Vector3 preFadeIntoBaseContainerPos;
    private Vector3 preFadeIntoBaseContainerForward;
    private bool isCameraFading;

    /// <summary>
    /// Index into angleIndices. Each entry times angleDiff (30) gives the yaw in degrees added to
    /// the start rotation, so SwitchView steps through 0, +30, 0, -30.
    /// </summary>
    private int currentAngleIndex;
    private float angleDiff = 30;
    private int[] angleIndices = new[] { 0, 1, 0, -1 };

    #endregion

    /// <summary>
    /// Marks the flight active at once; the coroutine waits for the enemy player before moving
    /// anything.
    /// </summary>
    public void StartMapFlight()
    {
        IsInMapFlight = true;
        mapFlightCoroutine = StartCoroutine(MapFlight_Coroutine());
    }

    /// <summary>
    /// Does nothing unless a flight is active. It raises the skip event, stops the flight
    /// coroutine, clears the flag and raises finished, so listeners get the same finished event as
    /// on a natural end.
    /// </summary>
    public void SkipMapFlight()
    {
        if (IsInMapFlight)
        {
            if (onMapFlightSkip != null)
            {
                onMapFlightSkip();
            }

            StopCoroutine(mapFlightCoroutine);
            IsInMapFlight = false;

            if (onMapFlightFinished != null)
            {
                onMapFlightFinished();
            }
        }
    }

    /// <summary>
    /// The three setters request 0, -5 or 5 as the local Z offset. A request inside
    /// zoomChangeInterval of an earlier accepted one is dropped by SetZoom.
    /// </summary>
    public void SetDefaultZoom()
    {
        StartCoroutine(SetZoom(0));
    }

    public void SetFarZoom()
    {
        StartCoroutine(SetZoom(-5));
    }

    public void SetCloseZoom()
    {
        StartCoroutine(SetZoom(5));
    }

    /// <summary>
    ///   Find and save entire camera container transform. 
    /// </summary>
    public void CheckForContainerTrans()
    {
        ContainerTrans = transform.parent;
    }

    /// <summary>
    /// Ignored while any fade runs, so an ongoing fade-in or fade-out is never interrupted. The
    /// callback runs when the curve reaches its end.
    /// </summary>
    public void FadeInLookAtBase(Action onFadeInFinish = null, bool disableBuildModeEditing = false)
    {
        if (IsCameraFading)
        {
            return;
        }
        isCameraFading = true;

        if (disableBuildModeEditing)
        {
            BuildManager.instance.EnableEditing = false;
        }

        // Stops any leftover fade coroutine so two never drive the container at once.
        if (fadeIntoBaseCoroutine != null)
        {
            StopCoroutine(fadeIntoBaseCoroutine);
        }

        if (ContainerTrans != null)
        {
            preFadeIntoBaseContainerPos = ContainerTrans.position;
            preFadeIntoBaseContainerForward = ContainerTrans.forward;
        }

        fadeIntoBaseCoroutine = StartCoroutine(UpdateFadeIntoBaseCoroutine(true, onFadeInFinish));
        CloseBaseView = true;

        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.ChestZoom);
    }

    /// <summary>
    /// Reverses the close-up, blending back toward the pose saved on the way in.
    /// </summary>
    public void FadeOutLookAtBase(Action onFadeOutFinish = null)
    {
        if (IsCameraFading)
        {
            return;
        }
        isCameraFading = true;

        if (fadeIntoBaseCoroutine != null)
        {
            StopCoroutine(fadeIntoBaseCoroutine);
        }
        fadeIntoBaseCoroutine = StartCoroutine(UpdateFadeIntoBaseCoroutine(false, onFadeOutFinish));
        CloseBaseView = false;
    }

    /// <summary>
    /// Advances the close-up one step: positive deltaTime moves in, negative moves out. Progress is
    /// clamped to 0..1 and remapped through the speed curve, and the container eases toward that
    /// curve point while turning to face along the curve.
    /// </summary>
    public void UpdateFadeIntoLookAtBase(float deltaTime, Vector3? forcePreFadeInPos = null, Vector3? forcePreFadeInForward = null)
    {
        var absDeltaTime = Mathf.Abs(deltaTime);

        // For example, progress 0.5, speed 1 and deltaTime -0.02 give 0.48.
        LookAtBaseCurveProgress = Mathf.Clamp01(deltaTime * lookAtMainBaseSpeed + LookAtBaseCurveProgress);
		var splineProgress = lookAtMainBaseSpeedCurve.Evaluate(LookAtBaseCurveProgress);

		var nextBezierPos = lookAtMainBaseCurve.GetPointAt(splineProgress);
		Vector3 previousBezierPos;
        // The facing direction comes from a second point slightly behind on the curve.
        if (LookAtBaseCurveProgress > 0f)
        {
			previousBezierPos = lookAtMainBaseCurve.GetPointAt(Mathf.Max(0f, splineProgress - (absDeltaTime * lookAtMainBaseSpeed)));
        }
        else
        {
			// At progress 0 there is no earlier point, so the point ahead is mirrored through the
			// current one (2·next − ahead), which gives the same direction.
			previousBezierPos = lookAtMainBaseCurve.GetPointAt(Mathf.Min(1f, splineProgress + (absDeltaTime * lookAtMainBaseSpeed)));
			previousBezierPos = 2f * nextBezierPos - previousBezierPos;
        }

        if (onLookAtBaseCurveProgressChanged != null)
        {
            onLookAtBaseCurveProgressChanged(LookAtBaseCurveProgress);
        }

		var dir = (nextBezierPos - previousBezierPos).normalized;

        // Starts at rate × frame time and grows toward 1 as the motion nears its end (progress
        // toward 1 going in, toward 0 going out), so the container lands on the curve. For
        // example, rate 10, dt 0.02 and progress 0.5 going in give Lerp(0.2, 1, 0.5) = 0.6.
        var lerp = lookAtMainBaseCurveLerp * absDeltaTime;
        var progressFactor = deltaTime > 0f ? LookAtBaseCurveProgress : 1f - LookAtBaseCurveProgress;
		lerp = Mathf.Lerp(lerp, 1f, progressFactor);

        // On the way out, the target and facing blend toward the saved pre-fade pose more strongly
        // as progress falls, reaching it at 0. Only the position is null-checked, so callers pass
        // both forced values together.
        if (deltaTime <= 0f && forcePreFadeInPos != null)
        {
            nextBezierPos = Vector3.Lerp(nextBezierPos, forcePreFadeInPos.Value, 1f - LookAtBaseCurveProgress);
            dir = Vector3.Lerp(dir, forcePreFadeInForward.Value, 1f - LookAtBaseCurveProgress);
        }

        ContainerPosition = Vector3.Lerp(ContainerPosition, nextBezierPos, lerp);
		ContainerTrans.forward = Vector3.Slerp(ContainerTrans.forward, dir, lerp);
    }

    /// <summary>
    /// With no shake running, this starts one and raises the amplitude if factor is larger. During
    /// a shake it only extends the duration. For example, Shake(1, 0.5) then Shake(2, 0.3) runs 0.8
    /// s at amplitude 1.
    /// </summary>
    public void Shake(float factor, float time)
    {
        if (shakingDuration <= 0f)
        {
            shakingDuration += time;
            if (factor > shakeFactor)
            {
                shakeFactor = factor;
            }

            StartCoroutine(ShakeCoroutine());
        }
        else
        {
            shakingDuration += time;
        }
    }

    /// <summary>
    /// Jumps the container to pos.x and the camera path's Z plus the offset, keeping its height;
    /// pos.z is ignored. Re-anchoring here means the clamp that follows applies only the map
    /// limits.
    /// </summary>
    public void LookAt(Vector3 pos)
    {
        float zPos = CameraInGamePath.instance.FindClosestZPos(pos.x) + zOffsetFromCameraPath;

        ContainerPosition = new Vector3(pos.x, ContainerPosition.y, zPos);
        properCameraPositionCache = ContainerPosition;
        TargetXPos = pos.x;
        TargetZPos = zPos;

        CheckContainerPosition();
    }

	/// <summary>
	/// Like LookAt, but takes pos.z directly instead of the camera path.
	/// </summary>
	public void TrueLookAt(Vector3 pos)
	{
		ContainerPosition = new Vector3(pos.x, ContainerPosition.y, pos.z);
		properCameraPositionCache = ContainerPosition;
		TargetXPos = pos.x;
		TargetZPos = pos.z;

        CheckContainerPosition();
	}

    /// <summary>
    /// A screen position within 10% of an edge offsets the camera toward that edge at offsetSpeed
    /// units per second, and in a corner on both axes. For example, width 1000 and x 50 move left.
    /// </summary>
    public void RTSOffsetUpdate(Vector3 screenPos, float offsetSpeed = 10f) //specialized for RTS
    {
        if (screenPos.x < Screen.width * .1f) //if mouse appears on edge of screen, equate to offset
        {
            Offset(new Vector3(-offsetSpeed * Time.deltaTime, 0, 0));
        }
        else if (screenPos.x > Screen.width * .9f)
        {
            Offset(new Vector3(offsetSpeed * Time.deltaTime, 0, 0));
        }

        if (screenPos.y < Screen.height * .1f)
        {
            Offset(new Vector3(0, 0, -offsetSpeed * Time.deltaTime));
        }
        else if (screenPos.y > Screen.height * .9f)
        {
            Offset(new Vector3(0, 0, offsetSpeed * Time.deltaTime));
        }
    }

    /// <summary>
    /// Moves the container by offset's X and Z. Because the anchor is reset to the new spot, only
    /// the map limits clamp the result.
    /// </summary>
    public void Offset(Vector3 offset)
    {
        TargetXPos = ContainerPosition.x + offset.x;
        TargetZPos = ContainerPosition.z + offset.z;
        ContainerPosition = new Vector3(TargetXPos, ContainerPosition.y, TargetZPos);
        properCameraPositionCache = ContainerPosition;

        CheckContainerPosition();
    }

    /// <summary>
    /// Puts the container on the camera path at pos.x without clamping or moving the distance
    /// anchor.
    /// </summary>
    public void ForcePosition(Vector3 pos)
    {
        var zPos = CameraInGamePath.instance.FindClosestZPos(pos.x) + zOffsetFromCameraPath;
        TargetXPos = pos.x;
        TargetZPos = zPos;

        ContainerPosition = new Vector3(TargetXPos, ContainerPosition.y, TargetZPos);
    }

    /// <summary>
    /// Only computes a pose 7 units short of pos in Z and records it as the target; the container
    /// is not moved.
    /// </summary>
    public Vector3 GetEndgameForcedPosition(Vector3 pos)
    {
        var zPos = pos.z - 7;
        TargetXPos = pos.x;
        TargetZPos = zPos;

        return new Vector3(TargetXPos, ContainerPosition.y, TargetZPos);
    }

    /// <summary>
    /// SSAO is switched off whenever it is assigned, whatever the quality. Distortion is enabled
    /// only at VeryHi with postprocessing on, and left as it is in build mode.
    /// </summary>
    public void UpdatePostprocessQuality()
    {
        bool isQualityOK = PersistentSingleton<QualityManager>.instance.GameQuality == Quality.VeryHi && PersistentSingleton<QualityManager>.instance.IsPostprocessEnabled;

        if (null != ssao)
            ssao.enabled = false;

        if (null != distortionEffect && !PersistentSingleton<GameManager>.instance.GameSetup.isBuildMode)
            distortionEffect.enabled = isQualityOK;
    }

    public void StopMoving()
    {
        moveVector = Vector3.zero;
    }

    /// <summary>
    /// Records the container's starting pose, which Start reads as StartContainerRotation, so this
    /// has to run first, as Awake does.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        IsBlockedUpdate = false;

        Trans = transform;
        ContainerTrans = transform.parent;
        StartContainerPosition = ContainerPosition;
        StartContainerRotation = ContainerRotation;

        Cam = GetComponent<Camera>();
        moveVector = Vector3.zero;
    }

    /// <summary>
    /// Removes every pointer handler if the controller still exists, including pinch handlers Start
    /// adds only outside WarBase; removing an unsubscribed handler has no effect.
    /// </summary>
    protected override void OnDestroy()
    {
        if (Singleton<PointerController>.instance)
        {
            Singleton<PointerController>.instance.eventMainPointerDragStart -= OnDragStart;
            Singleton<PointerController>.instance.eventMainPointerDragMove -= OnDragMove;
            Singleton<PointerController>.instance.eventMainPointerDragStop -= OnDragStop;
            Singleton<PointerController>.instance.eventMainPointerUp -= OnPointerUp;

            Singleton<PointerController>.instance.eventPointerPinchStart -= OnPointerPinchStart;
            Singleton<PointerController>.instance.eventPointerPinchMove -= OnPointerPinchMove;
            Singleton<PointerController>.instance.eventPointerPinchStop -= OnPointerPinchStop;
        }

        base.OnDestroy();
    }

	private Quaternion startLocalRotation;
	private Quaternion containerRotationOffset;

    // Use this for initialization
    private void Start()
    {
        // Records the camera's local pose, then starts the map flight in WarBase or places the
        // camera at the west spawn point otherwise. Pinch zoom stays unsubscribed in WarBase.
        startLocalPos = Trans.localPosition;
        cameraPositionOffset = startLocalPos;

        currentAngleIndex = 0;

        startLocalRotation = Trans.localRotation;
        containerRotationOffset = StartContainerRotation;

        zoomFactor = zoomFactorBasic;

        if (PersistentSingleton<GameManager>.instance.GameSetup.gameMode == GameMode.WarBase)//Hardstart map flight
        {           
            StartMapFlight();            
        }
        else
        {
            ForcePosition(DestroyableSingleton<GameplayManager>.instance.westSpawnPoint.position);
        }

        Singleton<PointerController>.instance.eventMainPointerDragStart += OnDragStart;
        Singleton<PointerController>.instance.eventMainPointerDragMove += OnDragMove;
        Singleton<PointerController>.instance.eventMainPointerDragStop += OnDragStop;
        Singleton<PointerController>.instance.eventMainPointerUp += OnPointerUp;

        if (PersistentSingleton<GameManager>.instance.GameSetup.gameMode != GameMode.WarBase)
        {
            Singleton<PointerController>.instance.eventPointerPinchStart += OnPointerPinchStart;
            Singleton<PointerController>.instance.eventPointerPinchMove += OnPointerPinchMove;
            Singleton<PointerController>.instance.eventPointerPinchStop += OnPointerPinchStop;
		}

        CloseBaseView = false;
        isCameraFading = false;

        UpdatePostprocessQuality();
    }

    private void OnPointerPinchStop()
    {
        IsPinching = false;
    }

    /// <summary>
    /// Compares the squared finger distance with the last accepted value and ignores changes below
    /// the square of 3% of the width. For example, width 1000 gives threshold 900, and 200→203 px
    /// (40000→41209) passes. Spreading picks close zoom and pinching in picks basic, bypassing
    /// SetZoom's lock.
    /// </summary>
    private void OnPointerPinchMove(int pointerId01, Vector2 screenPos01, int pointerId02, Vector2 screenPos02)
    {
        var currentDelta = (screenPos02 - screenPos01).sqrMagnitude;
        var deadZone = Screen.width * 0.03;
        var delta = currentDelta - currentPinchDelta;
        if (Mathf.Abs(delta) < deadZone*deadZone)
        {
            return;
        }

        currentPinchDelta = currentDelta;
        zoomFactor = Mathf.Sign(delta) < 0 ? zoomFactorBasic : zoomFactorClose;
    }

    private void OnPointerPinchStart(int pointerId01, Vector2 screenPos01, int pointerId02, Vector2 screenPos02)
    {
        IsPinching = true;
        currentPinchDelta = (screenPos02 - screenPos01).sqrMagnitude;
    }

    private float currentPinchDelta;

    /// <summary>
    /// Waits for the enemy player and jumps to its main base's spawn point. After
    /// mapFlightDelayTime, Update flies back toward the hero for MapFlightTime. The enemy player is
    /// cast to PlayerDefender, which throws for any other type.
    /// </summary>
    private IEnumerator MapFlight_Coroutine()
    {
        while (Player.EnemyPlayer == null)
        {
            yield return null;
        }
        isMapFlightInited = true;

		var enemyMainBase = ((PlayerDefender)Player.EnemyPlayer).MainBase;
		if (enemyMainBase == null)
		{
			Debug.LogError("Missing main base to flight for player " + Player.EnemyPlayer.PlayerName);
			yield break;
		}
		ForcePosition(enemyMainBase.SpawnUnitPosition);

        startMapFlightPosX = TargetXPos;

        yield return new WaitForSeconds(mapFlightDelayTime);

        isMapFlightStarted = true;
        if (onMapFlightStarted != null)
        {
            onMapFlightStarted();
        }

        yield return new WaitForSeconds(MapFlightTime);

        IsInMapFlight = false;
        if (onMapFlightFinished != null)
        {
            onMapFlightFinished();
        }
    }

    /// <summary>
    /// Periodically picks far or default zoom. It tracks the highest-index living West entity,
    /// queries the quadtree for a map-tall rectangle around its X, and goes far if any target after
    /// index 0 lies more than zoomUnitCheckPosZ below the map's middle Z.
    /// </summary>
    private IEnumerator CheckZoom_Coroutine()
    {
        yield return new WaitForSeconds(.5f);

        // Holds until the defender player has at least one entity.
        while (GameplayManager.instance.DefenderPlayer.Entities.Count == 0)
            yield return null;

        while (true)
        {
			if (EntityFactory.Instance == null || MapSettings.instance == null)
			{
				yield return null;
				continue;
			}

			List<Entity> westEntities = EntityFactory.Instance.GetEntitiesOfTeam(Team.West);

            // With no West entities it checks again every 0.2 s.
            if (westEntities.Count == 0)
            {
				yield return new WaitForSeconds(0.2f);
				continue;
            }

			ClosestMovingEntity = null;

			for (int i = westEntities.Count - 1; i >= 0; i--)
            {
                if (westEntities[i].State != EntityState.Dead)
                {
                    ClosestMovingEntity = westEntities[i];
                    ClosestMovingEntityPos = ClosestMovingEntity.Position;
                    break;
                }
            }

            var targets = QuadTreeFinder.FindRect(new Vector2(ClosestMovingEntityPos.x, MapSettings.instance.mapLeftBot.y + MapSettings.instance.mapSize.y / 2f), zoomAreaCheckWidth, MapSettings.instance.mapSize.y);
            float furthestDistance = 0f;

            if (targets.Count > 1)
            {
                //First, find if there's something to unzoom for
                for (int i = 1; i < targets.Count; i++)
                {
                    var d = (MapSettings.instance.mapLeftBot.y + MapSettings.instance.mapSize.y / 2f) - targets[i].Position.z;
                    if (d > furthestDistance)
                        furthestDistance = Mathf.Abs(d);
                }
            }

            // For example, middle Z 50 and a target at Z 40 give d 10, above the default 6, so far
            // zoom.
            if (furthestDistance > zoomUnitCheckPosZ)
            {
                SetFarZoom();
            }
            else
            {
                SetDefaultZoom();
            }

            yield return new WaitForSeconds(zoomCheckInterval);
        }
    }

    /// <summary>
    /// Applies factor at once and then holds a lock for zoomChangeInterval. Requests during the
    /// lock end immediately without effect.
    /// </summary>
    private IEnumerator SetZoom(float factor)
    {
        if (canChangeZoomFactor)
        {
            canChangeZoomFactor = false;
            zoomFactor = factor;

            yield return new WaitForSeconds(zoomChangeInterval);

            canChangeZoomFactor = true;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        if (MapSettings.instance != null)
        {
            Gizmos.DrawWireCube(new Vector3(ClosestMovingEntityPos.x, 0, MapSettings.instance.mapLeftBot.y + MapSettings.instance.mapSize.y / 2f), new Vector3(zoomAreaCheckWidth, 0.1f, MapSettings.instance.mapSize.y));
        }
    }

    /// <summary>
    /// Runs three layers each frame: container position (skipped while dragged), camera local Z
    /// easing, and container rotation easing. It returns early while blocked or while any close-up
    /// progress remains, leaving that motion to the fade coroutine.
    /// </summary>
    private void Update()
	{
		if (IsBlockedUpdate || LookAtBaseCurveProgress > 0f)
		{
			return;
		}

		if (!IsDragged)
        {
			if (!FreeCamera && Player.LocalPlayer != null && Player.LocalPlayer.Hero != null)
			{
                // Visible width is measured at the hero's depth by projecting viewport X 0 and 1
                // at the hero's viewport Y and Z.
                var centerHeroPointInViewport = Cam.WorldToViewportPoint(Player.LocalPlayer.Hero.Position);

                var borderLeftMost = Cam.ViewportToWorldPoint(new Vector3(0f, centerHeroPointInViewport.y, centerHeroPointInViewport.z)).x;
                var borderRightMost = Cam.ViewportToWorldPoint(new Vector3(1f, centerHeroPointInViewport.y, centerHeroPointInViewport.z)).x;

                var screenWHorizontalLength = borderRightMost - borderLeftMost;

                var heroPosOffsetInView = screenWHorizontalLength * heroPositionXOnScreenView;

                var autoXPoint = Player.LocalPlayer.Hero.Position.x - heroPosOffsetInView;

           		if (IsInMapFlight && isMapFlightInited)
            	{
					if (isMapFlightStarted)
					{
						mapFlightCurrentTime += Time.deltaTime / MapFlightTime;
						// Flies from the enemy base's X to the current follow point, with Z
						// blended between the path's Z at both ends.
						TargetXPos = Mathf.Lerp(startMapFlightPosX, autoXPoint, mapFlightCurrentTime);
						TargetZPos = Mathf.Lerp(CameraInGamePath.instance.FindClosestZPos(startMapFlightPosX) + zOffsetFromCameraPath, CameraInGamePath.instance.FindClosestZPos(autoXPoint) + zOffsetFromCameraPath, mapFlightCurrentTime);
					}

					// A left-button release skips the flight only in PvP and outside the first
					// tutorial battle.
					if (Input.GetMouseButtonUp(0) && DestroyableSingleton<GameplayManager>.instance.PlayMode == PlayMode.PvP && !TutorialManager.instance.IsInFirstTutorialBattle)
					{
						SkipMapFlight();
					}
				}
                else
                {
                    // Caps the follow point at the boss's X.
                    if (DestroyableSingleton<GameplayManager>.instance.PlayerDefender.Boss != null)
                    {
                        if (autoXPoint > DestroyableSingleton<GameplayManager>.instance.PlayerDefender.Boss.Position.x)
                        {
                            autoXPoint = DestroyableSingleton<GameplayManager>.instance.PlayerDefender.Boss.Position.x;
                        }
                    }

                    // Without an initialized, enabled GameProgressChecker, the target stays at the
                    // camera's current X and the hero is not followed.
                    TargetXPos = Trans.position.x;

                    if (DestroyableSingleton<GameProgressChecker>.instance != null && DestroyableSingleton<GameProgressChecker>.instance.enabled && DestroyableSingleton<GameProgressChecker>.instance.Inited)
                    {
						TargetXPos = autoXPoint;
					}

                    if (DestroyableSingleton<PortalController>.instance != null)
                    {
                        // With a portal present, the target stays at least 10 units right of it.
                        TargetXPos = Mathf.Max(TargetXPos, DestroyableSingleton<PortalController>.instance.transform.position.x + 10f);
                    }
                    TargetZPos = CameraInGamePath.instance.FindClosestZPos(TargetXPos) + zOffsetFromCameraPath;
                }

                var newPos = new Vector3(TargetXPos, ContainerPosition.y, TargetZPos);

                var lerp = moveSpeed * Time.deltaTime;
				ContainerPosition = Vector3.Lerp(ContainerPosition, newPos, lerp > 1f ? 1f : lerp);
                // A threshold of 0.2 squared means about 0.45 units of remaining distance.
                IsMoving = (newPos - ContainerPosition).sqrMagnitude > 0.2f;
            }
            else
            {
                TargetXPos = ContainerPosition.x;

                // noBounceBack is set true exactly when the container lies outside the zone and
                // eases back to its edge on X only; inside the zone momentum applies instead.
                bool noBounceBack = true;
                if (ContainerPosition.x < MinXPosition + bounceXDeltaFromLeftBorder)
                {
                    TargetXPos = MinXPosition + bounceXDeltaFromLeftBorder;
                }
                else if (ContainerPosition.x > MinXPosition + DestroyableSingleton<MapSettings>.instance.BuildLimitDistance + bounceXDeltaFromRightBorder)
                {
                    TargetXPos = MinXPosition + DestroyableSingleton<MapSettings>.instance.BuildLimitDistance + bounceXDeltaFromRightBorder;
                }
                else
                {
                    noBounceBack = false;
                }

                if (noBounceBack)
                {
                    var newPos = new Vector3(TargetXPos, ContainerPosition.y, ContainerPosition.z);

                    var lerp = moveSpeed * Time.deltaTime;
                    ContainerPosition = Vector3.Lerp(ContainerPosition, newPos, lerp > 1f ? 1f : lerp);
                }
                else
                {
                    // Momentum below 0.01 (|x|+|z|) stops; otherwise it decays by
                    // moveSlowDownFactor each frame.
                    if (Mathf.Abs(moveVector.x) + Mathf.Abs(moveVector.z) < 0.01f)
                    {
						moveVector = Vector3.zero;
                    }
                    else
                    {
                        moveVector = Vector3.Lerp(moveVector, Vector3.zero, moveSlowDownFactor);
                    }

                    // Momentum is scaled by moveCursorFactor, then the distance cap and map limits
                    // clamp the result.
                    ContainerPosition = ContainerPosition + moveVector * moveCursorFactor;
                    CheckContainerPosition();
                }
            }
        }

        // Only local Z changes here, eased per frame rather than per second toward startLocalPos.z
        // + zoomFactor.
        var posWithOffset = new Vector3(Trans.localPosition.x, Trans.localPosition.y, startLocalPos.z + zoomFactor);
        Trans.localPosition = cameraPositionOffset = Vector3.Lerp(cameraPositionOffset, posWithOffset, zoomSlowDownFactor);

		//rotation
		var deltaRotation = Quaternion.Euler(StartContainerRotation.eulerAngles +
        								new Vector3(0, angleDiff * angleIndices[currentAngleIndex], 0));
		// Yaw is added to the start rotation's Euler angles and eased by cameraChangeLerpFactor
		// each frame.
		ContainerRotation = containerRotationOffset = Quaternion.Lerp(containerRotationOffset, deltaRotation, cameraChangeLerpFactor);
    }

    public void SwitchView()
    {
        currentAngleIndex = (currentAngleIndex + 1) % angleIndices.Length; //循环0,1,0,-1
    }

    /// <summary>
    ///   drag start 
    /// </summary>
    private void OnDragStart(int pointerId, Vector2 screenPos)
    {


		// Refused when manual mode is unavailable, during the map flight, while a dragon entity is
		// held, after the game ends, for touches begun over GUI, when build mode takes the drag,
		// or mid-pinch or mid-zoom.
		if (!CanEnterManualMode || IsInMapFlight || PersistentSingleton<DragonManager>.instance.HasPickedUpInteractiveEntity || DestroyableSingleton<GameplayManager>.instance.IsGameFinished)
		{
			return;
		}

        if (Singleton<PointerController>.instance.currentPointers[pointerId].isOverGUIOnPhaseBegin)
        {
            return;
        }

        if (BuildManager.instance.IsActive && BuildManager.instance.OnEntityDragStart(pointerId, screenPos))
        {
            return;
        }

        if (IsPinching || ZoomChangeProgress > .05f && ZoomChangeProgress < .95f)
        {
            return;
        }

        // Claiming the pointer makes IsDragged true and pauses Update's positioning. The anchor
        // resets so the drag can reach maxMoveDistance from here, and old momentum is cleared.
        dragPointerId = pointerId;

        oldMousePos = screenPos.ToVec3XY();

        properCameraPositionCache = ContainerPosition;

        moveVector = Vector3.zero;
    }

    /// <summary>
    ///   drag end
    /// </summary>
    private void OnDragStop(int pointerId, Vector2 screenPos)
    {
        // Build mode hears every drag end, including ones the camera didn't claim.
        if (BuildManager.instance.IsActive)
        {
            BuildManager.instance.OnEntityDragStop(pointerId, screenPos);
        }

        if (dragPointerId != pointerId)
        {
            return;
        }

        if (IsPinching || ZoomChangeProgress > .05f && ZoomChangeProgress < .95f)
        {
            return;
        }

		// The last step is converted as in OnDragMove, but only to zero momentum when it is under
		// 0.1 units, so a still release leaves no momentum.
		Vector3 newMousePos = screenPos.ToVec3XY();
        var moveOffset = newMousePos - oldMousePos;
        moveOffset *= manualMoveSpeed;

        moveOffset.z = moveOffset.y;
        moveOffset.y = 0;
        moveOffset.x = -moveOffset.x;
        moveOffset.z = -moveOffset.z;

		if (Mathf.Abs(moveOffset.x) + Mathf.Abs(moveOffset.z) < 0.1)
		{
			moveVector = Vector3.zero;
		}
    }

    /// <summary>
    ///   drag move
    /// </summary>
    private void OnDragMove(int pointerId, Vector2 screenPos)
    {
        if (dragPointerId != pointerId)
        {
            return;
        }

        if (IsPinching || ZoomChangeProgress > .05f && ZoomChangeProgress < .95f)
        {
            return;
        }

        // Picking up a dragon entity mid-drag hands over to OnDragStop and moves nothing.
        if (PersistentSingleton<DragonManager>.instance.HasPickedUpInteractiveEntity)
        {
            OnDragStop(pointerId, screenPos);
            return;
        }

        if (GameplayManager.instance.IsGameFinished)
            return;

        // Screen X maps to world X and screen Y to world Z, both negated so the camera moves
        // opposite the finger. For example, 100 px right at 0.03 gives x -3.
        Vector3 newMousePos = screenPos.ToVec3XY();
        var moveOffset = newMousePos - oldMousePos;
        moveOffset *= manualMoveSpeed;

        moveOffset.z = moveOffset.y;
        moveOffset.y = 0;
        moveOffset.x = -moveOffset.x;
        moveOffset.z = -moveOffset.z;

        //旋转
        moveOffset = Quaternion.Euler(0, angleDiff * angleIndices[currentAngleIndex], 0) * moveOffset;


        // X is kept within follow point ± width × heroDeltaXOnScreenView. For example, hero 100,
        // width 50, position 0.2 and delta 0.4 give follow point 90 and band 70..110. Z is not
        // banded.
        float buildLimit = ContainerPosition.x + moveOffset.x;
        if (Player.LocalPlayer.Hero)
        {
            var p = Player.LocalPlayer.Hero.Position;
            var p3 = Cam.WorldToViewportPoint(p);
            var borderLeftMost = Cam.ViewportToWorldPoint(new Vector3(0, p3.y, p3.z)).x;
            var borderRightMost = Cam.ViewportToWorldPoint(new Vector3(1, p3.y, p3.z)).x;
            var screenWHorizontalLength = borderRightMost - borderLeftMost;
            var heroPosOffsetInView = screenWHorizontalLength * heroPositionXOnScreenView;
            var dragOffsetInView = screenWHorizontalLength * heroDeltaXOnScreenView;
            buildLimit = Mathf.Clamp(buildLimit, p.x - heroPosOffsetInView - dragOffsetInView,
                                    p.x - heroPosOffsetInView + dragOffsetInView);
        }

        ContainerPosition = new Vector3(buildLimit, ContainerPosition.y, ContainerPosition.z + moveOffset.z);
        CheckContainerPosition();

        oldMousePos = newMousePos;

		// The same offset feeds momentum, so a fast drag keeps gliding after release.
		moveVector = Vector3.Lerp(moveVector, moveOffset, cameraDamping);
    }

    /// <summary>
    /// Caps first to maxMoveDistance around properCameraPositionCache, then to the map limits, so
    /// the map limits win. For example, anchor 50, max 70 and map 10..185: x 200 → 120 → 120; x -30
    /// → -20 → 10.
    /// </summary>
    private void CheckContainerPosition()
    {
        var x = ContainerPosition.x;
        var z = ContainerPosition.z;

        // For manual camera moves
        if (ContainerPosition.x > properCameraPositionCache.x + maxMoveDistanceX)
        {
            x = properCameraPositionCache.x + maxMoveDistanceX;
        }
        else if (ContainerPosition.x < properCameraPositionCache.x - maxMoveDistanceX)
        {
            x = properCameraPositionCache.x - maxMoveDistanceX;
        }

        if (ContainerPosition.z > properCameraPositionCache.z + maxMoveDistanceZ)
        {
            z = properCameraPositionCache.z + maxMoveDistanceZ;
        }
        else if (ContainerPosition.z < properCameraPositionCache.z - maxMoveDistanceZ)
        {
            z = properCameraPositionCache.z - maxMoveDistanceZ;
        }

        // For map boundaries
        x = x > MinXPosition ? (x < MaxXPosition ? x : MaxXPosition) : MinXPosition;
        z = z > MinZPosition ? (z < MaxZPosition ? z : MaxZPosition) : MinZPosition;

        ContainerPosition = new Vector3(x, ContainerPosition.y, z);
    }

    /// <summary>
    /// Drives one fade direction to its end. A fade-in first spends 0.4 s returning zoom and view
    /// angle to their defaults if either differs, then re-records the pre-fade pose. Each end of
    /// frame it steps the curve until progress reaches 0.999 (in) or 0 (out), clears the fading
    /// flag and runs the callback.
    /// </summary>
    private IEnumerator UpdateFadeIntoBaseCoroutine(bool isFadeIn, Action onFinish)
    {
		if (isFadeIn)
		{
			if (currentAngleIndex != 0 || zoomFactor != zoomFactorBasic)
			{
				var start = Time.time;
				var targetPos = new Vector3(Trans.localPosition.x, Trans.localPosition.y, startLocalPos.z + zoomFactorBasic);
				var currentPos = Trans.localPosition;
				var currentRotation = ContainerRotation;

				while (Time.time < start + 0.4f)
				{
					// t runs 0..1 over 0.4 s. The last frame's t stays below 1, so the assignments
					// after the loop land exactly on the targets.
					var t = (Time.time - start) / 0.4f;
					if (zoomFactor != zoomFactorBasic)
					{
						Trans.localPosition = cameraPositionOffset = Vector3.Lerp(currentPos, targetPos, t);
					}

					if (currentAngleIndex != 0)
					{
						ContainerRotation = containerRotationOffset = Quaternion.Lerp(currentRotation, StartContainerRotation, t);
					}
					yield return null;
				}
				Trans.localPosition = cameraPositionOffset = targetPos;
				ContainerRotation = containerRotationOffset = StartContainerRotation;
			}

			zoomFactor = zoomFactorBasic;
			currentAngleIndex = 0;

			// Recorded after the rotation reset, so the saved forward matches the default angle
			// the fade-out returns to.
			if (ContainerTrans != null)
			{
				preFadeIntoBaseContainerPos = ContainerTrans.position;
				preFadeIntoBaseContainerForward = ContainerTrans.forward;
			}
		}

		var wait = new WaitForEndOfFrame();
		while (isFadeIn && LookAtBaseCurveProgress < 0.999f || !isFadeIn && LookAtBaseCurveProgress > 0f)
		{
			if (isFadeIn)
			{
				UpdateFadeIntoLookAtBase(Time.deltaTime);
			}
			else
			{
				UpdateFadeIntoLookAtBase(-Time.deltaTime, preFadeIntoBaseContainerPos, preFadeIntoBaseContainerForward);
			}
			yield return wait;
		}

		// Cleared before the callback, so FadeIn/FadeOut called from it pass the fading guard.
		isCameraFading = false;
		
        if (onFinish != null)
            onFinish();
        fadeIntoBaseCoroutine = null;
    }

    /// <summary>
    /// Touches begun over GUI are ignored. Otherwise the drag pointer is freed at the end of the
    /// frame, so OnDragStop in this frame still matches it.
    /// </summary>
    private void OnPointerUp(int pointerId, Vector2 screenPos)
    {
        if (Singleton<PointerController>.instance.currentPointers[pointerId].isOverGUIOnPhaseBegin)
        {
            return;
        }

        StartCoroutine(WaitForDragStop_Coroutine());
    }

    private IEnumerator WaitForDragStop_Coroutine()
    {
        yield return new WaitForEndOfFrame();
        dragPointerId = -1;
    }

    /// <summary>
    /// Each frame sets local X and Y to random offsets of up to shakeFactor around startLocalPos,
    /// with Z at startLocalPos.z + zoomFactor. Amplitude stays full for 75% of the time, then falls
    /// linearly; at 87.5% damper = 1 − (3.5 − 3) = 0.5.
    /// </summary>
    private IEnumerator ShakeCoroutine()
    {
        float elapsed = 0f;
        while (elapsed < shakingDuration)
        {
            float percentComplete = elapsed / shakingDuration;
            float damper = 1f - Mathf.Clamp(4f * percentComplete - 3f, 0f, 1f);

            float x = UnityEngine.Random.value * 2f - 1f;
            float y = UnityEngine.Random.value * 2f - 1f;
            float z = UnityEngine.Random.value * 2f - 1f;
            x *= shakeFactor * damper;
            y *= shakeFactor * damper;

            Vector3 newPos = new Vector3(x, y, zoomFactor);
            Trans.localPosition = newPos + startLocalPos;

            // Dividing by timeScale counts real seconds: deltaTime 0.01 at timeScale 0.5 adds
            // 0.02.
            elapsed += Time.deltaTime / Time.timeScale;

            yield return null;
        }

        // Restores the eased zoom position and resets the shake state, so the next Shake starts a
        // new shake.
        Trans.localPosition = cameraPositionOffset;
        shakingDuration = 0f;
        shakeFactor = 0f;
    }
}
