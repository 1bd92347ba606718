using System;
using System.Collections.Generic;
using System.Linq;
using Core.Delegates;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;
using UnityEngine.AI;

using v2 = UnityEngine.Vector2;

using System.Diagnostics;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Mover))]
public class MoverPathfinder : MonoBehaviour {
    public float justPushingSpeed = 1;
    public float nextWaypointSwitchSqrDist = 10;
    public float avoidancePushDirImpact = 1;
    private static readonly bool autoRepath = true;
    private static readonly float autoRepathInterval = 0.3f;
    int lastCorner;
    Vector3 lastTargetPos;
    Vector3 lastRefreshPos;

    static readonly Vector3 vec3zero = Vector3.zero;
    static Vector3 v3zero = Vector3.zero;

    float disableAvoidanceTillTime;

    float autoRepathTimer;
    public bool IsForcedDisabled { get; set; }
    public bool DisabledAvoidance { get { return IsForcedDisabled || disableAvoidanceTillTime > Time.time; } }
    public Mover Mover { get; private set; }
    public Vector3 Position
    {
        get { return Mover.Position; }
        set { Mover.Position = value; }
    }
    public Transform AvoidanceDrawer { get; private set; }
    public Vector3 AvoidancePushDir { get; set; }
    public Vector3 ExternalForcePushVecPerUpdate { get; set; }
    public NavMeshPath Path { get; private set; }
    public Material AvoidanceDrawerMaterial { get; set; }
    public int LastCorner { get { return lastCorner; } }
    public bool CanUseOffMeshLinksOverWalls { get { return Mover.HasGhostForm || Mover.Player.Role == PlayerRole.Defend && !Mover.IsInFear; } }
    public List<OffMeshLinkInfo> CornersWithOffMeshLinks { get; private set; }
    public int NavmeshMask { get { return CanUseOffMeshLinksOverWalls ? -1 : -9; } }
    public bool IsOnOffMeshLinks { get; private set; }
    public Vector3 CurrentMoveDir { get; private set; }
    public bool NextWaypointIsOffMeshLink { get; private set; }
    public Vector3 OffMeshLinkEndPoint { get; private set; }

    public static IEnumerable<OffMeshLinkInfo> FindPathOffMeshLinkCorners(NavMeshPath path)
    {
        var corners = path.corners;

        for (int i = 0; i < corners.Length; i++)
        {
            var emitter = OffMeshLinkController.instance.FindOffMeshLinkEmitterForPos(corners[i]);

            if (emitter != null)
            {
                yield return new OffMeshLinkInfo {omEmitter = emitter, cornerIndex = i};
            }
        }
    }

    public static List<OffMeshLinkInfo> FindPathOffMeshLinkCornersList(NavMeshPath path, bool showLog = false)
    {
        var list = new List<OffMeshLinkInfo>(FindPathOffMeshLinkCorners(path));
        return list;
    }
	
	/// <summary>
	/// positioning and path calculation to nearest navmesh point within 1000.f radius
	/// </summary>
	/// <param name="Position"></param>
	/// <param name="targetPos"></param>
	/// <param name="path"></param>
	/// <param name="canUseOffMeshLinksOverWalls"></param>
	/// <returns></returns>
	public static bool CalculatePath(Vector3 Position, Vector3 targetPos, out NavMeshPath path, bool canUseOffMeshLinksOverWalls = false) {
        var mask = canUseOffMeshLinksOverWalls ? -1 : -9;

        path = new NavMeshPath();
        if (!NavMesh.CalculatePath(Position, targetPos, mask, path)) {
            NavMeshHit hit;

            FindClosestPointOnNavmesh(targetPos, out hit, true, mask);
            targetPos = hit.position;

            FindClosestPointOnNavmesh(Position, out hit, true, mask);
            return NavMesh.CalculatePath(hit.position, targetPos, mask, path);
        }

        return true;
    }

