/*
 * An abstract pooled projectile that flies each frame from its spawn point toward a fixed target
 * position and explodes on arrival. A subclass takes a copy from the pool, calls BasicInitialize
 * and implements OnExplodeAtPosition to apply its hits. Update moves the bullet at `speed` units
 * per second measured on the XZ plane, either straight, along an arc, or with a noise wobble. When
 * the remaining horizontal distance fits in one frame's step, the bullet snaps to the target.
 * Explode then spawns the visual, runs the subclass hook, raises onExplode and calls Release. If a
 * part is set to stay behind, Release only deactivates the bullet; the return to the pool waits
 * until that part's AutoDeactivate fires OnLeavePartBeforeDestroy.
 */
using Assets.Scripts.InGameModels;
using ZenleRix;
using System.Collections;
using UnityEngine;

/// <summary>
/// Handlers receive the bullet's position at the moment of explosion and the bullet that exploded.
/// </summary>
public delegate void BulletExplosionEvent(Vector3 impactPoint, Bullet bullet);

public abstract class Bullet : PoolableEffect
{
    /// <summary>
    /// Settings for flight that is not straight; Update reads them only when useSpecialEffect is
    /// true.
    /// </summary>
    [System.Serializable]public class SpecialBulletEffect
    {
        public enum EffectType
        {
            CurvedMove,
            ChaoticMove
        }

        public bool useSpecialEffect = false;
        public EffectType effectType;

        /// <summary>
        /// Peak height that the curve adds for CurvedMove; Update scales it down on short paths.
        /// </summary>
        public float maxYOverGround;

        /// <summary>
        /// Amplitude of the ChaoticMove wobble: Perlin noise minus 0.5 is multiplied by this, so
        /// the offset per axis is about plus or minus half of it.
        /// </summary>
        public float maxOsillation;

        public AnimationCurve curve;

        /// <summary>
        /// Multiplies both the position input and the time input of the Perlin noise, so larger
        /// values give a wobble that changes faster.
        /// </summary>
        public float factor01;
    }

    public enum ExplosionRotation
    {
        TransformBased,
        Identity
    }

    public enum ExplosionPosition
    {
        BulletPos,
        GroundPos
    }

    #region Inspector
    public Transform spawnExplosionPrefab;
    public Transform explosionPrefab;
    public AudioEvent explosionAudio;

    public ExplosionRotation explosionRotation;
    public ExplosionPosition explosionPosition;

    /// <summary>
    /// Compared against Random.value with &lt;=, so a value of 1 spawns the explosion every time.
    /// </summary>
    public float explosionSpawnChance = 1f;
    public Transform explosionRemainsPrefab;

    /// <summary>
    /// A child that outlives the bullet: Release detaches it under the pool root and lets it run
    /// until its AutoDeactivate finishes.
    /// </summary>
    public Transform partToLeaveBeforeDestroy;
    public bool partToLeaveHasTrails;
    /// <summary>
    /// Copied into AutoDeactivate.activeTime only when that component is first added, so a later
    /// change to this field does not reach a part that already has one.
    /// </summary>
    public float partToLeaveLifeTime;
    public ParticleSystem particleSystemToClearOnDestroy;

    /// <summary>
    /// Horizontal (XZ) units per second; the vertical motion is derived from it in Update.
    /// </summary>
    public float speed = 1f;

    public SpecialBulletEffect specialEffect;

    #endregion

    public abstract BulletType Type { get; }
    #region Fields
    protected Vector3 targetPos;

    protected Assets.Scripts.InGameModels.DamageInstance[] damage;

    protected Vector3 startPosition;
    #endregion

    #region LeavePartBeforeDestroy
    /// <summary>
    /// The fields below are captured in Awake, so OnLeavePartBeforeDestroy can put the detached
    /// part back exactly where and how it was.
    /// </summary>
    protected AutoDeactivate partToLeaveDeactivate;
    protected Transform partToLeaveStartParent;
    protected bool partToLeaveWasActiveOnStart;
    protected Quaternion partToLeaveLocalRot;
    protected Vector3 partToLeaveLocalPos;
    protected TrailRenderer[] trailRenderersToReset;
    #endregion
    #region Property
    public Core.InGameModels.Attacker Attacker { get; private set; }
    #endregion
    public Vector3 Position
    {
        get { return Transform.position; }
        set { Transform.position = value; }
    }

    protected Core.InGameModels.Skills.Skill skill;

    /// <summary>
    /// Guards Explode so a bullet explodes only once per flight; BasicInitialize resets it for each
    /// reuse from the pool.
    /// </summary>
    private bool exploded;

    /// <summary>
    /// Horizontal length of the whole path, fixed at launch; CurvedMove uses it to flatten the arc
    /// on short shots.
    /// </summary>
    private float pathDistanceXZ;

