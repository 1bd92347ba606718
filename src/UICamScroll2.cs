/*
 * Scrolls one or more cameras along a single axis from pointer drags, with elastic soft borders
 * inside hard limits. Drag callbacks write the shared current position directly; the setter clamps
 * it to the hard borders and copies it into each camera's x or y. When a drag ends, a target is
 * placed ahead by the remaining momentum. While no confirmed drag is active, Update eases the
 * position toward that target, or back to the nearest soft border when it lies outside the soft
 * range. Enabling or disabling the component puts the position back at the soft lower border.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


public class UICamScroll2 : MonoBehaviour,
			   IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public enum ScrollDirection
	{
		Horizontal,
		Vertical
	}


	//===========================================================================================

	[Header("Cameras"), SerializeField]
	private Camera[] cameras;

	[Header("Parameters")]
	public ScrollDirection scrollDirection = ScrollDirection.Horizontal;
	/// <summary>
	/// Fraction of momentum kept on each drag frame where the pointer barely moves, so holding
	/// still gradually cancels the fling.
	/// </summary>
	public float energyOnHoldDegenerationSpeed = 0.6f;
	public float scrollSpeed = 1f;
	public float afterScrollMultiplier = 1f;

	// for drag we support only 1 finger
	public float minDrag = 20;


	/// <summary>
	/// Once the eased position is closer than this to the target, it snaps onto the target and
	/// easing stops.
	/// </summary>
	public float pixelTolerance = 1f;
	public float hardLowerBorder = -120f;
	[Header("Borders")]
	public float softLowerBorder = 0f;
	public float softUpperBorder = 2000f;
	public float hardUpperBorder = 2180f;

	/// <summary>
	/// When set, the curve maps the scaled frame time to the lerp fraction that Update uses.
	/// </summary>
	[HideInInspector]
	public bool useCustomInterpolationCurve = false;
	[HideInInspector]
	public AnimationCurve interpolationCurve;


	//===========================================================================================

	private int viewDir = 0;
	/// <summary>
	/// Momentum in world units, added to the position in the direction of viewDir when the drag
	/// ends.
	/// </summary>
	private float afterScrollDelta;


	public float CurrentPositionValueOnSingleAxis
	{
		get {
			return currentPositionValueOnSingleAxis;
		} 

		// Clamping here keeps every camera inside the hard borders, whatever the caller passes;
		// the other axes of each camera are left untouched.
		private set {
			currentPositionValueOnSingleAxis = Mathf.Clamp (value, hardLowerBorder, hardUpperBorder);
			for (int i = 0; i < cameras.Length; ++i) {
				cameras [i].transform.position = ValueToPos (cameras [i].transform.position, currentPositionValueOnSingleAxis);
			}
		} 
	}

	private float TargetPositionValueOnSingleAxis
	{
		get {
			return targetPositionValueOnSingleAxis;
		}

		set {
			targetPositionValueOnSingleAxis = Mathf.Clamp (value, hardLowerBorder, hardUpperBorder);
		}
	}

	/// <summary>
	/// Returns 1 below the soft lower border and -1 above the soft upper one, which is the
	/// direction the position must move to get back inside.
	/// </summary>
	private int BounceDirection
	{
		get
		{
			if ( CurrentPositionValueOnSingleAxis < softLowerBorder ) return 1;
			if ( CurrentPositionValueOnSingleAxis > softUpperBorder ) return -1;
			return 0;
		}
	}


	//===========================================================================================

	private Camera MainCamera
	{
		// Only this camera converts screen points to world points during a drag, but every camera
		// in the array is moved.
		get {
			return cameras.Length > 0 ? cameras [0] : null;
		}
	}


	public void SetCameras(params Camera[] cams)
	{
		// A null argument becomes an empty array, so Update and the drag handlers then do nothing
		// because MainCamera is null.
		cameras = cams ?? new Camera[0];
	}

	public void SetBorders(float hardLower, float softLower, float softUpper, float hardUpper)
	{
		softLowerBorder = softLower;
		hardLowerBorder = hardLower;

		softUpperBorder = softUpper;
		hardUpperBorder = hardUpper;
	}

	public void ResetCamPos()
	{
		CurrentPositionValueOnSingleAxis = softLowerBorder;
	}


	public void SetPositionToLastCached()
	{
		CurrentPositionValueOnSingleAxis = lastCamX;
	}

	public void SetPositionToCampaignMission( GUIBuildCampaignMission mission )
	{
		float missionPosX = (mission.gameObject.transform.parent as RectTransform).anchoredPosition.x;
		// Clamped to the soft borders, so Update starts no bounce afterwards.
		float camX = missionPosX - 965.0f;
		camX = Mathf.Clamp( camX, softLowerBorder, softUpperBorder );
		CurrentPositionValueOnSingleAxis = camX;
	}
	

	void OnEnable()
	{
		ResetCamPos();
	}


	void OnDisable()
	{
		ResetCamPos();
	}


	//===========================================================================================

	private void Update()
	{
		if (MainCamera == null) return;
		if (isDragConfirmed) return;

		// While outside the soft range, the bounce overrides any fling target.
		int bounceDir = BounceDirection;
		if (bounceDir != 0)
		{
			// reset target
			TargetPositionValueOnSingleAxis = bounceDir == 1 ? softLowerBorder : softUpperBorder;
			viewDir = bounceDir;
		}

		if (CurrentPositionValueOnSingleAxis != TargetPositionValueOnSingleAxis && viewDir != 0)
		{
			var min = Mathf.Min(CurrentPositionValueOnSingleAxis, TargetPositionValueOnSingleAxis);
			var max = Mathf.Max(CurrentPositionValueOnSingleAxis, TargetPositionValueOnSingleAxis);

			var deltaTime = Time.deltaTime * scrollSpeed;
			if (useCustomInterpolationCurve)
				deltaTime = interpolationCurve.Evaluate(deltaTime);

			// Each frame covers a fixed fraction of the remaining gap, starting from the lower
			// value when moving up and from the higher one when moving down. With current 0,
			// target 100 and a fraction of 0.1, this gives 10, then 19, then 27.1.
			var lerp = viewDir == 1 ? deltaTime : 1 - deltaTime;

			var result = Mathf.Lerp(min, max, lerp);
			if (Mathf.Abs(TargetPositionValueOnSingleAxis - result) < pixelTolerance)
			{
				CurrentPositionValueOnSingleAxis = TargetPositionValueOnSingleAxis;
				viewDir = 0;
			}
			else
			{
				CurrentPositionValueOnSingleAxis = result;
			}
		}
	}


	//===========================================================================================

	float PosToValue(Vector2 vec2)
	{
		switch (scrollDirection)
		{
			case ScrollDirection.Horizontal: return vec2.x;
			case ScrollDirection.Vertical: return vec2.y;
			default:
				Debug.LogError("Unsupported scroll direction: " + scrollDirection);
				return 0;
		}
	}

	Vector3 ValueToPos(Vector3 vec3, float value)
	{
		switch (scrollDirection)
		{
			case ScrollDirection.Horizontal:
				vec3.x = value;
				break;
			case ScrollDirection.Vertical:
				vec3.y = value;
				break;
			default:
				Debug.LogError("Unsupported scroll direction: " + scrollDirection);
				break;
		}

		return vec3;
	}

	private bool isDragging = false;
	/// <summary>
	/// Update skips easing only after a drag is confirmed, so a touch that has not moved yet does
	/// not stop a glide already in progress.
	/// </summary>
	private bool isDragConfirmed = false;
	private Vector2 pointerLastScreenPos;
	private float lastCamX;
	private float currentPositionValueOnSingleAxis;
	private float targetPositionValueOnSingleAxis;
	private float deltaWorld;

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (MainCamera == null)
			return;

		// A drag starts only if the first tracked pointer has a hit list; otherwise the other
		// handlers ignore it.
		if (Singleton<PointerController>.instance == null) return;
		if (Singleton<PointerController>.instance.currentPointers.Length > 0)
		{
			PointerController.Pointer pointer = Singleton<PointerController>.instance.currentPointers[0];
			if (pointer.guiObjectsHit == null) return;

			pointerLastScreenPos = eventData.position;
			isDragging = true;
			isDragConfirmed = false;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (MainCamera == null)
			return;

		if (!isDragging) return;

		if (!isDragConfirmed)
		{
			// With minDrag 20, a move of 15 px is not yet a drag, while a move of 25 px confirms
			// it. On confirmation the start point is reset, so the pixels moved before that are
			// not applied.
			float sqrMagnitude = (pointerLastScreenPos - eventData.position).sqrMagnitude;
			isDragConfirmed = sqrMagnitude > minDrag * minDrag;

			if (isDragConfirmed)
				pointerLastScreenPos = eventData.position;
		}

		if (!isDragConfirmed) return;

		// The camera moves opposite to the pointer's world movement, which keeps the content under
		// the finger.
		deltaWorld = PosToValue(MainCamera.ScreenToWorldPoint(eventData.position) - MainCamera.ScreenToWorldPoint(pointerLastScreenPos));
		pointerLastScreenPos = eventData.position;

		CurrentPositionValueOnSingleAxis = PosToValue(MainCamera.transform.position) - deltaWorld;

		// Holding still shrinks momentum, for example 5, 3, 1.8, 1.08, and then 0 once it falls
		// below 1.
		if (Mathf.Abs(deltaWorld) < 0.01f)
		{
			// decrease energy
			afterScrollDelta *= energyOnHoldDegenerationSpeed;
			if (afterScrollDelta < 1)
			{
				afterScrollDelta = 0;
				viewDir = 0;
			}
		}
		else
		{
			// This records the direction the camera is moving, which is opposite to the pointer.
			viewDir = -Convert.ToInt32(Mathf.Sign(deltaWorld));
			afterScrollDelta = Mathf.Abs(deltaWorld) * afterScrollMultiplier;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (MainCamera == null)
			return;

		if (!isDragging && !isDragConfirmed) return;

		isDragging = false;
		isDragConfirmed = false;

		// With current 500, viewDir -1 and momentum 30, the target becomes 470, and Update then
		// glides there.
		TargetPositionValueOnSingleAxis = CurrentPositionValueOnSingleAxis + viewDir * afterScrollDelta;

		// Cached so that SetPositionToLastCached can later restore the position where the fling
		// was headed.
		lastCamX = TargetPositionValueOnSingleAxis;
	}

	//===========================================================================================
}