    public void Init(Mover mover) {
        Mover = mover;
        Mover.onStateChanged += OnStateChanged;
        
		AvoidanceDrawer = Instantiate(Resources.Load<Transform>("Other/AvoidanceDrawer"), Position + Vector3.down, Quaternion.identity);
        var avoidancecDrawers = GameObject.Find("_AvoidanceDrawers");

        if (avoidancecDrawers == null) {
            avoidancecDrawers = new GameObject("_AvoidanceDrawers");
        }

        var parent = avoidancecDrawers.transform;

        AvoidanceDrawer.parent = parent;

        var scale = Mover.Radius * Mover.avoidanceRadiusFactor;
        AvoidanceDrawer.localScale = new Vector3(scale, scale, scale);

        AvoidanceDrawerMaterial = AvoidanceDrawer.GetComponentInChildren<Renderer>().material;

        AvoidanceController.instance.Register(this);

        Path = new NavMeshPath();

        justPushingSpeed = Mover.avoidanceIdlePushingSpeed;
        avoidancePushDirImpact = Mover.avoidanceRunPushImpact;

        CornersWithOffMeshLinks = new List<OffMeshLinkInfo>();
    }

    public void Update() {
        if (IsForcedDisabled) return;
        if (this.Mover == null) return;
        var _pos = Position;
        _pos.y = AvoidanceController.instance.Trans.position.y - 10;
        AvoidanceDrawer.position = _pos;
        AvoidanceDrawer.rotation = Mover.RotationRoot.rotation;
        AvoidanceDrawerMaterial.SetVector(
                "_Position",
                new Vector4(Position.x, Position.y, Position.z,
                1 / AvoidanceDrawer.localScale.x));
    }

    public void UpdatePositionToMoveTo(Vector3 targetPos, float speed) {
        CurrentMoveDir = v3zero;

        if (IsForcedDisabled)
            return;

        if (!IsOnOffMeshLinks && ExternalForcePushVecPerUpdate == vec3zero) // do not update path if we were pushed
        {
            if (Mathf.Abs(lastTargetPos.x - targetPos.x) + Mathf.Abs(lastTargetPos.z - targetPos.z) > 1) {
                lastTargetPos = targetPos;
                RefreshPath(targetPos);
            }
            else if (Mathf.Abs(lastRefreshPos.x - Position.x) + Mathf.Abs(lastRefreshPos.z - Position.z) > 10) {
                lastTargetPos = targetPos;
                RefreshPath(targetPos);
            }
            else if (autoRepath && Path != null && Path.status != NavMeshPathStatus.PathComplete && autoRepathTimer + autoRepathInterval < Time.time) {
                autoRepathTimer = Time.time;
                RefreshPath(lastTargetPos);
            }
        }

        if (Path.corners.Length <= lastCorner)
            return;
        var ni = lastCorner + 1 >= Path.corners.Length ? lastCorner : lastCorner + 1;
        var nextPos = Path.corners[ni];
        var toNextPosVec = (nextPos - Position);
        var toNextPosVecSqrMagnitude = toNextPosVec.SqrMagnitudeXZ();
        var dir = (DisabledAvoidance ? toNextPosVec.normalized : (toNextPosVec.normalized + avoidancePushDirImpact * AvoidancePushDir).normalized);
        var stepLen = speed * Time.deltaTime;
        if (stepLen * stepLen > toNextPosVecSqrMagnitude) {
            stepLen = Mathf.Sqrt(toNextPosVecSqrMagnitude);
        }
        var next = Position + dir * stepLen + ExternalForcePushVecPerUpdate;
        ExternalForcePushVecPerUpdate = vec3zero;

        NavMeshHit hit;
        if (!DisabledAvoidance && !IsOnOffMeshLinks) {
            if (NavMesh.SamplePosition(next, out hit, 2, -1)) {
                if (next.SqrMagnitudeXZ(hit.position) > 0.1f) {
                    var p0 = ni == 0 ? lastRefreshPos : Path.corners[ni - 1];
                    var vec = nextPos - p0;
                    var slideAlongIgstacleVec = new Vector3(vec.z, vec.y, -vec.x);
                    if (Vector2.Dot(toNextPosVec.ToVec2XZ().normalized, slideAlongIgstacleVec.ToVec2XZ().normalized) < 0) {
                        slideAlongIgstacleVec.x = -slideAlongIgstacleVec.x;
                        slideAlongIgstacleVec.z = -slideAlongIgstacleVec.z;
                    }

                    disableAvoidanceTillTime = Time.time + Time.deltaTime * 2;

                    toNextPosVec = slideAlongIgstacleVec;
                    hit.position = dir = toNextPosVec.normalized;
                    next = Position + dir * stepLen;
                    RefreshPath(targetPos);
                }
                else {
                    next = hit.position;
                }
            }
            else {
                next = Position + toNextPosVec.normalized * stepLen;
            }
        }

        lastRefreshPos = Position = next;
        dir.y = 0;
        CurrentMoveDir = dir;

        float switchSqrDist = nextWaypointSwitchSqrDist;

        if (lastCorner + 1 < Path.corners.Length) {
            var switchSqrDist2 = switchSqrDist;
            var onePlusDist = Path.corners[lastCorner] - Path.corners[lastCorner + 1];
            switchSqrDist = Mathf.Min(switchSqrDist2, onePlusDist.sqrMagnitude / 4);
        }

        var switchSqrDist2_ = NextWaypointIsOffMeshLink ? 0.1f : switchSqrDist;
        if (toNextPosVecSqrMagnitude < switchSqrDist2_ && !DisabledAvoidance) {
            if (lastCorner + 1 < Path.corners.Length || Mathf.Abs(stepLen * stepLen - toNextPosVecSqrMagnitude) < 1e-0f) {
                lastCorner++;

                UpdateCheckIsInOffsetLink();
            }
        }
    }