    public event BulletExplosionEvent onExplode;

    public override void Release()
    {
        // Reparented to the pool root first, so the bullet no longer follows whatever it was
        // attached to.
        Transform.parent = Singleton<FXPoolController>.instance.trans;
        LeavePartBeforeDestroy();
        // With a part left behind, the bullet is only deactivated here, and base.Release runs
        // later from OnLeavePartBeforeDestroy.
        if (partToLeaveBeforeDestroy)
            gameObject.SetActive(false);
        else
            base.Release();
        if (particleSystemToClearOnDestroy != null)
            particleSystemToClearOnDestroy.Clear(true);
        // Cleared so that subscribers from one flight are not called when the pooled bullet is
        // reused.
        onExplode = null;
    }

    public void LeavePartBeforeDestroy()
    {
        if (partToLeaveBeforeDestroy)
        {
            // Without a pool controller the part stays attached and no deferred release is
            // scheduled.
            if(Singleton<FXPoolController>.instance == null)
            {
                return;
            }

            partToLeaveBeforeDestroy.parent = Singleton<FXPoolController>.instance.trans;

            // AutoDeactivate is added once and then reused; on later releases the existing part is
            // only reactivated.
            if (partToLeaveDeactivate == null)
            {
                partToLeaveDeactivate = partToLeaveBeforeDestroy.gameObject.AddComponent<AutoDeactivate>();
                partToLeaveDeactivate.activeTime = partToLeaveLifeTime;
            }
            else
                partToLeaveBeforeDestroy.gameObject.SetActive(true);

            partToLeaveDeactivate.enabled = true;
            partToLeaveDeactivate.onDeactivateCallback += OnLeavePartBeforeDestroy;

            if (partToLeaveHasTrails)
            {
                // Trail renderers are looked up on the first release and cached for DisableTrails
                // and EnableTrails.
                if (trailRenderersToReset == null)
                {
                    trailRenderersToReset = partToLeaveBeforeDestroy.GetComponentsInChildren<TrailRenderer>();
                }
            }

        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (partToLeaveBeforeDestroy)
        {
            // Snapshot of the part's original parent, active state and local pose, taken once
            // before any flight moves it.
            partToLeaveStartParent = partToLeaveBeforeDestroy.parent;
            partToLeaveWasActiveOnStart = partToLeaveBeforeDestroy.gameObject.activeInHierarchy;
            partToLeaveLocalRot = partToLeaveBeforeDestroy.localRotation;
            partToLeaveLocalPos = partToLeaveBeforeDestroy.localPosition;
        }
    }

    /// <summary>
    /// Must be called after the bullet has been placed at its start, because startPosition and the
    /// facing are taken from the current transform.
    /// </summary>
    protected void BasicInitialize(Vector3 targetPos, Assets.Scripts.InGameModels.DamageInstance[] damage, Core.InGameModels.Attacker attacker, Core.InGameModels.Skills.Skill skill)
    {
        Attacker = attacker;
        startPosition = Transform.position;

        this.targetPos = targetPos;
        pathDistanceXZ = (targetPos - startPosition).MagnitudeXZ();

        this.damage = damage;

        Transform.LookAt(targetPos, Vector3.up);

        this.skill = skill;

        if (spawnExplosionPrefab != null)
        {
            FXPoolController.CreateFxEffect(spawnExplosionPrefab, Singleton<FXPoolController>.instance.trans, Transform.position, Transform.rotation);
        }

        // Reset so that a bullet reused from the pool can explode again.
        exploded = false;


        if (partToLeaveHasTrails)
        {
            // Trails are turned back on one frame later by the coroutine.
            StartCoroutine(EnableTrails(trailRenderersToReset));
        }
    }

    protected virtual void Update()
    {
        Vector3 move           = targetPos - Position;
        float moveDistanceXZSq = move.SqrMagnitudeXZ();
        float moveDistanceXZ   = Mathf.Sqrt(moveDistanceXZSq);

        // The full 3D vector is divided by the XZ distance only, so the horizontal step has length
        // `dist` and the height changes in proportion. Example: 10 units away horizontally and 5
        // up gives a Y component of 0.5; at speed 20 and a deltaTime of 0.1, the bullet moves 2
        // units across and 1 unit up.
        Vector3 moveDir        = move / moveDistanceXZ;

        float dist = speed * Time.deltaTime;

        // If the bullet is already over the target on XZ, moveDistanceXZ is 0, so with a
        // non-negative speed this branch is taken and the undefined moveDir is never used.
        if (dist >= moveDistanceXZ)
        {
            Position = targetPos;
            Explode();
        }
        else if (specialEffect == null || !specialEffect.useSpecialEffect)
        {
            Vector3 p = Position + moveDir * dist;
            Position = p;
        }
        else if(specialEffect.effectType == SpecialBulletEffect.EffectType.CurvedMove)
        {
            // Height is rebuilt from progress rather than from the direction, so the Y part of the
            // direction is dropped.
            moveDir.y = 0f;
            Vector3 p = Position + moveDir * dist;

            float passedDistance = (startPosition - Position).MagnitudeXZ();
            float fullDistance = passedDistance + moveDistanceXZ;

            // Progress runs from 0 at the start to 1 at the target, measured horizontally from the
            // position before this frame's step.
            float progress = passedDistance / fullDistance;

            // The arc is scaled by 1 minus 2/pathDistanceXZ, clamped: a 20-unit path keeps 90% of
            // maxYOverGround, a 4-unit path keeps 50%, and a path of 2 units or less is flat.
            p.y = Mathf.Lerp(startPosition.y, targetPos.y, progress) + specialEffect.curve.Evaluate(progress) * 
                Mathf.Lerp(specialEffect.maxYOverGround, 0f, Mathf.Clamp01(2f/pathDistanceXZ));

            Position = p;
        }
        else if (specialEffect.effectType == SpecialBulletEffect.EffectType.ChaoticMove)
        {
            Vector3 p = Position + moveDir * dist;

            float osillationX = (Mathf.PerlinNoise(p.x * specialEffect.factor01, Time.time * specialEffect.factor01) - 0.5f) * specialEffect.maxOsillation;
            float osillationZ = (Mathf.PerlinNoise(p.z * specialEffect.factor01, Time.time * specialEffect.factor01) - 0.5f) * specialEffect.maxOsillation;

            // The wobble is added on X and Z only. The next frame recomputes the direction from
            // this displaced position, so the bullet keeps steering toward targetPos.
            p += new Vector3(osillationX, 0f, osillationZ);

            Transform.LookAt(p);

            Position = p;
        }
    }

    protected void Explode()
    {
        if (exploded)
            return;

        // Release runs last, because it clears onExplode and hands the object back to the pool.
        exploded = true;

        SpawnExplosionEffect();

        OnExplodeAtPosition(Transform.position);
        if (onExplode != null)
            onExplode(Transform.position, this);

        Release();
    }

    /// <summary>
    /// Returns the spawned effect, or null, so that overrides can adjust it.
    /// </summary>
    protected virtual Transform SpawnExplosionEffect()
    {
        if (explosionPrefab != null && Random.value <= explosionSpawnChance)
        {
            Quaternion rot = explosionRotation == ExplosionRotation.TransformBased ? Transform.rotation : Quaternion.identity;
            Vector3 pos = Transform.position;

            if(explosionPosition == ExplosionPosition.GroundPos)
            {
                // GroundPos replaces only the height with the map's ground level; X and Z stay at
                // the bullet's position.
                pos.y = DestroyableSingleton<MapSettings>.instance.groundY;
            }

            Transform explosionEffect = FXPoolController.CreateFxEffect<Transform>(explosionPrefab, Singleton<FXPoolController>.instance.trans, pos, rot);

            // The sound plays only when the effect spawns, and it plays at the bullet's position
            // even when the effect was moved to the ground.
            if (explosionAudio)
                Singleton<ZenleRix.AudioPool>.instance.PlayEvent(explosionAudio, Transform.position);
            return explosionEffect;
        }
        return null;
    }

    protected abstract void OnExplodeAtPosition(Vector3 pos);

    /// <summary>
    /// Undoes the detach and then calls the pool release directly, skipping this class's Release
    /// override so the part is not detached again.
    /// </summary>
    private void OnLeavePartBeforeDestroy()
    {
        DisableTrails();
        partToLeaveBeforeDestroy.parent = partToLeaveStartParent;
        partToLeaveBeforeDestroy.localRotation = partToLeaveLocalRot;
        partToLeaveBeforeDestroy.localPosition = partToLeaveLocalPos;
        partToLeaveBeforeDestroy.gameObject.SetActive(partToLeaveWasActiveOnStart);
        partToLeaveDeactivate.enabled = false;
        base.Release();
    }

    /// <summary>
    /// Sets each trail's time to its negative magnitude; EnableTrails restores the positive
    /// magnitude. Using Abs lets either call repeat without flipping the sign back.
    /// </summary>
    private void DisableTrails()
    {
        if (trailRenderersToReset != null)
        {
            foreach (TrailRenderer trail in trailRenderersToReset)
                trail.time = -Mathf.Abs(trail.time);
        }
    }

    /// <summary>
    /// Waits one frame before restoring trail times.
    /// </summary>
    IEnumerator EnableTrails(TrailRenderer[] trails)
    {
        yield return null;
        if (trails != null)
        {
            foreach (TrailRenderer trail in trails)
                trail.time = Mathf.Abs(trail.time);
        }
    }
}
