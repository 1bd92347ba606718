/*
 * Base view for items that a pointer lifts and a dragon consumes. OnBeingPickedUp records the
 * start pose and runs HoldCoroutine, which raises PickupProgress each frame. The PickupProgress
 * setter lifts the item between ground height and a point above the last dragon's health bar, and
 * keeps it under the pointer. OnBeingDropped clears the pointer id, which ends the hold loop. It
 * then either passes the item to a dragon through OnInteract and the subclass's
 * OnInteractInternal, or slides it to CalculateFreeDropPosition and resets progress to zero. Start
 * enables the NavMeshAgent that Awake cached.
 */
using System.Collections;
using Animations;
using Core.Enums;
using UnityEngine;
using UnityEngine.AI;

public abstract class GuardianInteractionEntityView : MiscUnitView
{
    public enum IType
    {
        Undefined,
        Feed,
        Fitness,
        Happiness,
    }

    public abstract IType Type { get; }

    public GenericAnimator gAnimator;

    public Collider colliderRef;


    public AnimationCurve pickupCurve;
    public AnimationCurve dropCurve;
    public Transform fingerKeepPoint;

    public Transform shadow;
    public Transform shadowDistReference;

    public float pickupSpeed = 1;

    /// <summary>
    /// Sets how fast the shadow shrinks as the item rises; see Update.
    /// </summary>
    public float shadowToDistanceFromGround = 1;
    /// <summary>
    /// Extra height above the dragon's health bar origin at full lift.
    /// </summary>
    public float offsetFromDragonHead = 1;


    /// <summary>
    /// Recorded at pickup; the drop position code falls back to it when no drop point is found.
    /// </summary>
    protected Vector3 startPickupPosition;
    protected float startPickupRotation;

    /// <summary>
    /// -1 means no pointer holds the item. Both the hold loop and the finger-following step test
    /// for it.
    /// </summary>
    protected int currentPointerId;

    protected NavMeshAgent navAgent;

    public event System.Action<GuardianInteractionEntityView, DragonView> onInteracted;

    public static T Spawn<T>(string skinName, Vector3 position) where T : GuardianInteractionEntityView
    {
        // Loads a pooled prefab instance with a random yaw; the `as` cast yields null if the
        // instance is not a T.
        return AssetPool.LoadPrefabInstance<MiscUnitView>(skinName, position, Quaternion.Euler(0, Random.value * 360, 0), false) as T;
    }

    float pickupProgress;
    public virtual float PickupProgress
    {
        get
        {
            return pickupProgress;
        }
        protected set
        {
            // Clamping makes HoldCoroutine's repeated += stop at 1.
            pickupProgress = Mathf.Clamp01(value);

            var pos = fingerKeepPoint.position;
            // The offset from pivot to finger point is kept so that the finger point, not the
            // pivot, ends up at the computed height.
            var fingerPosRelOnWorld = pos - Trans.position;

            if (pickupProgress < 0.001f)
            {
                pos.y = startPickupPosition.y + fingerPosRelOnWorld.y;
            }



            float heightMul = pickupCurve.Evaluate(pickupProgress);

            var dragonShadowPos = DestroyableSingleton<MapSettings>.instance.groundY;
            // At heightMul 0 the finger point sits at ground height plus its offset; at 1 it sits
            // offsetFromDragonHead above the health bar origin plus the offset. With ground 0, bar
            // 3 and offsetFromDragonHead 1, a heightMul of 0.5 gives 2 plus the offset.
            pos.y = Mathf.Lerp(dragonShadowPos + fingerPosRelOnWorld.y, DragonView.lastDragonView.HealthBarOriginPos.y + offsetFromDragonHead + fingerPosRelOnWorld.y, heightMul);

            //Position under finger
            if (currentPointerId != -1 && Singleton<PointerController>.instance.currentPointers[currentPointerId] != null)
            {
                var p = Singleton<PointerController>.instance.currentPointers[currentPointerId].currentPos.ToVec3XY();

                // Keeps the computed height and moves horizontally to where the pointer's screen
                // ray meets that height.
                pos = CalcPositionUnderFinger(pos, p);
            }
            // Shifts the whole transform by the finger point's delta, so the finger point lands on
            // pos.
            Trans.position += pos - fingerKeepPoint.position;

            // The agent is on only while the item rests on the ground and off while it is lifted.
            navAgent.enabled = pickupProgress < 0.001f;
        }
    }

    protected virtual void Update()
    {
        if (this == null)
            return;

        if (shadow != null && DestroyableSingleton<MapSettings>.instance != null)
        {
            // Pins the shadow 0.01 above ground height while keeping its own x and z.
            shadow.position = new Vector3(shadow.position.x, DestroyableSingleton<MapSettings>.instance.groundY + 0.01f, shadow.position.z);

            var shadowDistToGround = shadow.position.y - shadowDistReference.position.y;

            // The distance is negative while the reference is above the shadow, so scale falls as
            // the item rises. At 2 units up with a multiplier of 0.25, 1 - 0.5 gives 0.5; the
            // result is clamped at 0.
            float shadowScale = Mathf.Max(0, 1 + shadowDistToGround * shadowToDistanceFromGround);
            shadow.localScale = new Vector3(shadowScale, shadowScale, shadowScale);
        }
    }