    public void UpdateMovePositionToWithoutPathfinding(Vector3 targetPos, float stopTolerance, float speed) {
        CurrentMoveDir = v3zero;

        if (IsForcedDisabled)
            return;

        var toNextPosVec = targetPos - Position;
        var toNextPosVecSqrMagnitude = toNextPosVec.SqrMagnitudeXZ();

        if (toNextPosVecSqrMagnitude < stopTolerance * stopTolerance)
            return;

        var dir = (DisabledAvoidance ? toNextPosVec.normalized : (toNextPosVec.normalized + avoidancePushDirImpact * AvoidancePushDir).normalized);
        var stepLen = speed * Time.deltaTime;
        if (stepLen * stepLen > toNextPosVecSqrMagnitude) {
            stepLen = Mathf.Sqrt(toNextPosVecSqrMagnitude);
        }
        var next = Position + dir * stepLen + ExternalForcePushVecPerUpdate;
        ExternalForcePushVecPerUpdate = vec3zero;

        lastRefreshPos = Position = next;
        dir.y = 0;
        CurrentMoveDir = dir;

        float switchSqrDist = nextWaypointSwitchSqrDist;

        if (lastCorner + 1 < Path.corners.Length) {
            var switchSqrDist2 = switchSqrDist;
            var onePlusDist = Path.corners[lastCorner] - Path.corners[lastCorner + 1];
            switchSqrDist = Mathf.Min(switchSqrDist2, onePlusDist.sqrMagnitude / 4);
        }

        var switchSqrDist2_ = NextWaypointIsOffMeshLink ? 0.1f : switchSqrDist;
        if (toNextPosVecSqrMagnitude < switchSqrDist2_ && !DisabledAvoidance) {
            if (lastCorner + 1 < Path.corners.Length || Mathf.Abs(stepLen * stepLen - toNextPosVecSqrMagnitude) < 1e-0f) {
                lastCorner++;
            }
        }
    }

    public void UpdateJustPushing(float pushingSpeedScale = 1) {
        CurrentMoveDir = v3zero;

        if (IsForcedDisabled)
            return;

        var avsqrmag = AvoidancePushDir.MagnitudeXZ();

        if (avsqrmag < 0.001f)
            return;

        var right = Mover.RotationRoot.right;
        var dot = right.x * AvoidancePushDir.x + right.z * AvoidancePushDir.z;

        var dst = Position + right * (justPushingSpeed * pushingSpeedScale * Time.deltaTime * dot) + ExternalForcePushVecPerUpdate;
        ExternalForcePushVecPerUpdate = vec3zero;

        NavMeshHit hit;
        if (FindClosestPointOnNavmesh(dst, out hit, false)) {
            var sq = (hit.position - dst).SqrMagnitudeXZ();
            if (sq > 0.001f) {
                Position = hit.position;
            }
            else
                Position = dst;
        }
        else
            Position = dst;
    }

    public void RefreshPath(Vector3 targetPos) {
        int navMeshMask = NavmeshMask;

        lastCorner = 0;
        lastRefreshPos = Position;
        if (!NavMesh.CalculatePath(Position, targetPos, navMeshMask, Path)) {
            NavMeshHit hit;

            FindClosestPointOnNavmesh(targetPos, out hit, true, navMeshMask);
            targetPos = hit.position;

            FindClosestPointOnNavmesh(Position, out hit, true, navMeshMask);
            if (!NavMesh.CalculatePath(lastRefreshPos = hit.position, targetPos, navMeshMask, Path)) {
                if (Path.status == NavMeshPathStatus.PathInvalid)
                    Path.ClearCorners();
            }
        }

        if (CanUseOffMeshLinksOverWalls) {
            CornersWithOffMeshLinks = FindPathOffMeshLinkCornersList(Path, Mover.showLog);
        }
        else
            CornersWithOffMeshLinks.Clear();

        UpdateCheckIsInOffsetLink();
    }

