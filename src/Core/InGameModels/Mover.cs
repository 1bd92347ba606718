/*
 * Turns an attacker into a moving unit. It builds move-speed, vampirism and dodge statistics from
 * init data, creates a MoverPathfinder in Init, and steers that pathfinder from the attack-target
 * setter, speed changes, sleep and victory states. Speed changes feed a view-to-logic multiplier
 * that drives animation speed. Replays restore move targets from recorded change lists, and a
 * coroutine applies timed external pushes through the pathfinder. PostInitializeInternal reads
 * Pathfinder and MoverInitData, so Init must have run with MoverInitData first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.Delegates;
using Core.InitData;
using Core.Settings;
using Core.InGameModels;
using Core.InGameModels.Statistics;
using Core.InGameModels.Skills;
using Core.InGameControllers;
using Core;
using Assets.Scripts.Utilities.ReplaySystem2;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using System.Collections;

namespace Core.InGameModels
{
    [SelectionBase]
    public class Mover : Attacker
    {
        #region Delegates
        /// <summary>
        /// Raised from the MoveTargetPosition setter only when the target actually changes, with
        /// the new target projected onto the XZ plane.
        /// </summary>
        public event OnMoverTargetPositionChanged onMoverTargetPositionChanged;
        #endregion

        #region Inspector
        /// <summary>
        /// Multiplyer used to avoid entity movement overlapping
        /// </summary>
        public float avoidanceRadiusFactor = 3;

        /// <summary>
        /// Speed at which the entity is being pushed
        /// </summary>
        public float avoidanceIdlePushingSpeed = 20;

        /// <summary>
        /// A multiplier of how strong the push impact is on already running units.
        /// Each entity pushed should grab its weight from Pathfinder
        /// </summary>
        public float avoidanceRunPushImpact = 2;
        #endregion

        /// <summary>
        /// Reference to the pathfinder component
        /// </summary>
        public MoverPathfinder Pathfinder { get; set; }

        /// <summary>
        /// Reference to the mover's view
        /// </summary>
        public MoverView MoverView { get; private set; }

        /// <summary>
        /// The multipler between the MoverView's movement and the logic's model's location.
        /// In addition, this multiplyer is used to match the movement animation's speed relative to the movement speed.
        /// </summary>
        public float MoverViewToLogicMultiplier { get; private set; }

        /// <summary>
        /// How fast(world units / sec) this mover can move
        /// </summary>
        public float MoveSpeed { get { return Mathf.Max(moveSpeedStatistic.FullValue, 0); } }

        /// <summary>
        /// 有时需要解决人为制造的不能走路情况 如召唤物 使原地不能走的单位位移
        /// </summary>
        internal void ApplyExternalPushForce(float strength, float duration, Vector3 direction, AnimationCurve animationCurve)
        {
            // Only one push runs at a time: a new call stops the running push coroutine, so two
            // pushes do not both write the pathfinder's push vector.
            if (applyExternalPushForcePerUpdateCoroutine != null)
            {
                StopCoroutine(applyExternalPushForcePerUpdateCoroutine);
            }
            applyExternalPushForcePerUpdateCoroutine = StartCoroutine(ApplyExternalPushForcePerUpdate(strength, duration, direction, animationCurve));
        }

        /// <summary>
        /// Until duration seconds pass, each frame writes a per-frame displacement to the
        /// pathfinder: deltaTime × strength × curve value at normalized elapsed time × direction.
        /// For strength 10, a curve giving 0.5 halfway and deltaTime 0.02, that frame's push is 0.1
        /// units along direction.
        /// </summary>
        private IEnumerator ApplyExternalPushForcePerUpdate(float strength, float duration, Vector3 direction, AnimationCurve animationCurve)
        {
            float startTime = Time.time;
            while (Time.time- startTime < duration)
            {
                // Frames without a pathfinder are skipped but still count toward the duration,
                // because elapsed time is measured from startTime.
                if (Pathfinder != null)
                {
                    float forceStrength = strength;
                    if (animationCurve != null)
                    {
                        // Elapsed time over duration maps the push onto the curve's 0..1 range;
                        // without a curve the full strength is used every frame.
                        forceStrength *= animationCurve.Evaluate((Time.time - startTime) / duration);
                    }
                    Pathfinder.ExternalForcePushVecPerUpdate = Time.deltaTime * forceStrength * direction;
                }

                yield return null;
            }

            // Clearing the handle marks that no push is running, so the next
            // ApplyExternalPushForce has nothing to stop.
            applyExternalPushForcePerUpdateCoroutine = null;
        }

        /// <summary>
        /// How fast(world units / sec) this mover can move without incluing bonuses such as auras, buffs, revive bonus, etc
        /// </summary>
        public float BaseMoveSpeed { get { return moveSpeedStatistic.BaseValue; } }

        public Statistic MoveSpeedStatistic { get { return moveSpeedStatistic; } }

        /// <summary>
        /// The position where the mover is heading, if at all.
        /// </summary>
        public Vector3 MoveTargetPosition
        {
            get
            {
                return moveTargetPos;
            }
            set
            {
                // Assigning the current value is ignored, so the log and listeners only see real
                // changes.
                if (value != moveTargetPos)
                {
                    if (showLog)
                        this.Log("Move target {0} > {1}", moveTargetPos, value);

                    var oldPosition = moveTargetPos;
                    moveTargetPos = value;

                    if (onMoverTargetPositionChanged != null)
                        onMoverTargetPositionChanged(this, value.ToVec2XZ());
                }
            }
        }
        public MoverInitData MoverInitData { get; private set; }

        /// <summary>
        /// Recorded move-target changes for replay, filled by SetPlaybackData and consumed by
        /// PlaybackInternal.
        /// </summary>
        protected SimplifiedTimeCollection<MoveTargetPositionChangeRawInfo> moveTargetPositionChangeList = null;
        /// <summary>
        /// Set from the unit's categories in InitCategoryInfoProperties: 20 for ranged, 10 for
        /// melee.
        /// </summary>
        private int moverCollidancePriority;
        private Statistic moveSpeedStatistic;
        private Vector3 moveTargetPos;
        Vector3 lastCheckSpeedPos;
        float lastCheckSpeedPosTime;
        bool allowedAttackColideCheck;
        Vector2 flockVector;
        float lastFlockVectorCalcTime;
        /// <summary>
        /// Static, so every mover shares the one-second recalculation interval and 6-unit neighbour
        /// range used by FlockVector.
        /// </summary>
        static float flockVectorCalcTimeInterval = 1.0f;
        static float flockVectorConsiderRange = 6.0f;
        private Statistic vampirismStatistic;
        private Coroutine applyExternalPushForcePerUpdateCoroutine;
        


        private const float fadeSpeedToGostModeOnSlowDown = 1f;
        /// <summary>
        /// Dodge value produced by RefreshDodgeRandomValue; it starts at 0, which leaves CanDodge
        /// false until a refresh yields a positive value.
        /// </summary>
        float dodgeRandomValue;

        /// <summary>
        /// Returns the position to the final point of destination (applicable if we move the mover up or down a spline).
        /// </summary>
        /// <value>
        /// The path target.
        /// </value>
        public override Vector3 HeadingTarget
        {
            get
            {
                // While rotating or running, the heading is a point one move-direction step ahead
                // of the unit. If that direction is nearly zero (|x| + |z| ≤ 0.01), the move
                // target is used instead, so a stalled pathfinder still yields a usable heading.
                if (this.State == EntityState.Rotate || this.State == EntityState.Run)
                {
                    var moveDir = this.Pathfinder.CurrentMoveDir;
                    if (Mathf.Abs(moveDir.x) + Mathf.Abs(moveDir.z) > 0.01f)
                        return this.Position + moveDir;
                    else
                        return this.MoveTargetPosition;
                }

                return base.HeadingTarget;
            }
        }

        public override Entity AttackTarget
        {
            get
            {
                return base.AttackTarget;
            }
            set
            {
                // A new non-null target repaths toward the target's current position before the
                // base stores it. Flying units move straight at it using Radius, and others use
                // pathfinding. Assigning null or the same target leaves the current path
                // untouched.
                if (value != AttackTarget && value != null)
                {
                    if (HasUnobstructedMovement)
                    {
                        Pathfinder.UpdateMovePositionToWithoutPathfinding(value.Position, Radius, MoveSpeed);
                    }
                    else
                    {
                        Pathfinder.UpdatePositionToMoveTo(value.Position, MoveSpeed);
                    }
                }
                base.AttackTarget = value;
            }
        }

        /// <summary>
        /// the multipler of the damage that is returned to the puller
        /// </summary>
        public float LifeStealMultiplier
        {
            get
            {
                // Values at or below 0.01 count as no life steal, so tiny or negative vampirism
                // yields 0.
                return vampirismStatistic.FullValue > 0.01 ? vampirismStatistic.FullValue : 0f;
            }
        }

        public override Vector2 FlockVector
        {
            get
            {
                // The flock vector is cached and recomputed at most once per interval. Each entity
                // found within range adds the offset pointing away from it. The scale factor does
                // not change the normalized direction, and an entry at the unit's own position
                // adds nothing.
                if (lastFlockVectorCalcTime + flockVectorCalcTimeInterval < Time.time)
                {//recalculate flockvector
                    lastFlockVectorCalcTime = Time.time;
                    var list = QTree.QuadTreeFinder.FindRect(QuadTreePosition, flockVectorConsiderRange);
                    var sumF = Vector3.zero;
                    foreach (var item in list)
                    {
                        sumF += (Position - item.Position) / (flockVectorConsiderRange * 1.5f);
                    }
                    flockVector = sumF.normalized.ToVec2XZ();
                }

                // The repulsion is used only when it points partly along the default move
                // direction. For example, flock (0,1) with default (0,1) returns (0,1), while
                // flock (0,-1) returns zero, so crowding never pushes a unit backwards.
                return Vector2.Dot(flockVector, DefaultMoveDirection) <= 0 ? Vector2.zero : flockVector;
            }
        }


		
        /// <summary>
        /// Returns true if this unit has a ghost mode - it is walking through units of opposite team (mostly used for Flying units like Ghosts and Flying Witches)
        /// </summary>
        public bool HasGhostForm { get; private set; }

        /// <summary>
        /// Returns true if this unit can be pushed (enabling him to walk through friendly units)
        /// </summary>
        public bool CanBePushed { get; private set; }

        public bool HasDodgeAbility { get; private set; }

        /// <summary>
        /// Attacks are blocked while the pathfinder is crossing an off-mesh link.
        /// </summary>
        public override bool CanAttack { get { return !Pathfinder.IsOnOffMeshLinks && base.CanAttack; } }

        /// <summary>
        /// Flying units bypass pathfinding; the AttackTarget setter uses this to send them straight
        /// at their target.
        /// </summary>
        public bool HasUnobstructedMovement { get { return IsFlying; } }

        public bool CanDodge
        {
            get
            {
                return dodgeRandomValue > 0;
            }
        }

        public void RefreshDodgeRandomValue()
        {
            if (HasDodgeAbility)
            {
                // Draws the next dodge value from the random pool keyed by PoolKeyID and scales it
                // by 1/100; without the dodge ability the previous value is kept.
                dodgeRandomValue = RandomPool.GetRandomVal(PoolKeyID, RandomPoolDataType.Dodge) / 100f;
            }
        }

        public override void PreInitialize(EntityInitData initData, EntitySettings settings)
        {
            base.PreInitialize(initData, settings);

            var moverInitData = initData as MoverInitData;
            // Init data that is not MoverInitData leaves the unit unpushable and without ghost
            // form.
            CanBePushed = moverInitData != null && moverInitData.canBePushed;
            HasGhostForm = moverInitData != null && moverInitData.hasGhostForm;
        }

        public override void Init(EntityInitData initData, EntitySettings settings)
        {
            base.Init(initData, settings);

            var moverInitData = initData as MoverInitData;

            // MoverInitData is replaced only when the cast succeeds; later steps such as
            // PostInitializeInternal read it directly.
            if (moverInitData != null)
            {
                MoverInitData = moverInitData;
            }

            // Each Init adds a new pathfinder component and binds it to this mover; the push
            // coroutine, AttackTarget and the speed handling all go through it.
            Pathfinder = gameObject.AddComponent<MoverPathfinder>();
            Pathfinder.Init(this);
        }

        public override void SetSpawnPosition(Vector3 pos3D)
        {
            base.SetSpawnPosition(pos3D);
            // Pointing the move target at the spawn position keeps a freshly placed unit from
            // heading to an old target.
            MoveTargetPosition = Position;
        }

        public override void SetVictoryState(bool victory)
        {
            base.SetVictoryState(victory);
            // Once victory or defeat is set, the unit stops moving.
            EnabledMovement = false;
        }

        public override void SetPlaybackData(EntityRecordRawData raw)
        {
            base.SetPlaybackData(raw);

            // Restores the recorded move-target changes so PlaybackInternal can replay them by
            // time.
            MoverRecordRawData moverData = (MoverRecordRawData)raw;
            if (moverData != null)
            {
                moveTargetPositionChangeList = new SimplifiedTimeCollection<MoveTargetPositionChangeRawInfo>(moverData.moveTargetPositionChangeList);
            }
        }

        protected override void PostInitializeInternal(EntityController controller)
        {
            base.PostInitializeInternal(controller);

            // A unit whose move speed for its level is 0 gets its pathfinder force-disabled.
            // OnStatisticChange lifts this once the speed statistic changes to a positive value.
            if (MoverInitData.moveSpeed.At(Level - 1, 0) == 0)
                Pathfinder.IsForcedDisabled = true;

            // Passing the current value as both old and new sets the view multiplier and animation
            // speed before any boost changes them.
            if (moveSpeedStatistic != null)
                OnMoveSpeedChanged(moveSpeedStatistic, moveSpeedStatistic.FullValue, moveSpeedStatistic.FullValue);

            // The unit starts facing its team's end point of the main path.
            Trans.LookAt(MainInGamePath.MapEndPoint(Team));
        }

        protected override void PlaybackInternal(float t)
        {
            base.PlaybackInternal(t);

            // The loop treats val1 as the first index and val2 as the number of changes to apply
            // up to t, assigning them in order so the newest wins. For val1 = 5 and val2 = 2 it
            // applies entries 5 and 6.
            Pair<int, int> moveTargetFromToIndex = moveTargetPositionChangeList.GetIndexOfItemsFromLastTimeTo(t);
            int indexDifference = 0;
            while (true)
            {
                bool shouldCheckForter = false;
                if (indexDifference < moveTargetFromToIndex.val2)
                {
                    shouldCheckForter = true;

                    MoveTargetPosition = moveTargetPositionChangeList[moveTargetFromToIndex.val1 + indexDifference].targetXZ.ToVec3XZ();
                }

                if (shouldCheckForter == false)
                {
                    break;
                }
                indexDifference += 1;
            }
        }

        public override void Sleep()
        {
            base.Sleep();
            // Sleeping stops movement; WakeUp turns it back on.
            EnabledMovement = false;
        }
        public override void WakeUp()
        {
            base.WakeUp();
            EnabledMovement = true;
        }

        protected override void OnStatisticChange(Statistic stat, float old, float current)
        {
            base.OnStatisticChange(stat, old, current);

            // The pathfinder is disabled while move speed is 0 or below and re-enabled once the
            // speed rises above 0.
            if (stat == statistics[BoostType.MSpeed])
            {
                Pathfinder.IsForcedDisabled = current <= 0;
            }
        }

        protected override void InitCategoryInfoProperties()
        {
            base.InitCategoryInfoProperties();
            // Ranged is checked first, so a unit with both categories gets 20; a unit with neither
            // keeps the previous value.
            if (this.HasCategory(EntityCategory.Ranged))
            {
                moverCollidancePriority = 20;
            }
            else if (this.HasCategory(EntityCategory.Melee))
            {
                moverCollidancePriority = 10;
            }
        }

        protected override void InitializeEntityStats()
        {
            base.InitializeEntityStats();

            var mInitData = InitData as MoverInitData;

            // Base speed comes from the level's entry (index Level - 1, default 0). Registering it
            // under MSpeed lets OnStatisticChange recognise it, and OnDestroy removes the boost
            // subscription again.
            moveSpeedStatistic = new Statistic(mInitData.moveSpeed.At(Level - 1, 0));
            statistics[BoostType.MSpeed] = moveSpeedStatistic;
            moveSpeedStatistic.onBoostRecalculated += OnMoveSpeedChanged;

            // Vampirism starts at 0, so LifeStealMultiplier stays 0 until its value rises above
            // 0.01.
            vampirismStatistic = new Statistic(0);
            statistics[BoostType.Vampirism] = vampirismStatistic;


            int count;
            List<RandomPoolField> fields;
            CalcRandomFields(mInitData.dodgePool, out count, out fields);
            // Dodge is enabled only when the dodge pool yields at least one field; only then are
            // the fields registered for RandomPoolDataType.Dodge.
            HasDodgeAbility = count > 0;
            if (HasDodgeAbility)
            {
                SetRandomFields(count, fields, RandomPoolDataType.Dodge);
            }
        }

        private void OnMoveSpeedChanged(Statistic stat, float valBefore, float valAfter)
        {
            float newMultiplier = 1;
            // The multiplier is base speed over current speed: base 4 slowed to 2 gives 2. A base
            // of 0 gives 1, unless boosts exist and speed is 0, which gives infinity. A positive
            // base with current speed at or below 0 also gives infinity, since MoveSpeed clamps to
            // 0 and float division by zero yields infinity.
            if (BaseMoveSpeed == 0)
            {//is frozen
                if (stat.Boosts.Count != 0 && MoveSpeed == 0)
                {
                    newMultiplier = float.PositiveInfinity;
                }
            }
            else
            {
                newMultiplier = BaseMoveSpeed / MoveSpeed;
            }
            MoverViewToLogicMultiplier = newMultiplier;
            // The view reads the new multiplier to adjust its animation speed.
            EntityView.UpdateAnimationSpeed();
        }

        protected override void Update()
        {
            base.Update();

            // Stores this frame's position and time after the base update has run.
            lastCheckSpeedPos = Position;
            lastCheckSpeedPosTime=Time.time;
        }

        #region View
        protected override void InitViewInternal()
        {
            base.InitViewInternal();
            // Subclasses that override EntityViewInitializator must return a MoverView for this
            // cast to succeed.
            MoverView = (MoverView)EntityView;
        }

        protected override EntityView EntityViewInitializator()
        {
            return gameObject.AddComponent<MoverView>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (moveSpeedStatistic != null)
            {
                // Removes the handler added in InitializeEntityStats; the null check covers movers
                // destroyed before their stats were created.
                moveSpeedStatistic.onBoostRecalculated -= OnMoveSpeedChanged;
            }
        }
        #endregion

    }
}
