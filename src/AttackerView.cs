/*
 * Drives the animation, sound and visual effects of an Attacker entity from its logic events.
 * Initialize casts the entity to Attacker, builds a map from each animated attack type to an
 * animator state hash, and subscribes handlers to state, attack-stage and cast-stage changes;
 * OnDestroy removes those same handlers. The attack-stage handler crossfades into the current
 * attack type's state at Preloading, plays sound and effects at Launching, and sets the
 * attackState float to 0 at Preloading and 1 at Idling. UpdateAnimationSpeed sets playback speed
 * to the reciprocal of one of the attacker's view-to-logic multipliers, chosen by state and stage.
 */
using UnityEngine;
using Core.InGameModels;
using Core.Enums;
using System.Collections.Generic;

public class AttackerView : EntityView
{
    #region protected vars
    protected Attacker attacker;
    #endregion
    #region private vars
    private static readonly Vector3 vec3zero = Vector3.zero;
    private static Vector3 vec3up = Vector3.up;
    private Coroutine updateRotateDirectionCor;
    private int lastRotationDirection = 0;
    private float currentDirectionBlend = 0f;
    private float currentBlendMoveDirection = 0f;
    #endregion
    /// <summary>
    /// Filled in Initialize with one entry per value of AnimationAttackTypes; any other attack type
    /// has no entry.
    /// </summary>
    private Dictionary<AttackType, int> attackAnimationHashNameMap = new Dictionary<AttackType, int>();


    #region public methods
    public Transform RotationRoot
    {
        get
        {
            return RendSettings.rotationRoot;
        }
    }

    /// <summary>
    /// Dictionary lookup on the current attack type, so it throws KeyNotFoundException when that
    /// type was not in AnimationAttackTypes during Initialize.
    /// </summary>
    protected int AttackAnimationHashName
    {
        get
        {
            return attackAnimationHashNameMap[attacker.CurrentAttackType];
        }
    }
    #endregion

    #region public virtuals
    public override void Initialize(Entity entity)
    {
        base.Initialize(entity);
        // Direct cast, so an entity that is not an Attacker throws InvalidCastException here,
        // after the base initialization has already run.
        attacker = (Attacker)entity;

        // Falls back to the entity's own transform, so RotationRoot returns a transform even when
        // the render settings leave it unset.
        if (RendSettings != null && RendSettings.rotationRoot == null)
        {
            RendSettings.rotationRoot = entity.Trans;
        }

        attacker.onStateChanged += OnEntityStateChanged;
        attacker.onAttackStageChanged += OnAttackStageChanged;
        attacker.onCastStageChanged += OnCastStageChanged;

        // The hash is taken from the enum member's name, so each attack type needs an animator
        // state named exactly like that member.
        foreach (AttackType type in AnimationAttackTypes)
        {
            attackAnimationHashNameMap[type] = Animator.StringToHash(type.ToString());
        }
    }

    void OnEntityStateChanged(Entity target, EntityState old, EntityState current)
    {
        if(current == EntityState.Rotate)
        {
            AnimController.SetFloat("MoveDirection", attacker.HardRotationDirection);
        }
        // Only entering Attack while still in Preloading recomputes attackState; the other stages
        // set it from OnAttackStageChanged.
        if(current == EntityState.Attack && attacker.CurrentAttackStage == AttackStage.Preloading)
        {
            // It is 1 while the last launch is within its scaled duration or the last preload is
            // within the cooldown, otherwise 0; e.g. a launch at t=10 with duration 0.5 gives 1 at
            // Time.time 10.3 and, with the cooldown also over, 0 at 10.6.
            float attackState = (attacker.LastAttackLaunchTime + attacker.ScaledAttackLaunchDuration > Time.time) || (attacker.LastAttackPreloadTime + attacker.AttackCooldown > Time.time) ? 1 : 0;
            if (target.showLog) target.Log("Set attackState X > {0}", attackState);
            AnimController.SetFloat("attackState", attackState);
        }
    }

    public void PlayAttackSound()
    {
        if (AudioSettings != null && AudioSettings.attack != null)
        {
            ZenleRix.AudioPool.instance.PlayEvent(AudioSettings.attack, Entity.Trans);
        }
    }

    protected virtual bool GetHeadingTarget(out Vector3 result)
    {
        if (attacker.ValidTarget)
        {
            result = attacker.AttackTarget.Trans.position;
            return true;
        }
        else
        {
            result = Vector3.zero;
            return false;
        }
    }

    protected override void OnDestroy()
    {
        // The implicit bool check skips unsubscribing when no attacker was assigned.
        if (attacker)
        {
            attacker.onStateChanged -= OnEntityStateChanged;
            attacker.onAttackStageChanged -= OnAttackStageChanged;
            attacker.onCastStageChanged -= OnCastStageChanged;
        }

        base.OnDestroy();
    }