    /// <summary>
    /// can be used to stop moveng
    /// </summary>
    public void ClearPath() {
        Path.ClearCorners();
        lastCorner = 0;
    }

    /// <summary>
    /// special (radius 10 <-> 1000) positioning to nearest navmesh point
    /// </summary>
    private static bool FindClosestPointOnNavmesh(Vector3 pos, out NavMeshHit hit, bool showErrLog = true, int navMeshMask = -1) {
#if RUNIT
        hit = default(NavMeshHit);
        return false;
#endif
        if (!NavMesh.SamplePosition(pos, out hit, 10, navMeshMask)) {
            if (!NavMesh.SamplePosition(pos, out hit, 100, navMeshMask)) {
                if (!NavMesh.SamplePosition(pos, out hit, 1000, navMeshMask)) {
                    if (showErrLog) {
                        Debug.LogError("Strange pos - unable ot find navmesh point: " + pos);
                    }
                    return false;
                }
            }
        }

        return true;
    }

    private void UpdateCheckIsInOffsetLink() {
        bool nextWaypointIsOnOffMeshLink = false;
        bool isOnTopOfOffMeshLinks = false;

        if (CornersWithOffMeshLinks.Count > 1) {
            var count = CornersWithOffMeshLinks.Count;
            for (int i = 0; i < count; i++) {
                var currLinkCornerInfo = CornersWithOffMeshLinks[i];
                var nextLinkCornereInfo = i + 1 < count ? CornersWithOffMeshLinks[i + 1] : null;

                if (currLinkCornerInfo.cornerIndex == lastCorner + 1 || (nextLinkCornereInfo != null && nextLinkCornereInfo.cornerIndex == lastCorner + 1)) {
                    nextWaypointIsOnOffMeshLink = true;
                }

                if (currLinkCornerInfo.cornerIndex == lastCorner && nextLinkCornereInfo != null
                    && nextLinkCornereInfo.cornerIndex == lastCorner + 1
                        && currLinkCornerInfo.omEmitter.Link == nextLinkCornereInfo.omEmitter.Link) {
                    isOnTopOfOffMeshLinks = true;
                    OffMeshLinkEndPoint = Path.corners[nextLinkCornereInfo.cornerIndex];
                }
            }
        }

        NextWaypointIsOffMeshLink = nextWaypointIsOnOffMeshLink;
        IsOnOffMeshLinks = isOnTopOfOffMeshLinks;
    }

    void OnDestroy() {
        if (AvoidanceDrawer != null && AvoidanceDrawer.gameObject != null) {
            Destroy(AvoidanceDrawer.gameObject);
        }

        AvoidanceDrawer = null;
        if (AvoidanceDrawerMaterial != null) {
            Destroy(AvoidanceDrawerMaterial);
        }

        AvoidanceDrawerMaterial = null;

        if (Mover) {
            Mover.onStateChanged -= OnStateChanged;
        }
    }

    void OnEnable() {
        if ((bool)AvoidanceDrawer) AvoidanceDrawer.gameObject.SetActive(true);
    }

    void OnDisable() {
        if ((bool)AvoidanceDrawer) AvoidanceDrawer.gameObject.SetActive(false);
    }


    void OnStateChanged(Entity target, EntityState before, EntityState after) {
        if (before != after) {
            if (after == EntityState.Dead) {
                this.enabled = false;
            }
            if (before == EntityState.Dead) {
                this.enabled = true;
            }
        }
    }

    void OnDrawGizmosSelected() {
        if (Path != null) {
            Gizmos.color = Color.magenta;
            for (var i = 1; i < Path.corners.Length; i++) {
                Gizmos.DrawLine(Path.corners[i - 1], Path.corners[i]);
                Gizmos.DrawSphere(Path.corners[i], 0.4f);
            }

            Gizmos.color = Color.red;
            if (lastCorner < Path.corners.Length) Gizmos.DrawSphere(Path.corners[lastCorner], 0.5f);
        }
    }
}
