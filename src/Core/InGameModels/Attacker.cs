/*
 * Models a combat unit that picks and tracks an attack target, switches between several attack
 * types, and times its attacks and skill casts. Stat setup creates attack, attack-speed and range
 * statistics with one variant per configured attack type, pairs attack types with skills by index,
 * and fills per-unit random pools that later decide miss, critical and stun hits. Changing the
 * attack type rebases those statistics and swaps the view info, and attack-speed changes rescale
 * the preload, launch, idle and cast durations so animations fit the cooldown. Stage, target and
 * type setters act and raise events only on real changes. In replay, recorded target, type,
 * force-attack and skill events are reapplied by time instead of being chosen at random.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ReplaySystem2;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using UnityEngine;
using Core.Enums;
using Core.Delegates;
using Core.InGameControllers;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using Core.InitData;
using Core.Settings;
using InGameModels.Entity.Additionals;

namespace Core.InGameModels {
    [SelectionBase]
    public class Attacker : Entity {
        /// <summary>
        /// Shared zero vector that HeadingTarget returns when there is no valid attack target.
        /// </summary>
        private static readonly Vector3 vec3zero = Vector3.zero;

        #region events
        /// <summary>
        /// Raised with the new value, and only when IsOnForceAttack actually changes.
        /// </summary>
        public event Action<bool> onForceAttackStateChanged;
        /// <summary>
        /// Raised by CallOnUseSkillEvents with the skill and its optional target position.
        /// </summary>
        public event Action<Skill, Vector3?> onUseSkill;

        public event OnAttackStageChanged onAttackStageChanged;
        public event OnCastStageChanged onCastStageChanged;
        public event OnAttackTargetChanged onAttackTargetChanged;
        public event OnAttackTypeChanged onAttackTypeChanged;
        #endregion
        #region fields
        /// <summary>
        /// Pending skill targets. QueueSkill appends to it, and ActivateSkillTarget makes the next
        /// one current once the current one has been activated.
        /// </summary>
        private Queue<Assets.Scripts.InGameModels.SkillTarget> skillTargetQueue = new Queue<Assets.Scripts.InGameModels.SkillTarget>();

        /// <summary>
        /// Maps each attack type to the skill at the same index in Skills; PostInitializeInternal
        /// fills it and BasicSkill reads the entry for the current type.
        /// </summary>
        private Dictionary<AttackType, Skill> attackSkills = new Dictionary<AttackType, Skill>();

        /// <summary>
        /// Holds every per-attack-type statistic (attack, attack speed, range), so the
        /// CurrentAttackType setter can switch all their base values in one loop.
        /// </summary>
        private List<MultipleBaseStatistic<AttackType>> multipleBaseStatistics = new List<MultipleBaseStatistic<AttackType>>();

        /// <summary>
        /// Scratch list for UseRandomAttackType, cleared at the start of each call and reused
        /// instead of reallocated.
        /// </summary>
        private List<AttackInitData> usableAttacks = new List<AttackInitData>();

        /// <summary>
        /// Recorded replay timelines, assigned only in SetPlaybackData and consumed by
        /// PlaybackInternal.
        /// </summary>
        protected SimplifiedTimeCollection<AttackTargetChangeRawInfo> attackTargetChangeList;
        protected SimplifiedTimeCollection<AttackTypeChangeRawInfo> attackTypeChangeList;
        protected SimplifiedTimeCollection<ForceAttackStateChangeRawInfo> forceAttackStateChangeList;
        protected SimplifiedTimeCollection<SkillUsageRawInfo> skillUsageList;
        protected SimplifiedTimeCollection<SkillWithPosUsageRawInfo> skillWithPosUsageList;
        #region original fields
        //for statistics
        protected MultipleBaseStatistic<AttackType> attackStatistic;
        protected MultipleBaseStatistic<AttackType> attackSpeedStatistic;
        protected MultipleBaseStatistic<AttackType> rangeStatistic;

        /// <summary>
        /// Single-value statistics that do not vary by attack type; the range angle defaults to 360
        /// when the init data gives none.
        /// </summary>
        private Statistic rangeAngleStatistic;
        private Statistic hasteStatistic;
        private Statistic empowerStatistic;


        /// <summary>
        /// Backing field. Writes go through AttackTarget so that damage multipliers, force-attack
        /// state and events stay in step; Reset is the one place that clears it directly.
        /// </summary>
        private Entity attackTarget;

        private Assets.Scripts.InGameModels.SkillTarget skillTarget;
        private CastStage castStage;
        /// <summary>
        /// Draws set by RefreshAttackModifierValue, already divided by 100; a value above zero
        /// means the current hit carries that attribute.
        /// </summary>
        private float criticAttackRandomValue;
        private AttackViewInfo currentAttackView;
        private float stunAttackRandomValue = 0f;
        private AttackStage attackStage = AttackStage.NoAttack;

        /// <summary>
        /// Cache for PoolKeyID, built on first read.
        /// </summary>
        private string poolKeyId;

        private bool isOnForceAttack;
        private AttackType currentAttackType;

        /// <summary>
        /// Set first in RefreshAttackModifierValue; when positive, the critical and stun draws are
        /// forced to zero.
        /// </summary>
        private float missAttackRandomValue;

        #endregion
        #endregion
        #region properties
        public MultipleBaseStatistic<AttackType> RangeStatistic { get { return rangeStatistic; } }

        /// <summary>
        /// Built lazily from CodeName plus Id and then cached, so every RandomPool call for this
        /// attacker uses the same per-unit key.
        /// </summary>
        public string PoolKeyID {
            get {
                if (this.poolKeyId.IsNullOrEmpty())
                    this.poolKeyId = CodeName + Id;
                return poolKeyId;
            }
        }

        #region original properties
        public bool ValidSkillTarget {
            // True whenever a current skill target is assigned; queued targets do not count.
            get { return !(this.skillTarget == null); }
        }

        public virtual Assets.Scripts.InGameModels.SkillTarget SkillTarget {
            get { return this.skillTarget; }
            set { this.skillTarget = value; }
        }

        public virtual Entity AttackTarget {
            get { return this.attackTarget; }
            set {
                if (this.attackTarget != value) {
                    // Both multipliers are computed against the incoming target before the field
                    // changes, so they always match the new target, including null.
                    this.FractionDmgMultiplier = Assets.Scripts.Utilities.DamageModificationSystem.DamageModificationSystem.FractionDmgMultiplier(this, value);
                    this.CategoryDmgMultiplier = Assets.Scripts.Utilities.DamageModificationSystem.DamageModificationSystem.CategoryDmgMultiplier(this, value);
                    var pastTarget = this.attackTarget;
                    this.attackTarget = value;
                    // Records when the target last changed, for this assignment and for clearing
                    // alike.
                    this.LastAttackTargetAssignedTime = Time.time;

                    if (showLog) {
                        var prev = (pastTarget == null ? "NULL" : pastTarget.EntityName + "[" +
                                                        pastTarget.Id + "]");
                        var curr = (this.attackTarget == null ? "NULL" : this.attackTarget.EntityName + "[" +
                                                        this.attackTarget.Id + "]");
                        this.Log("AttackTarget: {0} > {1}".SetArgs(prev, curr));
                    }


                    // Losing the target also ends forced-attack mode, so a later ForceAttack is
                    // needed to lock onto a target again.
                    if (value == null)
                        this.IsOnForceAttack = false;

                    // Listeners receive the previous and the new target; the event fires only on a
                    // real change.
                    if (this.onAttackTargetChanged != null)
                        this.onAttackTargetChanged(this, pastTarget, this.attackTarget);
                }
            }
        }


        public float Attack {
            get { return attackStatistic.FullValue; }
        }

        public float BaseAttack {
            get { return attackStatistic.BaseValue; }
        }


        public bool IsCastingSkill {
            get { return this.CurrentCastStage != CastStage.Idle; }
        }


        public override Skill BasicSkill {
            // Looks up the skill paired with the current attack type; PostInitializeInternal must
            // have filled attackSkills for that type first.
            get { return attackSkills[CurrentAttackType]; }
        }


        /// <summary>
        /// per second
        /// </summary>
        public float AttackSpeed {
            // Clamped at zero so that boosts pushing the statistic negative read as stopped, never
            // as negative speed.
            get { return Mathf.Max(attackSpeedStatistic.FullValue, 0f);  }
        }

        public virtual float AttackRange {
            get { return rangeStatistic.FullValue; }
        }

        /// <summary>
        /// in seconds
        /// </summary>
        public float AttackCooldown {
            // Seconds between attacks, for example a speed of 2 per second gives 0.5; a speed of
            // zero gives float positive infinity rather than an exception.
            get { return 1f / this.AttackSpeed; }
        }

        public float MinAttackRange {
            get;
            private set;
        }

        public float BaseAttackSpeed {
            get { return attackSpeedStatistic.BaseValue;  }
        }

        public override bool CanMove {
            // Movement is blocked while a skill is being cast, while any attack stage other than
            // NoAttack is active, or while a hard rotation is in progress.
            get { return base.CanMove && !this.IsCastingSkill && this.CurrentAttackStage == AttackStage.NoAttack && this.HardRotationDirection == 0; }
        }

        public override bool CanRotate {
            get {
                if (this.IsCastingSkill)
                    return false;

                // The attack view can lock rotation for one stage, for example while launching;
                // NoAttack in lockRotationDuringPhase means no lock.
                if (this.CurrentAttackView != null) {
                    if(this.CurrentAttackView.lockRotationDuringPhase != AttackStage.NoAttack)
                        if (this.CurrentAttackStage == this.CurrentAttackView.lockRotationDuringPhase)
                            return false;
                }
                return base.CanRotate;
            }
        }

        public bool CanHardRotate {
            get { 
                // Hard rotation depends only on whether the view's animation settings include
                // rotation animations.
                return this.EntityView.AnimSettings.hasRotationAnimations;
            }
        }

        public override bool CanAttack {
            // Attacks also wait for any hard rotation and any skill cast to finish.
            get { return base.CanAttack && this.HardRotationDirection == 0 && !this.IsCastingSkill;  }
        }

        public virtual bool CanCast {
            // Casting is refused under fear, sleep or stun, and also mid-preload so that a wind-up
            // already started is not cut off by a cast.
            get { return !this.IsInFear && !this.IsSleeping && !this.IsStunned && this.CurrentAttackStage != AttackStage.Preloading; }
        }

        public bool IsHardRotating {
            get {
                return this.State == EntityState.Rotate;
            }
        }

        public float MinHardRotationAngle
        {
            get
            {
                return this.EntityView.RendSettings.hardRotationMinAngle;
            }
        }

        public float MinSoftRotationAngle
        {
            get
            {
                return this.EntityView.RendSettings.softRotationMinAngle;
            }
        }

        /// <summary>Attack angle.</summary>
        public float AttackRangeAngle {
            get { return rangeAngleStatistic.FullValue; }
        }

        public bool CanLandCriticalHit {
            // These flags only read the last draws from RefreshAttackModifierValue; they change
            // only when that method runs again.
            get { return this.CriticalAttackRandomValue > 0f; }
        }

        public bool CanLandStunHit {
            get { return this.StunAttackRandomValue > 0f; }
        }

        public float CriticalAttackRandomValue {
            get { return criticAttackRandomValue; }
        }

        public float StunAttackRandomValue {
            get { return stunAttackRandomValue; }
        }

        public bool HitMissed {
            get { return this.MissAttackRandomValue > 0f; }
        }

        public float MissAttackRandomValue {
            get { return missAttackRandomValue; }
        }

        public HitAttribute CurrentHitAttribute {
            get {
                // Flags are combined, for example positive critical and stun draws give Normal
                // with Critical and Stun set; a miss leaves only Missed because the other draws
                // are zeroed then.
                HitAttribute a = HitAttribute.Normal;

                if (this.CanLandCriticalHit)
                    a = a | HitAttribute.Critical;

                if (this.CanLandStunHit)
                    a = a | HitAttribute.Stun;

                if (this.HitMissed)
                    a = a | HitAttribute.Missed;

                return a;
            }
        }

        public bool HasCriticalAttacks { get; protected set; }
        public bool HasMissAttacks { get; protected set; }
        public bool HasStunAttack { get; protected set; }
        public float LastAttackLaunchTime { get; private set; }
        public float LastAttackPreloadTime { get; private set; }
        public float LastAttackIdleTime { get; private set; }
        public float LastPreCastTime { get; private set; }

        public CastStage CurrentCastStage {
            get { return castStage; }
            set {
                // Only real transitions log, stamp times or raise onCastStageChanged.
                if (value != castStage) {
                    if(this.showLog)
                        this.Log("CastStage: {0} > {1}".SetArgs(castStage, value));

                    CastStage oldValue = castStage;
                    castStage = value;

                    // PreCast and Cast stamp their start times; other stages such as Idle record
                    // nothing.
                    switch(value) {
                        case CastStage.PreCast:
                            this.LastPreCastTime = Time.time;
                            break;
                        case CastStage.Cast:
                            this.LastCastTime = Time.time;
                            break;
                        default:
                            break;
                    }

                    if (this.onCastStageChanged != null)
                        this.onCastStageChanged(this, oldValue, castStage);
                }
            }
        }

        /// <summary>
        /// in case if entity is not targeted then attacker won't pick such entities as targets unless that entity enters attack range
        /// </summary>
        public float VisibilityRange { get; private set; }

        /// <summary>
        /// quick access to attacker controller
        /// </summary>
        public AttackerController AttackerController { get; private set; }

        /// <summary>
        /// quick access to the view
        /// </summary>
        public AttackerView AttackerView { get; protected set; }

        /// <summary>
        /// rotation speed that is scaled according to attack durations
        /// </summary>
        public float ScaledRotationSpeed { 
            // Inverse of the attack-speed view multiplier, so doubling attack speed (multiplier
            // 0.5) doubles rotation speed; an infinite multiplier gives zero.
            get { return this.EntityView.RendSettings.rotationSpeed * (1f / this.AttackRelatedViewToLogicMultiplier); }
        }

        /// <summary>
        /// current attack target position or if there is no attack target assigned vec3zero
        /// </summary>
        public virtual Vector3 HeadingTarget {
            // Returns vec3zero when the target is missing or not targetable, so callers must check
            // ValidTarget before using the result as a position.
            get { return this.ValidTarget ? this.AttackTarget.Position : vec3zero; }
        }

        /// <summary>
        /// has attack target assigned and its not null
        /// </summary>
        public bool ValidTarget {
            // Requires both an assigned target and that the target currently reports itself
            // targetable.
            get { return this.AttackTarget == null ? false : this.AttackTarget.IsTargetable; }
        }

        public bool HasStrongEntityHate {
            get; private set;
        }

        /// <summary>
        /// if attacker is on forced attack then it will not automatically switch its target and perform the attack only on entity that was assign via ForceAttack method
        /// </summary>
        public bool IsOnForceAttack { 
            get { return this.isOnForceAttack; }
            private set {
                // The event fires only on a real change, so repeated ForceAttack calls with a
                // target do not re-raise it.
                if(value != this.isOnForceAttack) {
                    this.isOnForceAttack = value;
                    if(this.onForceAttackStateChanged != null) 
                        this.onForceAttackStateChanged(value);
                }
            }
        }

        public bool IsSoftRotating { get { return this.SoftRotationDirection != 0; } }

        /// <summary>
        /// attack view info of the attack type currently selected or the first one if none is assigned explicitily
        /// see: CurrentAttackType
        /// </summary>
        public AttackViewInfo CurrentAttackView {
            get { return currentAttackView; }
            private set {
                // A plain guarded assignment; unlike the other setters it raises no event.
                if(this.currentAttackView != value) {
                    this.currentAttackView = value;
                }
            }
        }

        public IEnumerable<AttackType> AvailableAttackTypes { get { return this.EntityView.AttackViewInfos.Keys; } }

        /// <summary>
        /// defines current attack type
        /// if assigned attack type is supported by the attack view then attack view infos are updated
        /// </summary>
        public AttackType CurrentAttackType { 
            get { return this.currentAttackType; }
            protected set { 
                // Only a real type change swaps the view info, rebases the statistics and raises
                // onAttackTypeChanged; assigning the current type again does nothing.
                if(this.currentAttackType != value) {
                    this.currentAttackType = value;

                    // A type without view info leaves CurrentAttackView null, which
                    // ShootOriginTransforms, HitAmountPerAttack and GetRealHitDelayTime all
                    // dereference.
                    AttackViewInfo viewInfo = null;
                    if(this.EntityView.AttackViewInfos.TryGetValue(CurrentAttackType, out viewInfo))
                        this.CurrentAttackView = viewInfo;
                    else this.CurrentAttackView = null;

                    // Every multiple-base statistic switches to the base value registered for the
                    // new type, so Attack, AttackSpeed and AttackRange all follow the type.
                    int amount = this.multipleBaseStatistics.Count;
                    for(int i = 0; i < amount; i++) 
                        this.multipleBaseStatistics[i].SetBaseValue(value);

                    this.OnCurrentAttackTypeChanged(value);
                }
            }
        }

        /// <summary>
        /// The parameter is unused; the event reads the field, which already holds the same new
        /// value.
        /// </summary>
        private void OnCurrentAttackTypeChanged(AttackType currentValue) {
            if (this.onAttackTypeChanged != null)
                this.onAttackTypeChanged(this, this.currentAttackType);
        }

        /// <summary>
        /// transform of the attack shoot origin point;
        /// </summary>
        public Transform[] ShootOriginTransforms {
            // Needs a non-null CurrentAttackView; the origins come from the view info of the
            // current attack type.
            get { return this.CurrentAttackView.origins; }
        }

        /// <summary>
        /// Uses the first origin only, so the origins array must have at least one element.
        /// </summary>
        public Transform FastOriginTransform { get { return this.ShootOriginTransforms[0]; } }

        public Vector3 FastShootOriginPos {
            get { return this.FastOriginTransform.position; }
        }

        /// <summary>
        /// Amount of  hits that the attack handles during attack cycle
        /// </summary>
        public int HitAmountPerAttack {
            // One hit per entry in hitDelayTimes, so an attack view with three delays makes three
            // hits per attack cycle.
            get { return this.CurrentAttackView.hitDelayTimes.Length; }
        }


        /// <summary>
        /// scales attack animations so they fit inside the attack cooldown;
        /// this value is used to correct view to the actual logic tick;
        /// this values is used to scale the attack duration;
        /// </summary>
        public float AttackerViewToLogicMultiplier { get; private set; }

        /// <summary>
        /// this value is used to scale any other animation that are not scale with the attack speed(e.g. idling animations while using the idle state);
        /// </summary>
        public float AttackRelatedViewToLogicMultiplier { get; private set; }

        public float ScaledAttackLaunchDuration { get; private set; }
        public float ScaledAttackIdleDuration { get; private set; }
        public float ScaledAttackPreloadDuration { get; private set; }
        public float ScaledCastDuration { get; private set; }
        public float ScaledCastDelayTime{ get; private set; }

        public AttackStage CurrentAttackStage {
            get { return attackStage; }
            set {
                // Only real transitions log and reach OnAttackStageChange, which stamps times and
                // raises the event.
                if (attackStage != value) {
                    if(this.showLog)
                        this.Log("AttackStage: {0} > {1}".SetArgs(attackStage, value));

                    AttackStage oldValue = attackStage;
                    attackStage = value;
                    this.OnAttackStageChange(oldValue, value);
                }
            }
        }

        public int CurrentHitIndex { get; set; }

        public AttackerInitData AttackerInit { get; private set; }
        /// <summary>
        /// Reads the init data directly; its order matches attackSkills pairing and the statistic
        /// variants built in InitializeEntityStats.
        /// </summary>
        public List<AttackInitData> AllAttacks { get { return this.AttackerInit.attackAvailables; } }

        public Statistic AttackSpeedStatistic {
            get { return this.attackSpeedStatistic; }
        }

        /// <summary>
        /// current update direction of a hard rotation
        /// </summary>
        public int HardRotationDirection { get; internal set; }

        /// <summary>
        /// current update direction of a soft rotation
        /// </summary>
        public int SoftRotationDirection { get; internal set; }

        public float LastCastTime { get; private set; }

        public float LastAttackTargetAssignedTime { get; private set; }

        public DamageType DamageType { get; private set; }

        #endregion
        #endregion

        #region methods
        #region original methods
        public void UseRandomAttackType() {
            // Skipped in replay because recorded attack-type changes are reapplied in
            // PlaybackInternal instead; also skipped without a valid target, since range and
            // category checks need one.
            if (GameplayManager.IsInReplay)
                return;
            if (!this.ValidTarget)
                return;

            this.usableAttacks.Clear();
            // Walks the list backwards, so usableAttacks holds candidates in reverse config order;
            // zero-weight attacks and attacks whose trigger categories the target lacks are
            // dropped.
            for (int i = this.AllAttacks.Count - 1; i >= 0; i--) {
                var attackInit = this.AllAttacks[i];
                if (attackInit.weight == 0)
                    continue;
                if (!this.AttackTarget.HasCategory(attackInit.triggerCategories))
                    continue;
                // Each candidate is range-tested with its own type's full range, not the current
                // one, and with the minimum range ignored.
                if (this.TestRange(this.AttackTarget, this.rangeStatistic.GetFullValueOf(attackInit.type), true)) 
                    this.usableAttacks.Add(attackInit);
            }

            // With no candidate the current attack type stays as it was.
            if (this.usableAttacks.Count == 0)
                return;

            int sum = 0;
            for(int i = 0; i < this.usableAttacks.Count; i++) 
                sum += this.usableAttacks[i].weight;

            // Weighted pick: with weights 3 and 1 the sum is 4 and val falls in 0..3; values 0 to
            // 2 pick the first, and 3 becomes 0 after subtracting 3, which picks the second.
            int val = UnityEngine.Random.Range(0, sum);
            for (int i = 0; i < this.usableAttacks.Count; i++) {
                if(val < this.usableAttacks[i].weight) {
                    this.CurrentAttackType = this.usableAttacks[i].type;
                    break;
                } else val -= this.usableAttacks[i].weight;
            }
        }

        /// <summary>
        /// Converts each definition field to a pool field and returns the summed rounded-up counts,
        /// which decide whether the pool is built at all.
        /// </summary>
        public static void CalcRandomFields(List<RandomDefPoolField> randomCriticPoolFields, out int criticFieldsCount,
            out List<RandomPoolField> randomFields) {
            criticFieldsCount = 0;
            randomFields = new List<RandomPoolField>();

            foreach (var pf in randomCriticPoolFields) {
                // Each field adds count times val rounded up, so {count 2, val 0.5} and {count 1,
                // val 1} both add 1; only a positive total enables the pool.
                criticFieldsCount += Mathf.CeilToInt(pf.count * pf.val);
                randomFields.Add(pf.ToRandomPoolField());
            }
        }

        public override void PreInitialize(EntityInitData initData, EntitySettings settings) {
            base.PreInitialize(initData, settings);
            // The cast requires attacker init data; target category lists are converted here,
            // before the later init steps run.
            this.AttackerInit = (AttackerInitData)initData;
            
            this.prioritizedTargetCategories = this.AttackerInit.prioritizedTargetCategories.ToCategories();
            this.attackTargetCategories = this.AttackerInit.attackTargetCategories.ToCategories();
        }

        public void SetRandomFields(int criticFieldsCount, List<RandomPoolField> randomFields, RandomPoolDataType type) {
            // A zero count builds no pool. Otherwise the blank length is 100 divided by the count
            // with integer division, so a count of 3 gives 33 and a count of 4 gives 25.
            if (criticFieldsCount > 0) {
                var blankPoolLength = 100 / criticFieldsCount;
                RandomPool.GeneratePool(PoolKeyID, type, randomFields, blankPoolLength);
                // The offset uses this entity's Id, so attackers sharing a pool layout still draw
                // from different positions.
                RandomPool.SetRandomValOffset(PoolKeyID, type, Id);
            }
        }

        /// <summary>
        /// increases/decresses chance of the critical attack arising;
        /// </summary>
        public void ChangeCriticChance(float factor)
        {
            // Rebuilds the whole critical pool from the init data with scaled counts and replaces
            // the one made at stat setup.
            int critFieldsCount;
            List<RandomPoolField> randomFields;
            AttackerInitData attacherInitData = base.InitData as AttackerInitData;
            // The list is copied, but its elements are the same objects as in criticalPool, so the
            // original counts are restored once the random fields are calculated.
            List<RandomDefPoolField> copiedCriticalPoolsList = new List<RandomDefPoolField>(attacherInitData.criticalPool);
            List<int> originalCounts = new List<int>();
            foreach (var criticalPool in copiedCriticalPoolsList)
            {
                originalCounts.Add(criticalPool.count);
                // Only fields with val above 0.5 are scaled, rounding down, so count 3 with factor
                // 0.5 becomes 1, and any factor below one third takes it to 0.
                if(criticalPool.val > 0.5f)
                    criticalPool.count = Mathf.FloorToInt(criticalPool.count * factor);
            }

            CalcRandomFields(copiedCriticalPoolsList, out critFieldsCount, out randomFields);
            for (int i = 0; i < copiedCriticalPoolsList.Count; i++)
                copiedCriticalPoolsList[i].count = originalCounts[i];
            // If scaling removes every field, the total is zero and SetRandomFields leaves the
            // existing critical pool untouched.
            this.SetRandomFields(critFieldsCount, randomFields, RandomPoolDataType.CriticAttack);
        }

        public override void SetVictoryState(bool victory) {
            base.SetVictoryState(victory);

            // Clearing through the setter also drops forced-attack mode and raises
            // onAttackTargetChanged.
            this.AttackTarget = null;
        }

        public override void SetPlaybackData(EntityRecordRawData raw) {
            base.SetPlaybackData(raw);

            // The raw data must be attacker data; each timeline is wrapped so PlaybackInternal can
            // fetch the entries up to a given time.
            AttackerRecordRawData attackerRaw = (AttackerRecordRawData)raw;
            if (attackerRaw != null) {
                this.attackTargetChangeList = new SimplifiedTimeCollection<AttackTargetChangeRawInfo>(attackerRaw.attackTargetChangeList);
                this.forceAttackStateChangeList = new SimplifiedTimeCollection<ForceAttackStateChangeRawInfo>(attackerRaw.forceAttackStateChangeList);
                this.attackTypeChangeList = new SimplifiedTimeCollection<AttackTypeChangeRawInfo>(attackerRaw.attackTypeChangeList);
                this.skillUsageList = new SimplifiedTimeCollection<SkillUsageRawInfo>(attackerRaw.skillUsageList);
                this.skillWithPosUsageList = new SimplifiedTimeCollection<SkillWithPosUsageRawInfo>(attackerRaw.skillWithPosUsageList);
            }
        }

        protected override void PlaybackInternal(float t) {
            base.PlaybackInternal(t);

            // Each range is a start index (val1) and count (val2) of entries reached since the
            // last playback time.
            var targetChangeRange = this.attackTargetChangeList.GetIndexOfItemsFromLastTimeTo(t, false);
            var typeChangeRange = this.attackTypeChangeList.GetIndexOfItemsFromLastTimeTo(t, false);
            var forceAttackChangeRange = this.forceAttackStateChangeList.GetIndexOfItemsFromLastTimeTo(t, false);
            var skillUsageRange = this.skillUsageList.GetIndexOfItemsFromLastTimeTo(t, false);
            var skillWithPosUsageRange = this.skillWithPosUsageList.GetIndexOfItemsFromLastTimeTo(t, false);

            // The i-th entry of every timeline is applied together, and the loop stops once i
            // passes the longest range; within one step the order is target, type, force state,
            // skill, positioned skill.
            int i = 0;
            while (true) {
                bool hadAnything = false;

                if(i < targetChangeRange.val2) {
                    hadAnything = true;
                    var tc = this.attackTargetChangeList[targetChangeRange.val1 + i];

                    var srcSpawn = tc.newTargetSourceSpawn;

                    // A negative new id clears the target; a negative source spawn means a
                    // top-level entity looked up by id; otherwise the id is a sub id among that
                    // source's spawned entities.
                    if(tc.newTargetId < 0) {
                        this.AttackTarget = null;
                    } else if(srcSpawn < 0) {
                        this.AttackTarget = DestroyableSingleton<GameplayManager>.instance.Playbacker.entityLiveMap[tc.newTargetId];
                    } else {
                        this.AttackTarget = DestroyableSingleton<GameplayManager>.instance.Playbacker.entityLiveMap[srcSpawn].GetSpawnedEntityBySubId(tc.newTargetId);
                    }
                }

                if(i < typeChangeRange.val2) {
                    hadAnything = true;

                    var tc = this.attackTypeChangeList[typeChangeRange.val1 + i];

                    this.CurrentAttackType = tc.attackType;
                }

                // Applied after the target change at the same index, so a recorded force state
                // overrides the automatic reset done when the target was cleared.
                if(i < forceAttackChangeRange.val2) {
                    hadAnything = true;
                    var fa = this.forceAttackStateChangeList[forceAttackChangeRange.val1 + i];

                    this.IsOnForceAttack = fa.newValue;
                }

                if(i < skillUsageRange.val2) {
                    hadAnything = true;
                    var su = this.skillUsageList[skillUsageRange.val1 + i];

                    // Skills are found by code name; the controller replays the use exactly as
                    // recorded, without range or target selection.
                    this.AttackerController.UseSkill(this.Skills.Find(x => x.SkillCodeName.Equals(su.Name)));
                }

                if(i < skillWithPosUsageRange.val2) {
                    hadAnything = true;
                    var su = this.skillWithPosUsageList[skillWithPosUsageRange.val1 + i];
                    this.AttackerController.UseSkill(this.Skills.Find(x => x.SkillCodeName.Equals(su.Name)), su.position);
                }

                // When no timeline has an i-th entry the loop ends.
                if(!hadAnything)
                    break;

                ++i;
            }
        }

        public override void Sleep() {
            base.Sleep();

            // Sleeping attackers drop their target through the setter, which also ends forced
            // attack.
            this.AttackTarget = null;
        }

        public override void WakeUp() {
            base.WakeUp();
        }

        public void CallOnUseSkillEvents(Skill s, Vector3? pos) {
            // Offensive skills that the player cannot use never raise onUseSkill; all other skills
            // always do.
            if (s.Category == SkillCategory.OffensiveSkill) {
                if (!s.IsUsableByPlayer)
                    return;
            }

            if (this.onUseSkill != null)
                this.onUseSkill(s, pos);
        }

        public void ActivateSkillTarget() {
            // Requires a current skill target; after activating it, the next queued target becomes
            // current, or null when the queue is empty.
            this.SkillTarget.Activate();

            this.SkillTarget = skillTargetQueue.Count > 0 ? skillTargetQueue.Dequeue() : null;
        }

        public void QueueSkill(Assets.Scripts.InGameModels.SkillTarget target) {
            // Queuing does not set SkillTarget; a queued target becomes current only through
            // ActivateSkillTarget.
            this.skillTargetQueue.Enqueue(target);
        }

        public virtual bool HasInRange(Entity entity) {
            // Uses the current type's range and applies the minimum range, unlike
            // UseRandomAttackType.
            return this.TestRange(entity, this.AttackRange, false);
        }

        protected bool TestRange(Entity entity, float attackRange, bool ignoreMinRange = true) {
            // Compares squared distances on the XZ plane, so height differences are ignored and no
            // square root is taken.
            float dist = (this.Position - entity.Position).SqrMagnitudeXZ();
            // Both radii extend the reach: range 5 with radii 1 and 0.5 gives 6.5, so squared
            // distances up to 42.25 pass.
            float r = attackRange + this.Radius + entity.Radius;
            if (dist > r * r)
                return false;

            // A minimum range at or below 0.0001 counts as none; otherwise targets closer than the
            // minimum plus own radius minus target radius fail.
            if (!ignoreMinRange && this.MinAttackRange > 0.0001f) {
                float r2 = this.MinAttackRange + this.Radius - entity.Radius;
                if (dist < r2 * r2)
                    return false;
            }

            return true;
        }

#region vanilla
        public virtual bool HasInSight(Entity entity) {
            Vector3 dist = (entity.Position - this.Position).normalized;
            float dot = Vector3.Dot(dist, this.RotationRoot.forward);
            // Half the angle is compared as a cosine: 90 degrees gives cos 45 degrees, about
            // 0.707; the default 360 gives cos 180 degrees, which is -1, so every direction
            // passes.
            float theta = Mathf.Cos(Mathf.Deg2Rad * (this.AttackRangeAngle / 2f));
            if (dot < theta)
                return false;

            return true;
        }
#endregion

        public override void Reset() {
            base.Reset();

            this.skillTargetQueue.Clear();

            this.SkillTarget = null;
            // Set on the field, so unlike the setter this neither recomputes damage multipliers
            // nor raises onAttackTargetChanged.
            this.attackTarget = null;
            // Goes through the property, so onForceAttackStateChanged still fires if forced mode
            // was active.
            this.IsOnForceAttack = false;

            this.CurrentAttackStage = AttackStage.NoAttack;
        }

        /// <summary>
        /// forces attacker to attack only the specified target but does not make attacker disregarding the targets that are in range
        /// </summary>
        public void ForceAttack(Entity target) {
            // The target setter runs first; it clears forced mode on null, and the next line turns
            // it on for any non-null target, even one already assigned.
            this.AttackTarget = target;
            this.IsOnForceAttack = target != null;
        }


        public void RefreshAttackModifierValue() {
            // Miss is drawn first because a miss forces the critical and stun draws to zero; a
            // pool is only read when its Has flag was set in InitializeEntityStats.
            this.missAttackRandomValue = this.HasMissAttacks ? 
                RandomPool.GetRandomVal(this.PoolKeyID, RandomPoolDataType.MissAttack) / 100f : 0F;

            this.criticAttackRandomValue = 
                !this.HitMissed && this.HasCriticalAttacks ? RandomPool.GetRandomVal(this.PoolKeyID, RandomPoolDataType.CriticAttack) / 100f : 0f;

            this.stunAttackRandomValue = 
                !this.HitMissed && this.HasStunAttack ? RandomPool.GetRandomVal(this.PoolKeyID, RandomPoolDataType.StunAttack) / 100f : 0f;
            
        }

        public float GetRealHitDelayTime(int hitIndex) {
            // Converts a view hit delay to logic time, for example 0.4 seconds at multiplier 0.5
            // gives 0.2.
            return this.CurrentAttackView.hitDelayTimes[hitIndex] * AttackerViewToLogicMultiplier;
        }
        private void OnAttackStageChange(AttackStage old, AttackStage current) {
            // Entering Launching, Preloading or Idling stamps its own time; other stages only
            // refresh the animation speed.
            if (current == AttackStage.Launching) {
                this.LastAttackLaunchTime = Time.time;
            }
            if(current == AttackStage.Preloading) {
                this.LastAttackPreloadTime = Time.time;
            }
            if(current == AttackStage.Idling) {
                this.LastAttackIdleTime = Time.time;
            }

            // Refreshed on every stage change so the view can pick a speed suited to the new
            // stage.
            this.EntityView.UpdateAnimationSpeed();

            if (this.onAttackStageChanged != null)
                this.onAttackStageChanged(this, old, current);
        }

        protected override void PostInitializeInternal(EntityController controller) {
            base.PostInitializeInternal(controller);

            this.AttackerController = (AttackerController)controller;
            // Attack types are paired with skills by index; if there are fewer skills than attack
            // types, the remaining types get no skill and a warning is logged unless this is a
            // trap.
            int attackAvailableAmount = this.AttackerInit.attackAvailables.Count;
            if(attackAvailableAmount > 0) {
                for(int i = 0; i < attackAvailableAmount; i++) {
                    var attackInit = this.AttackerInit.attackAvailables[i];
                    if(i < this.Skills.Count) {
                        this.attackSkills[attackInit.type] = this.Skills[i];
                    } else {
                        if (!this.IsTrap)
                            Debug.LogWarning("Skills amount and attack type amounts do not match for {0}, id:{1}".SetArgs(this.EntityCodeName, this.Id));
                        break;
                    }
                }
            }

            if (this.AttackerInit.attackAvailables.Count > 0) {
                this.CurrentAttackType = this.AttackerInit.attackAvailables[0].type;
                // If the first type equals the field's current value, the setter does nothing, so
                // the view info would stay null; this lookup fills it in that case.
                if(this.CurrentAttackView == null) {
                    AttackViewInfo viewInfo = null;
                    if (this.EntityView.AttackViewInfos.TryGetValue(CurrentAttackType, out viewInfo))
                        this.CurrentAttackView = viewInfo;
                    else this.CurrentAttackView = null;
                }



                // Called once by hand so the scaled durations and multipliers exist before any
                // boost recalculation fires the subscribed handler.
                if (this.attackSpeedStatistic != null) 
                    OnAttackSpeedChanged(this.attackSpeedStatistic, this.attackSpeedStatistic.FullValue, this.attackSpeedStatistic.FullValue);

            }

               
        }

        protected override void Awake() {
            base.Awake();
        }

        protected override void InitViewInternal() {
            base.InitViewInternal();

            // Valid because EntityViewInitializator always adds an AttackerView component.
            this.AttackerView = (AttackerView)this.EntityView;
        }

        protected override EntityView EntityViewInitializator() {
            return gameObject.AddComponent<AttackerView>();
        }

        public override void Init(EntityInitData initData, EntitySettings settings) {
            base.Init(initData, settings);
        }

        protected override void InitializeEntityStats() {
            base.InitializeEntityStats();

            var init = (AttackerInitData)InitData;

            this.multipleBaseStatistics.Clear();

            // The first configured attack supplies the base values and default type; with no
            // attacks, each statistic starts at 0 under AttackType.Attack.
            var defAttack = init.attackAvailables.Count > 0 ? init.attackAvailables[0] : null;

            this.attackStatistic = defAttack == null
                ? new MultipleBaseStatistic<AttackType>(0, AttackType.Attack)
                : new MultipleBaseStatistic<AttackType>(defAttack.attack.At(Level - 1), defAttack.type);
            this.statistics[BoostType.Attack] = this.attackStatistic;
            this.multipleBaseStatistics.Add(this.attackStatistic);

            this.attackSpeedStatistic = defAttack == null ? 
                    new MultipleBaseStatistic<AttackType>(0, AttackType.Attack) : 
                    new MultipleBaseStatistic<AttackType>(defAttack.attackSpeed.At(Level - 1, 0.0001f), defAttack.type);
            this.statistics[BoostType.ASpeed] = this.attackSpeedStatistic;
            this.multipleBaseStatistics.Add(this.attackSpeedStatistic);

            // Subscribed before the variants are added; OnDestroy removes this handler.
            this.attackSpeedStatistic.onBoostRecalculated += OnAttackSpeedChanged;
            
            this.rangeStatistic = defAttack == null ? 
                    new MultipleBaseStatistic<AttackType>(0, AttackType.Attack) : 
                    new MultipleBaseStatistic<AttackType>(defAttack.range.At(Level - 1), defAttack.type);
            this.statistics[BoostType.AttackRange] = this.rangeStatistic;
            this.multipleBaseStatistics.Add(this.rangeStatistic);

            // Each further attack adds its level-dependent values as a variant under its own type,
            // which CurrentAttackType later selects.
            for (int i = 1; i < init.attackAvailables.Count; i++) {
                var ai = init.attackAvailables[i];
                this.attackStatistic.AddVariant(ai.attack.At(Level - 1), ai.type);
                this.attackSpeedStatistic.AddVariant(ai.attackSpeed.At(Level - 1, 0.0001f), ai.type);
                this.rangeStatistic.AddVariant(ai.range.At(Level - 1), ai.type);
            }

            this.empowerStatistic = new Statistic(0f);
            this.statistics[BoostType.Empower] = this.empowerStatistic;

            this.hasteStatistic = new Statistic(0f);
            this.statistics[BoostType.Haste] = this.hasteStatistic;

            this.MinAttackRange = init.minRange;

            this.DamageType = init.attackDamageType;

            // Non-positive config values fall back to defaults: visibility range 10 and a full
            // 360-degree angle.
            this.VisibilityRange = init.visibilityRange <= 0f ? 10f : init.visibilityRange;
            this.rangeAngleStatistic = new Statistic(init.rangeAngle <= 0f ? 360f : init.rangeAngle);
            this.statistics[BoostType.AttackRangeAngle] = this.rangeAngleStatistic;

            int critFieldsCount;
            List<RandomPoolField> randomFields;

            // Each of the critical, miss and stun pools is built only when its definition gives a
            // positive total, and its Has flag records that for RefreshAttackModifierValue.
            CalcRandomFields(init.criticalPool, out critFieldsCount, out randomFields);
            this.HasCriticalAttacks = critFieldsCount > 0;

            if (HasCriticalAttacks)
                SetRandomFields(critFieldsCount, randomFields, RandomPoolDataType.CriticAttack);

            int missFieldsCount;
            List<RandomPoolField> missPoolFields;

            CalcRandomFields(init.missPool, out missFieldsCount, out missPoolFields);

            this.HasMissAttacks = missFieldsCount > 0;

            if (this.HasMissAttacks)
                this.SetRandomFields(missFieldsCount, missPoolFields, RandomPoolDataType.MissAttack);

            int stunFieldCount;
            List<RandomPoolField> stunPoolFields;

            CalcRandomFields(init.stunPool, out stunFieldCount, out stunPoolFields);

            this.HasStunAttack = stunFieldCount > 0;

            if (this.HasStunAttack)
                this.SetRandomFields(stunFieldCount, stunPoolFields, RandomPoolDataType.StunAttack);


            // Computed once here, unlike the fraction and category multipliers, which the
            // AttackTarget setter recomputes on every target change.
            this.HeroDmgMultiplier = Assets.Scripts.Utilities.DamageModificationSystem.DamageModificationSystem.HeroDmgMultiplier(this);

            this.HasStrongEntityHate = init.hasStrongEntityHate;
        }

        private void OnAttackSpeedChanged(Statistic stat, float valBefore, float valAfter) {
            if(this.showLog)
                this.Log("OnAttackSpeedChanged");

            var viewInfo = this.CurrentAttackView;
            // Without view info for the current type nothing is rescaled, so earlier scaled values
            // remain.
            if (viewInfo == null)
                return;

            var cooldown = this.AttackCooldown;
            // Example: speed 2 gives a cooldown of 0.5; with view duration 1 and
            // maxDurationAfterScale 0.8 the multiplier is 0.5, and with a cap of 0.4 it would be
            // 0.4.
            var viewAttackToLogicMultiplier = Mathf.Min(cooldown, viewInfo.maxDurationAfterScale) / this.CurrentAttackView.duration;
            this.AttackerViewToLogicMultiplier = viewAttackToLogicMultiplier;

            // Preload lasts until the first hit and launch covers the rest; at multiplier 0.5 with
            // first hit 0.4 of duration 1, preload is 0.2 and launch is 0.3.
            this.ScaledAttackPreloadDuration = viewInfo.hitDelayTimes[0] * viewAttackToLogicMultiplier;
            this.ScaledAttackLaunchDuration = ((viewInfo.duration - viewInfo.hitDelayTimes[0]) * viewAttackToLogicMultiplier);
            // Idle fills what remains of the cooldown: 0.5 minus 0.5 gives 0, while a multiplier
            // of 0.4 leaves 0.1.
            this.ScaledAttackIdleDuration =
                Mathf.Max(0f, cooldown - (viewInfo.duration * viewAttackToLogicMultiplier));

            float spdMult = 1f; // speed multiplicator for view;
            // A zero base speed keeps the multiplier at 1 unless boosts drive the full speed to
            // zero, which gives infinity; otherwise base over full, so 1 over 2 gives 0.5.
            if(this.BaseAttackSpeed == 0f) {
                if (stat.Boosts.Count > 0 && this.AttackSpeed == 0f) {
                    spdMult = float.PositiveInfinity;
                }
            } else {
                spdMult = this.BaseAttackSpeed / this.AttackSpeed;
            }

            this.AttackRelatedViewToLogicMultiplier = spdMult;
            // Cast timings scale with the same multiplier, so doubling attack speed halves both
            // the cast duration and the cast delay.
            this.ScaledCastDuration = this.EntityView.AnimSettings.castDuration * spdMult;
            this.ScaledCastDelayTime = this.EntityView.AnimSettings.castTimeDelay * spdMult;

            // Pushes the new multipliers to the view so running animations pick up the changed
            // speed.
            this.EntityView.UpdateAnimationSpeed();
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Unsubscribes only if stats were created, since the statistic is null when
            // InitializeEntityStats never ran.
            if(this.attackSpeedStatistic != null)
                this.attackSpeedStatistic.onBoostRecalculated -= OnAttackSpeedChanged;
        }

#endregion
#endregion
    }
}