    public override void UpdateAnimationSpeed()
    {
        // Speed is the reciprocal of a multiplier, e.g. a multiplier of 2 gives speed 0.5; states
        // not listed here use the base calculation.
        switch (attacker.State)
        {
            case EntityState.Stay:
            case EntityState.Cast:
            case EntityState.Rotate:
                if (Entity.showLog) this.Log("UpdateAnimationSpeed Attacker.Rotate: {0} > {1}", AnimController.CurrentAnimationState.speed, 1/attacker.AttackRelatedViewToLogicMultiplier);
                AnimController.SetSpeed(1/attacker.AttackRelatedViewToLogicMultiplier);
                break;
            case EntityState.Attack:
                // Preloading, Launching and NoAttack use the attacker-specific multiplier, while
                // Idling uses the same attack-related multiplier as Stay, Cast and Rotate.
                switch (attacker.CurrentAttackStage)
                {
                    case AttackStage.NoAttack:
                    case AttackStage.Preloading:
                    case AttackStage.Launching:
                        if (Entity.showLog) this.Log("UpdateAnimationSpeed Attacker.Attack 01: {0} > {1}", AnimController.CurrentAnimationState.speed, 1/attacker.AttackerViewToLogicMultiplier);
                        AnimController.SetSpeed(1/attacker.AttackerViewToLogicMultiplier);
                        break;
                    case AttackStage.Idling:
                        if (Entity.showLog) this.Log("UpdateAnimationSpeed Attacker.Attack 02: {0} > {1}", AnimController.CurrentAnimationState.speed, 1/attacker.AttackRelatedViewToLogicMultiplier);
                        AnimController.SetSpeed( 1/attacker.AttackRelatedViewToLogicMultiplier);
                        break;
                }
                break;
            default:
                base.UpdateAnimationSpeed();
                break;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// The attacker parameter is the event's Entity and hides the field of the same name.
    /// </summary>
    private void OnCastStageChanged(Entity attacker, CastStage old, CastStage current)
    {
        switch (current)
        {
            case CastStage.PreCast:
                // Starts the Cast state on layer 0 from its beginning, with a normalized
                // transition of 0.15.
                SkinAnimator.Animator.CrossFade("Cast", 0.15f, 0, 0);
                break;
        }
        // The cast effect spawns only at the stage configured in VfxSettings, at its spawn point's
        // position with identity rotation.
        if (VfxSettings.castVFX != null && VfxSettings.castVFXAtStage == current)
        {
            FXPoolController.CreateFxEffect<Transform>(VfxSettings.castVFX, VfxSettings.castVFXSpawnPoint, VfxSettings.castVFXSpawnPoint.position, Quaternion.identity,-1);
        }
    }

    /// <summary>
    /// Here attacker is the event's Entity argument, not the field, so logging goes through that
    /// entity.
    /// </summary>
    private void OnAttackStageChanged(Entity attacker, AttackStage old, AttackStage current)
    {
        switch (current)
        {
            case AttackStage.NoAttack:
                break;
            case AttackStage.Preloading:
                if (attacker.showLog) attacker.Log("Set attackState > {0}", 0);
                AnimController.SetFloat("attackState", 0);
                // Spawns one start effect per spawn point, using that point's position and
                // rotation, and forces each effect's local scale to one.
                if (VfxSettings.startAttackVFX != null)
                {
                    for (int i=0; i < VfxSettings.startAttackVFXSpawnPoints.Length; ++i)
                    {
                        Transform cur = VfxSettings.startAttackVFXSpawnPoints[i];
                        Transform fx = FXPoolController.CreateFxEffect<Transform>(VfxSettings.startAttackVFX, cur, cur.position,cur.rotation,-1);
                        fx.localScale = Vector3.one;
                    }
                    
                }
                // The target state comes from the attacker's current attack type at the moment
                // Preloading is raised.
                SkinAnimator.Animator.CrossFade(AttackAnimationHashName, 0.15f, 0, 0);
                break;
            case AttackStage.Launching:
                // Launching plays the attack sound first, then the attack effect at its spawn
                // point with identity rotation.
                PlayAttackSound();
                if (VfxSettings.attackVFX != null)
                {
                    FXPoolController.CreateFxEffect<Transform>(VfxSettings.attackVFX, VfxSettings.attackVFXSpawnPoint, VfxSettings.attackVFXSpawnPoint.position, Quaternion.identity, -1);
                }
                break;
            case AttackStage.Idling:
                if (attacker.showLog) attacker.Log("Set attackState > {0}", 1);
                AnimController.SetFloat("attackState", 1);
                break;
        }
    }
    #endregion
}