    public void OnBeingDropped(DragonView dragonView)
    {
        // Clearing the pointer id ends HoldCoroutine's loop and stops finger following in the
        // PickupProgress setter.
        currentPointerId = -1;
        if (dragonView == null)
        {
            var startDragPos = new Vector3(Trans.position.x, DestroyableSingleton<MapSettings>.instance.groundY, Trans.position.z);
            var tpos = CalculateFreeDropPosition(startDragPos);

            // Targets the ground point under the item, snapped by CalculateFreeDropPosition. A
            // squared distance over 5 (about 2.24 units) passes true for isTeleport.
            StartCoroutine(SlowDropCoroutine(tpos, (startDragPos - tpos).sqrMagnitude > 5));
        }
        else
            OnInteract(dragonView);
    }

    public virtual void OnBeingPickedUp(int currentPointerId)
    {
        gAnimator.SetBool("DropDown", false);
        this.currentPointerId = currentPointerId;
        gAnimator.SetTrigger(AnimationTrigger.PickUp);
        // The pickup position and yaw are stored before the hold loop starts. The loop swings the
        // yaw around this value, and drops fall back to this position.
        startPickupPosition = Trans.position;
        startPickupRotation = Trans.rotation.eulerAngles.y;

        StartCoroutine(HoldCoroutine());
    }

    public void InstantAppear()
    {
        gAnimator.SetBool("InstantAppear", true);
    }

    void OnInteract(DragonView guardian)
    {
        // Subclass behavior runs before listeners are notified.
        OnInteractInternal(guardian);
        if (onInteracted != null)
        {
            onInteracted(this, guardian);
        }
    }

    protected abstract void OnInteractInternal(DragonView guardian);


    protected virtual Vector3 CalculateFreeDropPosition(Vector3 baseTargetPos)
    {
        Vector3 realTargetPosition;

        NavMeshHit navMeshHit;
        // Searches within 100 units, then within 1000, over all areas (mask -1). If both searches
        // fail, it uses the pickup position.
        if (NavMesh.SamplePosition(baseTargetPos, out navMeshHit, 100.0f, -1))
        {
            realTargetPosition = navMeshHit.position;
        }
        else if (NavMesh.SamplePosition(baseTargetPos, out navMeshHit, 1000.0f, -1)) //Big search radius, just in case
        {
            realTargetPosition = navMeshHit.position;
        }
        else
        {
            realTargetPosition = startPickupPosition;
        }
        return realTargetPosition;
    }

    protected virtual void Start()
    {
        // Depends on Awake having cached navAgent.
        navAgent.enabled = true;
        UpdateCamDuringHold = true;
    }
    protected override void Awake()
    {
        base.Awake();
        navAgent = GetComponent<NavMeshAgent>();

        if (navAgent == null)
        {
            Debug.LogError("Sheep doesnt have navMeshAgent");
        }

    }

    protected Vector3 CalcPositionUnderFinger(Vector3 currentPos, Vector3 screenPoint)
    {
        // Intersects the camera ray through the screen point with the horizontal plane at
        // currentPos.y.
        return ZenleRix.MathSupport.CalcHitPointWithGround(DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay(screenPoint), currentPos.y);
    }


    IEnumerator SlowDropCoroutine(Vector3 targetPos, bool isTeleport = false)
    {
        var startPos = Trans.position;

        gAnimator.SetBool("DropDown", true);

        float progress = 0;
        while (progress < 1)
        {
            // Progress grows by pickupSpeed per second, so the drop takes about 1/pickupSpeed
            // seconds along dropCurve.
            progress += Time.deltaTime * pickupSpeed;
            Trans.position = Vector3.Lerp(startPos, targetPos, dropCurve.Evaluate(Mathf.Min(1, progress)));
            yield return new WaitForEndOfFrame();
        }

        // Resetting to 0 re-enables the agent and lets subclasses react to landing.
        PickupProgress = 0;
    }

    IEnumerator HoldCoroutine()
    {
        var holdStartTime = Time.time;
        var timeScaled = Time.time * 0.75f;
        // Shifts the ping-pong phase of the swing based on the time the hold started.
        var rotTimeOffset = 0.5f - timeScaled - Mathf.Floor(timeScaled);

        PickupProgress = 0;

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while (currentPointerId != -1)
        {
            timeScaled = Time.time * 0.25f;
            // Full lift takes about 1/pickupSpeed seconds.
            PickupProgress += pickupSpeed * Time.deltaTime;

            // Only near full lift does the item snap under the finger, swing its yaw within ±200
            // degrees of the pickup yaw, and pan the camera.
            if (PickupProgress > 0.99f && currentPointerId != -1 && Singleton<PointerController>.instance.currentPointers[currentPointerId] != null)
            {
                var screenPoint = Singleton<PointerController>.instance.currentPointers[currentPointerId].currentPos.ToVec3XY();
                Vector3 fingerPos = fingerKeepPoint.position;
                fingerPos = CalcPositionUnderFinger(fingerPos, screenPoint);

                Trans.position += fingerPos - fingerKeepPoint.position;

                Trans.rotation = Quaternion.Euler(0, Mathf.Lerp(startPickupRotation - 200, startPickupRotation + 200, Mathf.PingPong(timeScaled + rotTimeOffset, 1)), 0);

                Debug.DrawLine(Trans.position, Trans.position - new Vector3(0, 1000, 0));

                if (UpdateCamDuringHold)
                {
                    // The pan weight rises from 0 to 10. With pickupSpeed 1 it stays 0 until 2
                    // seconds into the hold and reaches 10 at 4 seconds.
                    DestroyableSingleton<CameraController>.instance.RTSOffsetUpdate(screenPoint, 10 * Mathf.Clamp01((Time.time - holdStartTime) * 0.5f - 1 / pickupSpeed));
                }
            }

            yield return wait;
        }
    }

    /// <summary>
    /// Start sets this true; other code can turn off camera panning during a hold.
    /// </summary>
    public bool UpdateCamDuringHold { get; set; }
}
