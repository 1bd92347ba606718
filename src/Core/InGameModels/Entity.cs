/*
 * Models one in-game unit as a Unity component, holding its life and status statistics, skills,
 * category flags, quadtree membership and replay playback. Setup runs in order: Awake caches the
 * transform and switches the reactor off, PreInitialize fills identity, statistics and category
 * flags, Init wires AI and builds the view, and PostInitialize loads skills, enters the quadtree
 * and raises the static post-initialized event. Incoming damage is sized by CalculateReceivedDmg
 * and announced through CallHandleHitEvent. Outside replay, LostLife changes go through a clamping
 * setter; during replay, PlaybackInternal writes recorded values straight in. Entering the Dead
 * state removes the unit from the quadtree and can start the Dissappear coroutine, which ends by
 * raising onCompletlyDisappear.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Animations;
using Assets.Scripts.InGameModels;
using Assets.Scripts.AI.AiAnalytic;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Assets.Scripts.Utilities.ReplaySystem2;
using Core.Delegates;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using Core.InitData;
using Core.Settings;

using Core.Factory;
using ZenleRix.ExpressionCalculator;
using QTree;

namespace Core.InGameModels
{
    [SelectionBase]
    [DefaultValueOnAppResetClass]
    public class Entity : MonoBehaviour, SkillOwner
    {
        /// <summary>
        /// Length in seconds of the spawn protection window read by Invincible. OnEnable stamps
        /// spawnTime, so enabling at t=10 makes Invincible true up to and including t=11, and each
        /// re-enable starts a new window.
        /// </summary>
        public const float spawnInvincibleTime = 1f;

        /// <summary>
        /// Read only through Radius, which is also the radius of the green gizmo sphere.
        /// </summary>
        [SerializeField]
        private float radius = 1f;

        /// <summary>
        /// Whatever the inspector holds here is replaced in PreInitialize by the categories in
        /// InitData, and the Is* category flags are then derived from the new value.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(EntityCategory), true, false)]
        protected EntityCategory entityCategories;

        /// <summary>
        /// Set only in the inspector and read only through AttackTargetCategories.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(EntityCategory), true, false)]
        protected EntityCategory attackTargetCategories;

        /// <summary>
        /// Set only in the inspector and read only through PrioritizedTargetCategories.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(EntityCategory), true, false)]
        protected EntityCategory prioritizedTargetCategories;

        /// <summary>
        /// Reset sets this back to true. CanMove does not read it, so code that honours it has to
        /// read EnabledMovement directly.
        /// </summary>
        [SerializeField] private bool enabledMovement = true;
        /// <summary>
        /// Read by CanAttack, so false blocks attacking whatever the status effects are.
        /// </summary>
        [SerializeField] private bool enabledAttack = true;

        /// <summary>
        /// Only controls the log line written by Reset.
        /// </summary>
        public bool showLog;
        
        //Quadtree.
        public float boundingSize = 2;
        /// <summary>
        /// Minimum number of seconds between non-forced quadtree refreshes in UpdateQTree. With 0.1
        /// and a last refresh at 5.0, a call at 5.05 is skipped and a call at 5.11 refreshes.
        /// boundingSize, just above, is the side of the square rectangle that is stored in the
        /// tree.
        /// </summary>
        public float treeUpdateInterval = .1f;
        /// <summary>
        /// Used only to draw the red gizmo box in OnDrawGizmosSelected.
        /// </summary>
        public Vector2 marginBoundingSize = new Vector2(4, 4);
        //Quadtree end.
        
        public AnalyticAgent AnaAgent = new AnalyticAgent();

        /// <summary>
        /// Both timestamps start far in the past. That way the first UpdateQTree call passes the
        /// interval check, and IsBeingAttacked stays false until a hit actually arrives.
        /// </summary>
        protected float lastBoundingUpdateTime = -100000;
        protected float lastBeingAttackedTime = -100000;

        private float lastCastTime = -10000;

        /// <summary>
        /// Backing field for Player. The setter also copies the owner's Team into currentTeam.
        /// </summary>
        protected Player player;

        protected Team currentTeam;
        /// <summary>
        /// A non-null value means the recorded change lists below exist. Playback and
        /// OnStopPlayback do nothing while it is null.
        /// </summary>
        protected EntityRecordRawData playbackData;

        /// <summary>
        /// The four recorded change lists are rebuilt by SetPlaybackData. PlaybackInternal reads
        /// each one as a start index (val1) and a count (val2).
        /// </summary>
        protected SimplifiedTimeCollection<EntityStateChangeRawInfo> entityStateChangeList;
        protected SimplifiedTimeCollection<EntityOwnerChangeRawInfo> entityOwnerChangeList;
        protected SimplifiedTimeCollection<EntityLostLifeChangeRawInfo> entityLostLifeChangeList;
        protected Dictionary<RandomPoolDataType, SimplifiedTimeCollection<RandomPoolChangeRawInfo>> randomPoolChangeList;

        /// <summary>
        /// Maps each BoostType to its Statistic. InitializeEntityStats fills it, AddEntityBoost and
        /// RemoveEntityBoost route boosts through it, and Update calls BoostCheck on every entry
        /// each frame.
        /// </summary>
        protected Dictionary<BoostType, Statistic> statistics = new Dictionary<BoostType, Statistic>();

        /// <summary>
        /// Each enable restarts the one-second spawn invincibility measured by Invincible.
        /// </summary>
        private void OnEnable()
        {
            spawnTime = UnityEngine.Time.time;
        }

        #region Private Field
        /// <summary>
        /// Static source of Id values. PreInitialize hands out the current value and then
        /// increments it, so Ids are unique only until ResetEntityIdentificator sets the counter
        /// back to zero.
        /// </summary>
        [DefaultValueOnAppReset]
        static int entityCounter;
        /// <summary>
        /// One interpreter shared by all entities. The ExpressionInterpreter property creates it on
        /// first access.
        /// </summary>
        static ExpressionInterpreter<EntityInterpretationData> expressionInterpreter;

        /// <summary>
        /// Backing field for State; it starts at the enum's default value until the State setter is
        /// used.
        /// </summary>
        private EntityState state;

        /// <summary>
        /// Each of these holds the same object stored under its BoostType in statistics, so the
        /// properties can read values without a dictionary lookup.
        /// </summary>
        private Statistic maxLifeStatistic;
        private Statistic lifeRegenStatistic;
        private Statistic armorStatistic;
        
        private Statistic fearStatistic;
        private Statistic freezeStatistic;
        private Statistic bleedStatistic;
        private Statistic poisonStatistic;
        private Statistic magicBarierStatistic;
        private Statistic mindControlStatistic;
        private Statistic burnStatistic;

        private Statistic damageReductionStatistic;
        private Statistic damageAmplificationStatistic;
        
        private Statistic stunStatistic;

        /// <summary>
        /// Cached in Awake and kept disabled there. SetupReactor enables it only outside replay.
        /// </summary>
        private Reactor reactor;
        
        /// <summary>
        /// Maps sub ids from OnSpawnAnotherEntity to the entities this one spawned. PreInitialize
        /// clears it.
        /// </summary>
        private Dictionary<int, Entity> subEntityMap = new Dictionary<int, Entity>();

        /// <summary>
        /// Stays -1 until SetDefendSettingsInstanceId is called.
        /// </summary>
        private int defendSettingsInstanceId = -1;
        
        private float spawnTime;
        /// <summary>
        /// Flag set manually through Invincible; the getter ORs it with sleeping and the spawn
        /// window.
        /// </summary>
        private bool invincible;
        #endregion

        /// <summary>
        /// Next sub id for OnSpawnAnotherEntity. PreInitialize sets it back to 0.
        /// </summary>
        private int uniqueEntitySpawnCounter;
 
        #region Others properites

        public List<DpsInstance> DpsInstances => dpsInstances;
        /// <summary>
        /// Boosts whose skill has any animate, colour or visual buff flag. OnStatisticChange
        /// removes expired ones and Dissappear clears the list.
        /// </summary>
        private List<EntityBoost> boostsWithBuff = new List<EntityBoost>();
        private List<DpsInstance> dpsInstances = new List<DpsInstance>();
        
        /// <summary>
        /// Walks the list from the end, so that RemoveAt does not shift entries that have not been
        /// checked yet. Each invalid instance is dropped, and if it came from a ScriptableSkill
        /// with a buff flag, listeners get a false notification.
        /// </summary>
        public void UpdateDpsInstance()
        {
            int i = dpsInstances.Count;
            while (--i >= 0)
            {
                DpsInstance instance = dpsInstances[i];
                if (!instance.IsValid)
                {
                    dpsInstances.RemoveAt(i);
                    ScriptableSkill skill = instance.Source as ScriptableSkill;
                    if (skill != null && (skill.hasAnimateBuff | skill.hasColorBuff | skill.hasvisualBuff) && onSkillWithBuffChanged != null)
                    {
                        onSkillWithBuffChanged(this, skill, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// An instance equal by == to one already listed is stacked into that one instead of being
        /// added again. The buff notification with true fires on every call, including calls that
        /// only stack.
        /// </summary>
        public void ApplyDpsInstance(DpsInstance instance)
        {
            DpsInstance dpsInstance = dpsInstances.Find(x => x == instance);
            if (dpsInstance == null)
            {
                dpsInstances.Add(instance);
            }
            else
            {
                dpsInstance.Stack(instance);
            }
            ScriptableSkill skill = instance.Source as ScriptableSkill;
            if (skill != null && (skill.hasAnimateBuff | skill.hasColorBuff | skill.hasvisualBuff) && onSkillWithBuffChanged != null)
            {
                onSkillWithBuffChanged(this, skill, true);
            }
        }
        
        /// <summary>
        /// Created lazily on first access and shared by every entity. CalcStr evaluates its strings
        /// through it.
        /// </summary>
        public static ExpressionInterpreter<EntityInterpretationData> ExpressionInterpreter
        {
            get
            {
                if (expressionInterpreter == null)
                {
                    expressionInterpreter = new ExpressionInterpreter<EntityInterpretationData>();
                }

                return expressionInterpreter;
            }
        }

        /// <summary>
        /// Stunned whenever the stun statistic's full value is above zero. Subclasses may override
        /// this.
        /// </summary>
        public virtual bool IsStunned => stunStatistic.FullValue > 0;
        public bool IsCharmed => mindControlStatistic.FullValue > 0;

        #endregion

        public event OnSpawnAnotherEntity onSpawnAnotherEntity;

        #region Core Events
        public event OnEntityHit onHandleHit;
        public event OnEntityHeal onHandleHeal;
        public event OnEntityStateChanged onStateChanged;
        public event OnEntityDeadBodyStartFadeOut onStartDisappear;
        public event OnEntityEvent onCompletlyDisappear;
        public event OnEntityRandomPoolGenerated onEntityRandomPoolGenerated;
        public event Action<Entity, Player> onOwnerChanged;
        #endregion

        #region Static Core Events
        public static event OnEntityHit onAnyEntityHandleHit;
        public static event OnEntityHeal onAnyEntityHandleHeal;
        public static event OnEntityEvent onAnyEntityDie;
        public static event OnEntityEvent onAnyEntityPostInitialized;
        #endregion

        #region Skills Events
        public event OnEntityTriggered onTriggered;
        public event OnSkillWithBuffChanged onSkillWithBuffChanged;
        #endregion

        #region QuadTreeHelper
        #region private field
        private BoundingRect boundingRect = BoundingRect.Empty;
        private BoundingRect savedRect = BoundingRect.Empty;
        #endregion
        #endregion

        #region Life Stats
        public Statistic FearStatistic => fearStatistic;

        public event OnEntityLostLifeChanged onLostLifeChanged;
        /// <summary>
        /// The callback handed to HashFloat reports the value through
        /// RealtimeAnalyticsManager.SendBattleCheats with the label "LostLife". HashFloat decides
        /// when it runs.
        /// </summary>
        private readonly HashFloat hashedLostLife = new HashFloat(x =>
        {
            RealtimeAnalyticsManager.SendBattleCheats("LostLife", x);
        });

        /// <summary>
        /// For example, MaxLife 500 and LostLife 120 give Life 380, and LifeProgress is then 0.76.
        /// </summary>
        public float Life => MaxLife - LostLife;

        public float LifeProgress => Life / MaxLife;

        /// <summary>
        /// Reads go through the HashFloat. Writes are ignored during replay, where PlaybackInternal
        /// writes the hashed value directly instead.
        /// </summary>
        public float LostLife
        {
            get { return (float)hashedLostLife; }
            set
            {
                if (!GameplayManager.IsInReplay)
                {
                    // Clamped against the current MaxLife. With MaxLife 500, setting 620 stores
                    // 500 and setting -5 stores 0. onLostLifeChanged fires only when the stored
                    // value really changes.
                    float newLostLife = Mathf.Clamp(value, 0f, MaxLife);
                    float oldLostLife = hashedLostLife.Value;
                    hashedLostLife.Value = newLostLife;
                    if (oldLostLife != newLostLife && onLostLifeChanged != null)
                    {
                        onLostLifeChanged(this, newLostLife);
                    }
                }
            }
        }

        public float MaxLife => maxLifeStatistic.FullValue;
        public float LifeRegen => lifeRegenStatistic.FullValue;
        public float Armor => armorStatistic.FullValue;
        #endregion

        #region resetFunction
        /// <summary>
        /// Resets the static counter, so the next PreInitialize gives out Id 0 again.
        /// </summary>
        public static void ResetEntityIdentificator()
        {
            entityCounter = 0;
        }
        #endregion

        /// <summary>
        /// Sub ids count up per spawner: the first spawned entity gets 0 and the next gets 1. The
        /// map entry is written before listeners are told, so they can already look it up with
        /// GetSpawnedEntityBySubId.
        /// </summary>
        public void OnSpawnAnotherEntity(Entity newEntity)
        {
            int subid = uniqueEntitySpawnCounter;
            subEntityMap[subid] = newEntity;
            uniqueEntitySpawnCounter++;
            if (onSpawnAnotherEntity != null)
            {
                onSpawnAnotherEntity(newEntity, this, subid);
            }
        }

        /// <summary>
        /// Returns null for a sub id that was never handed out.
        /// </summary>
        public Entity GetSpawnedEntityBySubId(int subId)
        {
            Entity result = null;
            if (subEntityMap.TryGetValue(subId, out result))
            {
                return result;
            }
            return null;
        }
        public virtual void PreInitialize(EntityInitData initData, EntitySettings settings)
        {
            // Takes the shared counter's value and then increments it. The sub-spawn state is
            // cleared as well, so reused objects start their sub ids at 0 again.
            Id = entityCounter++;
            uniqueEntitySpawnCounter = 0;
            subEntityMap.Clear();
            this.InitData = initData;
            this.Settings = settings;

            EntityCodeName = this.InitData.entityCodeName;
            PackageName = this.InitData.packageName;
            EntityName = this.InitData.entityName;
            OriginPlayer = settings.player;
            // The Player setter also sets the team. This must run before name is built below,
            // because name includes Team. While PostInitialized is still false, no onOwnerChanged
            // event is raised.
            Player = settings.player;
            Level = settings.level;

            Rarity = initData.rarity;
            name = initData.entityCodeName + "[" + Team + "]";
            Fraction = this.InitData.fraction;

            // Created before the statistics are built, so expressions evaluated through CalcStr
            // have data to work with.
            InterpreterData = new EntityInterpretationData(this);

            InitializeEntityStats();
            // Subscribes to every statistic InitializeEntityStats registered, including any added
            // by subclass overrides. OnDestroy removes these subscriptions.
            foreach (Statistic stat in statistics.Values)
            {
                if (stat != null)
                {
                    stat.onBoostRecalculated += OnStatisticChange;
                }
            }

            IsImmuneToFear = this.InitData.isFearless;
            CanBeMindControlled = this.InitData.canBeMindControlled;
            CanBeStunned = this.InitData.canBeStunned;
            HasMagicImmunity = this.InitData.hasMagicImmunity;
            
            // Sets all three outgoing damage multipliers to neutral. Subclasses can change them
            // through their protected setters.
            HeroDmgMultiplier = 1f;
            FractionDmgMultiplier = 1f;
            CategoryDmgMultiplier = 1f;

            // The category mask has to be assigned before InitCategoryInfoProperties, because it
            // derives the Is* flags from this mask. PostInitialize then relies on IsBoss and
            // IsHero.
            entityCategories = this.InitData.entityCategories.ToCategories();

            InitCategoryInfoProperties();
        }

        public void OnBeingRegisteredToAIAnalytic()
        {
            // Turns on the analytic agent this entity carries.
            AnaAgent.Enable();
        }

        /// <summary>
        /// 第一阶段的初始化函数。
        /// </summary>
        public virtual void Init(EntityInitData initData, EntitySettings settings)
        {
            // During replay no reactor behaviours are added, so the reactor stays disabled as
            // Awake left it.
            if (!GameplayManager.IsInReplay)
            {
                SetupReactor();
            }
 
            // Registers only when the analytics singleton exists and reports itself initialized.
            if (AIAnalytic.instance != null && AIAnalytic.instance.Initialized)
            {
                AIAnalytic.instance.Register(this);
            }

            // Stamping the current time here means the first non-forced UpdateQTree afterwards
            // waits a full treeUpdateInterval.
            lastBoundingUpdateTime = Time.time;
            // Errors from building the view are logged and swallowed, so Initialized still becomes
            // true even without a working view.
            try
            {
                InitView();
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to init entity view: " + e);
            }

            Initialized = true;
        }

        /// <summary>
        /// Forces view initialization without waiting for the Init call
        /// </summary>
        public void ForceInitView()
        {
            // Takes the same view path as Init, but skips reactor setup, analytics registration
            // and the Initialized flag.
            InitView();
        }

        public virtual void SetSpawnPosition(Vector3 pos3D)
        {
            // The Position setter already runs a non-forced update, and the forced call then
            // refreshes the tree no matter the interval. Before PostInitialize the bounding
            // rectangle is still Empty, so neither call touches the tree.
            Position = pos3D;
            UpdateQTree(true);
        }
        
        public void AddBuildView(EntityBuildView view)
        {
            // Stores the build view and switches straight into build mode.
            this.EntityBuildView = view;
            EnableBuildView();
        }

        public virtual void EnableBuildView()
        {
            EntityBuildView.gameObject.SetActive(true);
            EntityBuildView.Enable();
            // Disabling this component stops Update, so boost checks pause while the build view is
            // active. DisableBuildView turns the component back on.
            enabled = false;
        }

        public virtual void DisbaleEdit()
        {
            if (EntityBuildView != null)
            {
                EntityBuildView.Disable();
            }
        }

        public virtual void EnableEdit()
        {
            if (EntityBuildView != null)
            {
                EntityBuildView.Enable();
            }
        }

        public virtual void DisableBuildView()
        {
            if (EntityBuildView != null)
            {
                EntityBuildView.gameObject.SetActive(false);
                EntityBuildView.Disable();
            }
            enabled = true;
        }

        /// <summary>
        /// Returns the live dictionary itself rather than a copy.
        /// </summary>
        public IEnumerable<KeyValuePair<BoostType, Statistic>> GetStatisitic()
        {
            return statistics;
        }

        /// <summary>
        /// 第二阶段的初始化函数。
        /// </summary>
        public void PostInitialize(EntityController controller)
        {
            // Every later call to PostInitialize replaces Skills with a new list.
            Controller = controller;

            Skills = new List<Skill>();
            // Load Skill
            for (int i = 0, max = InitData.skillsCodeNames.Count; i < max; i++)
            {
                // The index passed is the position in InitData.skillsCodeNames. If the factory
                // returns null, later skills keep that index but sit one place earlier in Skills.
                // For example, with codes A, B, C and B failing, C is created with index 2 but
                // stored at Skills[1].
                Core.InGameModels.Skills.Skill skill = SkillFactory.Instance.Create(this, InitData.skillsCodeNames[i], 1, i);

                if (skill == null)
                {
                    continue;
                }
                Skills.Add(skill);
            }
            // Only units that are neither boss nor hero get the extra skills of their fraction.
            // Their indices continue from the current count: with 2 skills loaded and 3 fraction
            // skills, they are created with 2, 3 and 4.
            if (!IsBoss && !IsHero)
            {
                var fractionInfo = PersistentSingleton<InitDataManager>.instance.FractionInfos.Find(x => x.source == Fraction);
                if (fractionInfo != null)
                {
                    int skillCount = Skills.Count;
                    int max = skillCount + fractionInfo.fractionSkillCodeNames.Count;
                    for (int i = skillCount; i < max; i++)
                    {
                        var skill = SkillFactory.Instance.Create(this, fractionInfo.fractionSkillCodeNames[i - skillCount], 1, i);

                        if (skill == null)
                        {
                            continue;
                        }
                        Skills.Add(skill);
                    }
                }
            }
            Vector3 m_position = Position;

            // The rectangle is a square of side boundingSize centred on the x/z position. At x=10,
            // z=4 with size 2, it starts at (9, 3) with width and height 2. Setting it makes
            // UpdateQTree stop returning early.
            boundingRect = new BoundingRect(m_position.x - boundingSize * .5f, m_position.z - boundingSize * .5f, boundingSize, boundingSize);
            QuadTreePosition = new Vector2(m_position.x, m_position.z);
            // The entity is inserted before PostInitializeInternal runs, so subclass code already
            // finds it in the tree.
            QuadTreeSystem.instance.QuadTree.Insert(this);
            PostInitializeInternal(controller);

            // Every unit whose player has a hero, apart from the hero itself, dies along with that
            // hero.
            if (Player.Hero != null && Player.Hero != this)
            {
                FollowAndCopyEntityDeath(Player.Hero);
            }

            UpdateQTree(false);
            
            // PostInitialized becomes true only after these handlers run, so owner changes made
            // inside a handler do not raise onOwnerChanged.
            if (onAnyEntityPostInitialized != null)
            {
                onAnyEntityPostInitialized(this);
            }

            PostInitialized = true;
        }

        /// <summary>
        /// Empty hook that lets subclasses extend the second setup stage. It runs after quadtree
        /// insertion and before hero-death linking.
        /// </summary>
        protected virtual void PostInitializeInternal(EntityController controller)
        {

        }

        /// <summary>
        /// 设置回播数据
        /// </summary>
        public virtual void SetPlaybackData(EntityRecordRawData data)
        {
            // the entity without record data should not use playback data
            if (data == null)
            {
                // Null data is rejected with an error and leaves any existing playback state as it
                // was.
                Debug.LogError("Somethings wrong, check pls");
                return;
            }

            // Passing the same data object again keeps the existing collections and their read
            // positions.
            if (data != null && playbackData != null && data == playbackData)
            {
                return;
            }

            playbackData = data;
            entityStateChangeList = new SimplifiedTimeCollection<EntityStateChangeRawInfo>(data.stateChangeList);
            entityOwnerChangeList = new SimplifiedTimeCollection<EntityOwnerChangeRawInfo>(data.ownerChangeList);
            entityLostLifeChangeList = new SimplifiedTimeCollection<EntityLostLifeChangeRawInfo>(data.lostLifeChangeList);
            randomPoolChangeList = new Dictionary<RandomPoolDataType, SimplifiedTimeCollection<RandomPoolChangeRawInfo>>();
            foreach(var wrapper in data.randomPoolChangeList)
            {
                // Dictionary.Add throws if the data lists the same pool type twice.
                randomPoolChangeList.Add(wrapper.type, new SimplifiedTimeCollection<RandomPoolChangeRawInfo>(wrapper.changeList));
            }
        }

        /// <summary>
        /// Does nothing for entities that never received playback data.
        /// </summary>
        public void Playback(float t)
        {
            if (playbackData == null)
            {
                return;
            }
            PlaybackInternal(t);
        }

        protected virtual void PlaybackInternal(float t)
        {
            // Each range covers the items recorded since the previous call up to time t: val1 is
            // the first index and val2 is how many items there are.
            Pair<int, int> stateChangeIdxRange = entityStateChangeList.GetIndexOfItemsFromLastTimeTo(t, false);
            Pair<int, int> ownerChangeIdxRange = entityOwnerChangeList.GetIndexOfItemsFromLastTimeTo(t, false);
            Pair<int, int> lostLifeChangeIdxRange = entityLostLifeChangeList.GetIndexOfItemsFromLastTimeTo(t, false);

            // A fresh dictionary is allocated on every call, with one range per recorded pool
            // type.
            Dictionary<RandomPoolDataType, Pair<int, int>> randomPoolChangeIdxRange = new Dictionary<RandomPoolDataType, Pair<int, int>>();
            foreach(var wrapper in randomPoolChangeList)
            {
                randomPoolChangeIdxRange[wrapper.Key] = wrapper.Value.GetIndexOfItemsFromLastTimeTo(t, false);
            }
            
            // Applies item i of every list in the same pass, until i passes every count. With
            // owner count 0, state count 2 and life count 3, passes 0 and 1 apply states and
            // lives, pass 2 applies only a life, and pass 3 stops. Items are matched up by index,
            // not by their timestamps.
            for (int i = 0; true; i++)
            {
                bool hasMore = false;
                
                if (i < ownerChangeIdxRange.val2)
                {
                    hasMore = true;
                    EntityOwnerChangeRawInfo entityOwnerChangeRawInfo = entityOwnerChangeList[ownerChangeIdxRange.val1 + i];
                    // A recorded non-origin owner becomes whichever of LocalPlayer and EnemyPlayer
                    // is not OriginPlayer.
                    Player enemyPlayer = Player.LocalPlayer == OriginPlayer ? Player.EnemyPlayer : Player.LocalPlayer;
                    Player = entityOwnerChangeRawInfo.isOrigin ? OriginPlayer : enemyPlayer;
                }

                if (i < stateChangeIdxRange.val2)
                {
                    hasMore = true;
                    EntityStateChangeRawInfo entityStateChangeRawInfo = entityStateChangeList[stateChangeIdxRange.val1 + i];
                    // Goes through the State setter, so OnStateChanged runs its death handling and
                    // raises its events during replay too.
                    State = (EntityState)entityStateChangeRawInfo.newState;
                }

                if (i < lostLifeChangeIdxRange.val2)
                {
                    hasMore = true;
                    EntityLostLifeChangeRawInfo entityLostLifeChangeRawInfo = entityLostLifeChangeList[lostLifeChangeIdxRange.val1 + i];
                    // Writes the hashed value directly, because the LostLife setter ignores writes
                    // in replay. No clamp is applied and onLostLifeChanged does not fire.
                    hashedLostLife.Value = entityLostLifeChangeRawInfo.lostLife;
                }

                foreach(var wrapper in randomPoolChangeIdxRange)
                {
                    if (i < wrapper.Value.val2)
                    {
                        hasMore = true;
                        RandomPool.SetPool(this, wrapper.Key, randomPoolChangeList[wrapper.Key][wrapper.Value.val1 + i].values);
                    }
                }

                if (!hasMore) break;
            }
        }

        /// <summary>
        /// Passes the generated pool values on to onEntityRandomPoolGenerated listeners.
        /// </summary>
        public void OnGeneratePoolCallBack(RandomPoolDataType dataType, int[] vals)
        {
            if (onEntityRandomPoolGenerated != null)
            {
                onEntityRandomPoolGenerated(this, dataType, vals);
            }
        }

        public Skill CreateAndAddSkill(SkillSettings skillSettings)
        {
            // The new skill's index is the current Skills count. On failure the method returns
            // null and adds nothing.
            Skill skill = SkillFactory.Instance.Create(this, skillSettings.skillCodeName, skillSettings.level, Skills.Count);

            if (skill != null)
            {
                Skills.Add(skill);
            }
            return skill;
        }

        public void AddSkill(Skill skill)
        {
            Skills.Add(skill);
        }

        /// <summary>
        /// Indexes the list directly, so an id outside the list throws.
        /// </summary>
        public Skill GetSkill(int id)
        {
            return Skills[id];
        }

        /// <summary>
        /// Returns 0 for a miss. Otherwise, per instance: look up resistance (first matching type,
        /// else 0); if dodged, keep only undodgable instances; double non-over-time damage on a
        /// crit; subtract armor from non-over-time damage, floored at 0; scale by (1 - resistance).
        /// Then apply the attacker's multipliers and amplification and this entity's reduction.
        /// Example: crit 50 with armor 20 and resistance 0.25 gives 60, an over-time hit of 10 adds
        /// 10, a 1.2 multiplier gives 84, amplification 0.1 gives 92.4, and reduction 0.5 gives
        /// 46.2.
        /// </summary>
        public float CalculateReceivedDmg(SkillOwner attacker, DamageInstance[] dmg, Skill skill, HitAttribute hitAttribute)
        {
            float result = 0;
            bool dodged = (hitAttribute & HitAttribute.Dodged) != 0;
            if ((hitAttribute & HitAttribute.Missed) == 0)
            {
                Entity entity = attacker as Entity;
                
                for (int i = 0; i < dmg.Length; i++)
                {
                    DamageInstance instance = dmg[i];
                    
                    float resistance = 0f;
                    for (int j = 0; j < InitData.resistanceInfo.Count; j++)
                    {
                        if (InitData.resistanceInfo[j].dmgType == instance.type)
                        {
                            resistance = InitData.resistanceInfo[j].value;
                            break;
                        }
                    }

                    bool undodgable = (instance.attribute & DamageAttribute.Undodgable) != 0;
                    if (!dodged || undodgable)
                    {
                        bool dot = (instance.attribute & DamageAttribute.OverTime) != 0;
                        bool crit = (hitAttribute & HitAttribute.Critical) != 0;
                        
                        float dmgValue = instance.value * (dot || !crit ? 1f : 2f);
                        if (!dot)
                        {
                            dmgValue = Mathf.Max(0f, dmgValue - Armor);
                        }

                        result += dmgValue * (1 - resistance);
                    }
                }

                // Multipliers and amplification apply only when the attacker is an Entity. Other
                // SkillOwner kinds skip straight to this entity's reduction.
                if (entity != null)
                {
                    result *= entity.HeroDmgMultiplier * entity.FractionDmgMultiplier * entity.CategoryDmgMultiplier;
                    result += result * entity.DamageAmplification;
                }

                result -= result * DamageReduction;
            }

            // Totals driven negative, for example by a resistance or reduction above 1, come out
            // as 0.
            return Mathf.Max(0f, result);
        }

        /// <summary>
        /// Splits and calculate string
        /// </summary>
        public float CalcStr(string str, int splitId = -1)
        {
            // Null or empty input gives 0 without calling the interpreter.
            if (str.IsNullOrEmpty())
            {
                return 0;
            }
            // A non-negative splitId picks one piece of a ';'-separated string. For "10;20;30",
            // splitId 1 evaluates "20", while splitId 3 logs an error and returns 0.
            if (splitId > -1)
            {
                string[] strs = str.Split(';');
                if (strs.Length <= splitId)
                {
                    Debug.LogError("Missing split level " + splitId + " in " + str);
                    return 0;
                }
                str = strs[splitId];
            }
            float result = ExpressionInterpreter.Calculate(str, InterpreterData);
            return result;
        }

        /// <summary>
        /// 重置aicontroller
        /// </summary>
        public virtual void ReInitController()
        {
            // Re-initializes the AI only when both the AI and movement controllers are on this
            // object; otherwise it does nothing.
            var ai = GetComponent<EntityAIController>();
            var mcontroller = GetComponent<Core.InGameControllers.EntityController>();
            if (ai != null && mcontroller != null)
            {
                ai.Initialize(mcontroller);
            }
        }

        #region EventCall
        public void CallHandleHitEvent(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float totalDmg, HitAttribute hitAttribute, Skill skill)
        {
            // Starts the four-second window read by IsBeingAttacked.
            lastBeingAttackedTime = Time.time;

            if (onHandleHit != null)
            {
                // The instance event fires first, then the static one. LastHitter is updated only
                // after both, so handlers still see the previous hitter.
                onHandleHit(attacker, victim, dmg, totalDmg, skill, hitAttribute);
            }

            if (onAnyEntityHandleHit != null)
            {
                onAnyEntityHandleHit(attacker, victim, dmg, totalDmg, skill, hitAttribute);
            }

            LastHitter = attacker;
            LastSkillHitter = skill;
        }

        public void CallHandleHealEvent(SkillOwner skillOwner, Entity skillTarget, float amount, Skill skill)
        {
            // The instance listeners are called before the static listeners.
            if (onHandleHeal != null)
            {
                onHandleHeal(skillOwner, skillTarget, amount, skill);
            }

            if (onAnyEntityHandleHeal != null)
            {
                onAnyEntityHandleHeal(skillOwner, skillTarget, amount, skill);
            }
        }
        #endregion

        #region Boost Related
        public virtual void AddEntityBoost(EntityBoost boost)
        {
            Statistic stat = null;

            // A boost whose type has no registered statistic is dropped with a warning.
            if (!statistics.TryGetValue(boost.type, out stat))
            {
                Debug.LogWarning("Unable to add boost of type " + boost.type + " because stat is not registered");
                return;
            }

            ScriptableSkill skill = boost.Skill as ScriptableSkill;
            // Boosts from skills with any buff flag are tracked and announced before the statistic
            // receives the boost.
            if (skill != null && (skill.hasAnimateBuff | skill.hasColorBuff | skill.hasvisualBuff))
            {
                boostsWithBuff.Add(boost);
                if (onSkillWithBuffChanged != null)
                {
                    onSkillWithBuffChanged(this, skill, true);
                }
            }

            stat.AddBoost(boost);
        }

        public virtual void RemoveEntityBoost(EntityBoost boost)
        {
            // Null is ignored quietly, while unregistered types log a warning.
            if(boost == null)
            {
                return;
            }
            Statistic stat = null;

            if (!statistics.TryGetValue(boost.type, out stat))
            {
                Debug.LogWarning("Unable to remove boost of type " + boost.type + " because stat is not registered");
                return;
            }

            // Marking the boost as deactivated at negative infinity makes the pruning in
            // OnStatisticChange treat it as expired the next time a statistic value changes.
            boost.DeactivationTime = float.NegativeInfinity;
            stat.RemoveBoost(boost);
        }
        #endregion

        #region EntityController related

        public virtual void SetVictoryState(bool victory)
        {
            if (victory)
            {
                // The state change runs first. StopAllCoroutines then also cancels a running
                // Dissappear, and the reactor is switched off.
                State = EntityState.Victory;
            }
            else
            {
                State = EntityState.Stay;
            }

            StopAllCoroutines();
            if (reactor != null)
            {
                reactor.enabled = false;
            }
        }

        public void ForceDissappear()
        {
            // Raises only the final disappear event. There are no Dissappear delays and
            // boostsWithBuff is not cleared.
            if (onCompletlyDisappear != null)
            {
                onCompletlyDisappear(this);
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Listens to event if given entity dies or disappears, then kill this entity as well.
        /// Used for summons
        /// </summary>
        /// <param name="entity">Triggering entity</param>
        public void FollowAndCopyEntityDeath(Entity entity)
        {
            // Unsubscribing first means repeated calls leave exactly one handler on the followed
            // entity.
            entity.onStateChanged -= OnFollowedEntityDeath;
            entity.onStateChanged += OnFollowedEntityDeath;
        }
        #endregion

        #region Quad tree helper
        public virtual void UpdateQTree(bool force = false)
        {
            // Logs an error and returns if the quadtree system is not there yet.
            if (QuadTreeSystem.instance == null)
            {
                Debug.LogError("Use quadtree before initialize system, in object "+name);
                return;
            }

            // Empty means the entity has not been placed in the tree by PostInitialize, so there
            // is nothing to update.
            if (boundingRect == BoundingRect.Empty)
            {
                return;
            }

            if (lastBoundingUpdateTime + treeUpdateInterval < Time.time || force)
            {
                // The tree uses the transform's x and z, re-centring the square bounding rectangle
                // there.
                QuadTreePosition = new Vector2(Trans.position.x, Trans.position.z);
                lastBoundingUpdateTime = Time.time;
                boundingRect = new BoundingRect(
                    QuadTreePosition.x - boundingSize * .5f, QuadTreePosition.y - boundingSize * .5f,
                    boundingSize, boundingSize);

                QuadTreeSystem.instance.QuadTree.UpdateItem(this);
            }
        }

        /// <summary>
        /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
        /// added or reset. At runtime this clears lost life directly without an event, restores the
        /// timestamps, empties the damage-over-time list, and returns to Stay through the State
        /// setter. It also re-enables movement and controller updates, resets every statistic's
        /// boosts and inserts the entity into the quadtree again.
        /// </summary>
        public virtual void Reset()
        {
            if (showLog)
            {
                Debug.Log(EntityName + ": reset");
            }
            StopAllCoroutines();

            hashedLostLife.Value = 0;

            lastBoundingUpdateTime = -100000;
            lastBeingAttackedTime = -100000;

            dpsInstances.Clear();
            State = EntityState.Stay;
            enabledMovement = true;
            Controller.IsUpdating = true;

            foreach (Statistic stat in statistics.Values)
            {
                stat.ResetBoost();
            }

            QuadTreeSystem.instance.QuadTree.Insert(this);
        }
        #endregion

        public override string ToString()
        {
            // Produces the same "name[team]" pattern PreInitialize uses for the GameObject name,
            // but with EntityName instead of the code name.
            return string.Format("{0}[{1}]", EntityName, Team);
        }
        
        /// <summary>
        /// Green shows Radius, yellow shows the quadtree rectangle size, and red shows
        /// marginBoundingSize.
        /// </summary>
        public virtual void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, Radius);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(transform.position, new Vector3(boundingSize, .1f, boundingSize));

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position, new Vector3(marginBoundingSize.x, .1f, marginBoundingSize.y));
        }

        #region Trap functions
        public virtual void Sleep()
        {
            // While sleeping, Invincible is true and CanAttack is false.
            IsSleeping = true;
        }

        public virtual void WakeUp()
        {
            IsSleeping = false;
        }

        public void InitTrap(bool isArmed)
        {
            // Sets the armed flag directly; Arm always sets it to true.
            IsArmed = isArmed;
        }

        public void Arm()
        {
            IsArmed = true;
        }
        
        public virtual void Trigger(List<Entity> targetList)
        {
            // The entity is disarmed through OnBeingTriggered before onTriggered listeners are
            // told.
            OnBeingTriggered(targetList);
            if (onTriggered != null)
            {
                onTriggered(this, targetList);
            }
        }
        #endregion

        public void SetDefendSettingsInstanceId(int id)
        {
            // Stores the id returned by DefendSettingsInstanceId.
            defendSettingsInstanceId = id;
        }

        internal void OnStopPlayback()
        {
            if (playbackData == null)
            {
                return;
            }

            // Jumps to the last recorded state whatever time playback had reached. An empty list
            // leaves State unchanged.
            var lastStateChange = entityStateChangeList.LastInCollection;
            if (lastStateChange != null)
            {
                State = (EntityState)lastStateChange.newState;
            }
        }
        
        #region Unity call back
        protected virtual void Awake()
        {
            // Caches the transform before anything reads Position. The reactor is switched off,
            // including its awake-enable flag, so it stays idle until SetupReactor.
            Trans = transform;
            reactor = GetComponent<Reactor>();
            if (reactor != null)
            {
                reactor.awakeEnabled = false;
                reactor.enabled = false;
            }
        }
        #endregion

        protected void InitView()
        {
            // Subclasses choose the view through InitViewInternal, and the chosen view is then
            // initialized with this entity.
            InitViewInternal();
            EntityView.Initialize(this);
        }

        protected virtual void InitViewInternal()
        {
            EntityView = EntityViewInitializator();
        }

        protected virtual EntityView EntityViewInitializator()
        {
            // By default a new EntityView component is added to this GameObject.
            return gameObject.AddComponent<EntityView>();
        }

        protected virtual void Update()
        {
            // Checks boosts on every statistic once per frame. This stops while the component is
            // disabled by EnableBuildView.
            foreach (Statistic stat in statistics.Values)
            {
                stat.BoostCheck();
            }
        }
        
        protected virtual void InitCategoryInfoProperties()
        {
            // Each flag is read from the category mask assigned in PreInitialize, so this has to
            // run after that assignment.
            IsBuilding = EntityCategoryHelper.HasCategory(this, EntityCategory.Building);
            IsMainBase = EntityCategoryHelper.HasCategory(this, EntityCategory.Base);
            IsObstacle = EntityCategoryHelper.HasCategory(this, EntityCategory.Wall);

            IsRanged = EntityCategoryHelper.HasCategory(this, EntityCategory.Ranged);
            IsFlying = EntityCategoryHelper.HasCategory(this, EntityCategory.AirUnit);
            IsMelee = EntityCategoryHelper.HasCategory(this, EntityCategory.Melee);
            IsTrap = EntityCategoryHelper.HasCategory(this, EntityCategory.Traps);

            IsBoss = EntityCategoryHelper.HasCategory(this, EntityCategory.Boss);
            IsHero = EntityCategoryHelper.HasCategory(this, EntityCategory.Hero);
            IsDragon = EntityCategoryHelper.HasCategory(this, EntityCategory.Dragon);
        }
        
        protected IEnumerator PostInitAfterFrameCoroutine()
        {
            // Waits until the end of the current frame, then does a non-forced tree refresh and
            // the post-init work.
            yield return new WaitForEndOfFrame();
            UpdateQTree();
            PostInitAfterFrame();
        }

        /// <summary>
        /// Raises the same static event and sets the same flag as the end of PostInitialize.
        /// </summary>
        protected virtual void PostInitAfterFrame()
        {
            if (onAnyEntityPostInitialized != null)
            {
                onAnyEntityPostInitialized(this);
            }

            PostInitialized = true;
        }
        
        protected virtual void InitializeEntityStats()
        {
            // Base values come from per-level data indexed by Level - 1, so level 1 reads the
            // first entry.
            maxLifeStatistic = new Statistic(InitData.life.At(Level - 1, 0f));
            statistics[BoostType.Life] = maxLifeStatistic;
            // Runs after the life statistic exists, so the setter's clamp uses the new MaxLife.
            LostLife = 0f;

            lifeRegenStatistic = new Statistic(InitData.lifeRegen.At(Level - 1, 0f));
            statistics[BoostType.LifeRegen] = lifeRegenStatistic;
            
            armorStatistic = new Statistic(InitData.armor.At(Level - 1, 0f));
            statistics[BoostType.Armor] = armorStatistic;

            // Every status statistic starts at 0, so IsStunned, IsInFear and the like are false
            // until a boost raises them. Registering a type here is what lets AddEntityBoost
            // accept it.
            damageReductionStatistic = new Statistic(0f);
            statistics[BoostType.DamageReduction] = damageReductionStatistic;

            damageAmplificationStatistic = new Statistic(0f);
            statistics[BoostType.DamageAmplification] = damageAmplificationStatistic;

            stunStatistic = new Statistic(0f);
            statistics[BoostType.Stunned] = stunStatistic;

            fearStatistic = new Statistic(0f);
            statistics[BoostType.Fear] = fearStatistic;

            mindControlStatistic = new Statistic(0f);
            statistics[BoostType.MindControl] = mindControlStatistic;

            magicBarierStatistic = new Statistic(0f);
            statistics[BoostType.MagicBarier] = magicBarierStatistic;

            freezeStatistic = new Statistic(0f);
            statistics[BoostType.Freeze] = freezeStatistic;

            bleedStatistic = new Statistic(0f);
            statistics[BoostType.Bleeding] = bleedStatistic;

            poisonStatistic = new Statistic(0f);
            statistics[BoostType.Poison] = poisonStatistic;

            burnStatistic = new Statistic(0f);
            statistics[BoostType.Burn] = burnStatistic;
        }

        protected virtual void OnDestroy()
        {
            if (statistics != null)
            {
                // Removes the subscriptions PreInitialize made on each statistic.
                foreach (Statistic stat in statistics.Values)
                {
                    if (stat != null)
                    {
                        stat.onBoostRecalculated -= OnStatisticChange;
                    }
                }
            }
        }

        protected virtual void OnStatisticChange(Statistic stat, float old, float current)
        {
            // Prunes only when a value actually changed. It walks backwards and drops every
            // tracked buff boost whose DeactivationTime lies before now. For example, a boost
            // ending at 12.0 is removed on a change at 12.5, and listeners get a false
            // notification.
            if (current != old)
            {
                for (int i = boostsWithBuff.Count - 1; i >= 0; i--)
                {
                    EntityBoost boost = boostsWithBuff[i];
                    if (boost.DeactivationTime < Time.time)
                    {
                        boostsWithBuff.RemoveAt(i);
                        if (onSkillWithBuffChanged != null)
                        {
                            onSkillWithBuffChanged(this, boost.Skill as ScriptableSkill, false);
                        }
                    }
                }
            }
        }

        protected virtual void OnStateChanged(EntityState oldState, EntityState current)
        {
            // Dead removes the entity from the quadtree. Traps stop there; other units also start
            // Dissappear if their GameObject is active, raise the static death event and log to
            // analytics.
            if (current == EntityState.Dead)
            {
                QuadTreeSystem.instance.QuadTree.Remove(this);
                if (!IsTrap)
                {
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine(Dissappear());
                    }
                    if (onAnyEntityDie != null)
                    {
                        onAnyEntityDie(this);
                    }
                    AnaAgent.DirectLog("Dead");
                }
            }

            // Raised for every state change. It runs before the State setter records
            // LastStateChange, so handlers read the previous change time.
            if (onStateChanged != null)
            {
                onStateChanged(this, oldState, current);
            }
        }
        
        /// <summary>
        /// Added for extension
        /// </summary>
        /// <param name="targetList"></param>
        protected virtual void OnBeingTriggered(List<Entity> targetList)
        {
            // Disarms the trap; subclasses extend this and run before onTriggered fires.
            IsArmed = false;
        }
        
        private void SetupReactor()
        {
            if (reactor != null)
            {
                // The AI manager supplies the reactable. The reactor stays disabled while one
                // component per listed behaviour type is added, and is enabled only after all are
                // attached.
                var reactable = PersistentSingleton<AIManager>.instance.GetReactable(this);

                reactor.reactable = reactable;
                reactor.enabled = false;
                foreach (Type type in reactable.Behaviours)
                {
                    gameObject.AddComponent(type);
                }
                reactor.enabled = true;
            }
        }

        private IEnumerator Dissappear()
        {
            // With no GameplayManager the disappear completes at once, with no waiting.
            if (DestroyableSingleton<GameplayManager>.instance == null)
            {
                boostsWithBuff.Clear();
                if (onCompletlyDisappear != null)
                {
                    onCompletlyDisappear(this);
                }
                yield break;
            }
            
            float deathDuration = EntityView.AnimSettings.deathDuration;
            // In replay the death wait is shortened by twice playbackFreq. A 1.5-second death at
            // frequency 0.2 waits 1.1 seconds, and a result of 0 or less skips the wait.
            float deathAnimationduration = GameplayManager.IsInReplay ?
                deathDuration - DestroyableSingleton<GameplayManager>.instance.Playbacker.playbackFreq * 2f : deathDuration;

            if (deathAnimationduration > 0)
            {
                yield return new WaitForSeconds(deathAnimationduration);
            }

            if (EntityView.VfxSettings.deadBodyFadeOutDelay > 0)
            {
                yield return new WaitForSeconds(EntityView.VfxSettings.deadBodyFadeOutDelay);
            }

            float deadBodyFadeOutDuration = EntityView.VfxSettings.deadBodyFadeOutTime;
            // The fade-out time is shortened the same way in replay, and listeners receive this
            // adjusted duration.
            float fadeOutDuration = GameplayManager.IsInReplay && DestroyableSingleton<GameplayManager>.instance.Playbacker != null
                ? deadBodyFadeOutDuration - DestroyableSingleton<GameplayManager>.instance.Playbacker.playbackFreq * 2 
                : deadBodyFadeOutDuration;
            if (onStartDisappear != null)
            {
                onStartDisappear(this, fadeOutDuration);
            }

            if (fadeOutDuration > 0)
            {
                yield return new WaitForSeconds(fadeOutDuration);
            }

            // Buff tracking is cleared before the final event, so listeners see an empty list.
            boostsWithBuff.Clear();
            if (onCompletlyDisappear != null)
            {
                onCompletlyDisappear(this);
            }
        }

        private void OnFollowedEntityDeath(Entity target, EntityState before, EntityState after)
        {
            // Reacts only to the change into Dead. It unsubscribes at once, then maxes out its own
            // lost life if it is still alive. It never sets State itself, and during replay the
            // LostLife write is ignored.
            if (before != EntityState.Dead && after == EntityState.Dead)
            {
                target.onStateChanged -= OnFollowedEntityDeath;
                
                if (State != EntityState.Dead)
                {
                    LostLife = MaxLife;
                }
            }
        }

        public IEnumerable<Skill> GetSkills()
        {
            // Returns the live Skills list, not a copy.
            return Skills;
        }
        
        #region Public Field
        public Team Team => currentTeam;

        public SkillOwnerType OwnerType { get { return SkillOwnerType.Entity; } }

        public Player Player
        {
            get { return player; }
            // The team follows the new owner. The owner-changed event fires only after
            // post-initialization, so the owner set in PreInitialize is never announced.
            set
            {
                if (value != player)
                {
                    player = value;
                    currentTeam = value.Team;
                    if (onOwnerChanged != null && PostInitialized)
                    {
                        onOwnerChanged(this, player);
                    }
                }
            }
        }

        public Transform Trans { get; private set; }

        /// <summary>
        /// Comes from the view's renderer settings, so it needs a view.
        /// </summary>
        public Transform RotationRoot => EntityView.RendSettings.rotationRoot;

        public string CodeName { get { return EntityCodeName; } }

        public SkillOwner LastHitter { get; private set; }
        public Skill LastSkillHitter { get; private set; }

        public EntityState State
        {
            get { return state; }
            set
            {
                // Only a real change calls OnStateChanged and then stamps LastStateChange.
                if (state != value)
                {
                    EntityState oldState = state;
                    state = value;
                    OnStateChanged(oldState, state);
                    LastStateChange = Time.time;
                }
            }
        }

        public virtual Vector3 Position
        {
            get
            {
                // A missing transform is logged before it is dereferenced.
                if (Trans == null)
                {
                    Debug.LogError("Trans is null for entity: " + EntityName + ", of object: " + gameObject.name);
                }
                return Trans.position;
            }
            set
            {
                // Moving the entity also runs a non-forced quadtree refresh, which the update
                // interval may skip.
                Trans.position = value;
                UpdateQTree(false);
            }
        }

        public Player OriginPlayer { get; private set; }
        public string EntityCodeName { get; private set; }
        public string EntityName { get; set; }
        public List<Skill> Skills { get; private set; }

        public float Radius
        {
            get { return radius; }
            private set { radius = value; }
        }

        public GenericAnimator AnimController => EntityView.AnimSettings.animator;

        public EntityInitData InitData { get; set; }
        public EntitySettings Settings { get; set; }

        /// <summary>
        /// Dead, invincible and main-base units can never be targeted; spell targeting also
        /// excludes units with magic immunity.
        /// </summary>
        public bool IsTargetable => State != EntityState.Dead && !Invincible && !IsMainBase;
        public bool IsTargetableBySpell => IsTargetable && !HasMagicImmunity;

        public bool Invincible
        {
            // True while the manual flag is set, while sleeping, or during the spawn window. The
            // setter changes only the manual flag.
            get { return invincible || IsSleeping || Time.time - spawnTime <= spawnInvincibleTime; }
            set { invincible = value; }
        }

        public bool IsAlive => !(State == EntityState.Dead);

        /// <summary>
        /// The first skill in Skills, or null when there are none.
        /// </summary>
        public virtual Skill BasicSkill => Skills.Count == 0 ? null : Skills[0];

        public EntityController Controller { get; private set; }
        public float OnOffMeshLinkProgress { get; set; }

        public Vector3 SpawnUnitPosition => SpawnUnitTrans.position;

        /// <summary>
        /// Tries the view's spawn transform first, then the build view skin's, then the entity's
        /// own transform.
        /// </summary>
        public Transform SpawnUnitTrans
        {
            get
            {
                if (EntityView != null)
                {
                    return EntityView.RendSettings.spawnUnitTrans;
                }
                if (EntityBuildView != null)
                {
                    return EntityBuildView.EntitySkin.rendererSettings.spawnUnitTrans;
                }
                return Trans;
            }
        }

        public Transform ShootTargetTransform
        {
            get
            {
                // Falls back to the entity transform when there is no view, no renderer settings
                // or no shoot target.
                if (EntityView == null || EntityView.RendSettings == null)
                {
                    return Trans;
                }
                return EntityView.RendSettings.shootTarget ?? Trans;
            }
        }

        public Vector3 ShootTargetPos => ShootTargetTransform.position;

        public Vector2 QuadTreePosition { get; private set; }

        public BoundingRect BoundingRectangle => boundingRect;

        public BoundingRect SavedInQTreeRect
        {
            get { return savedRect; }
            set { savedRect = value; }
        }

        public int Id { get; private set; }
        public int DefendSettingsInstanceId => defendSettingsInstanceId;

        public EntityView EntityView { get; protected set; }
        public EntityBuildView EntityBuildView { get; protected set; }

        public EntityCategory EntityCategories => entityCategories;
        public EntityCategory PrioritizedTargetCategories => prioritizedTargetCategories;
        public EntityCategory AttackTargetCategories => attackTargetCategories;

        public EntityInterpretationData InterpreterData { get; set; }
        public int Level { get; private set; }
        public string PackageName { get; private set; }
        public bool Initialized { get; private set; }
        public bool PostInitialized { get; private set; }

        /// <summary>
        /// True for four seconds after the last recorded hit: a hit at t=10 keeps it true up to
        /// just before t=14.
        /// </summary>
        public bool IsBeingAttacked => lastBeingAttackedTime + 4f > Time.time;
        public bool IsInFear => fearStatistic.FullValue > 0;
        public bool IsBleeding => bleedStatistic.FullValue > 0;
        public float DamageReduction => damageReductionStatistic.FullValue;
        public float DamageAmplification => damageAmplificationStatistic.FullValue;
        public bool CanBeStunned { get; private set; }
        public Skill PoisonSourceSkill => poisonStatistic.LastBoostSkillSource;

        public bool IsHero { get; private set; }
        public bool IsBuilding { get; private set; }
        public bool IsMainBase { get; private set; }
        /// <summary>
        /// All three are set to 1 in PreInitialize and read from the attacker in
        /// CalculateReceivedDmg.
        /// </summary>
        public virtual float HeroDmgMultiplier { get; protected set; }
        public virtual float FractionDmgMultiplier { get; protected set; }
        public virtual float CategoryDmgMultiplier { get; protected set; }
        public bool IsSleeping { get; private set; }
        public bool IsObstacle { get; private set; }
        public bool IsBoss { get; private set; }
        public bool IsImmuneToFear { get; private set; }
        public bool HasMagicImmunity { get; private set; }
        public bool IsDragon { get; private set; }
        public bool IsArmed { get; private set; }
        public float LastStateChange { get; private set; }
        public bool IsMelee { get; private set; }
        public bool IsRanged { get; private set; }
        public bool IsFlying { get; private set; }
        public bool IsTrap { get; private set; }

        public bool EnabledMovement
        {
            get { return enabledMovement; }
            set
            {
                // The setter only writes the field when the value changes, and raises nothing.
                if (enabledMovement != value)
                {
                    enabledMovement = value;
                }
            }
        }

        /// <summary>
        /// Buildings, traps and stunned units cannot move. Stun also blocks rotation, and fear,
        /// sleep, stun or EnabledAttack set to false block attacking.
        /// </summary>
        public virtual bool CanMove => !IsBuilding && !IsTrap && !IsStunned;
        public virtual bool CanRotate => !IsStunned;
        public virtual bool CanAttack => EnabledAttack && !IsInFear && !IsSleeping && !IsStunned;

        public bool EnabledAttack
        {
            get { return enabledAttack; }
            set
            {
                if (enabledAttack != value)
                {
                    enabledAttack = value;
                }
            }
        }

        public Rarity Rarity { get; private set; }
        public virtual Vector2 FlockVector { get; set; }

        /// <summary>
        /// Path endpoints and direction depend on Team; West moves along +x and every other team
        /// along -x.
        /// </summary>
        public Vector3 MapEndPoint => MainInGamePath.MapEndPoint(Team);
        public Vector3 MapStartPoint => MainInGamePath.MapStartPoint(Team);
        public Vector3 DefaultMoveDirection => Team == Team.West ? Vector3.right : Vector3.left;

        public EntityFraction Fraction { get; private set; }
        public bool CanBeMindControlled { get; private set; }
        #endregion
    }
}
