/*
 * Attacker-role player that owns one hero, regenerates mana over time and tracks gold and
 * experience. Init must run first: it stores settings, creates the hero, sets mana from the level
 * config plus hero bonuses, applies inventory, starts a coroutine that adds the hero's spell bonus
 * once the hero is initialised, and loads gold and experience. InitEntitiesInternal then adds the
 * configured skills to the hero and, outside Defend mode, places a portal. Skill costs come out of
 * mana when a cast is registered, and Update adds regen about every 0.05 seconds. Units created
 * through CreateUnits are placed near a point and given global stat boosts.
 */
namespace Core.InGameModels
{
    using Core.Enums;
    using Core.Factory;
    using Core.InitData;
    using Core.Settings;
    using Core.InGameModels.Skills;
    using Core.InGameModels.Statistics;
    using Core.Delegates;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class PlayerAttacker : Player
    {
        #region Private fields
        /// <summary>
        /// Stays null unless InitEntitiesInternal runs with a hero id set.
        /// </summary>
        private List<Skill> spellCards;
        /// <summary>
        /// Starts at 0, so the first regen step in Update covers all time since Time.time started.
        /// </summary>
        private float lastUpdateManaTime;
        #endregion

        #region Events
        /// <summary>
        /// Called when [mana changd after using skill].
        /// </summary>
        public event Action<Player, float> onManaChangdAfterUsingSkill;

        /// <summary>
        /// Called when [mana regen changed].
        /// </summary>
        public event Action<Player, float> onManaRegenChanged;

        /// <summary>
        /// Called when [exp changed].
        /// </summary>
        public event OnIntValueChanged onExpChanged;

        /// <summary>
        /// Called when [gold changed].
        /// </summary>
        public event OnIntValueChanged onGoldChanged;

        /// <summary>
        /// Called when [spell card count changed].
        /// </summary>
        public event Action<Skill, int> onSpellCardCountChanged;
        #endregion

        #region Abstract properties implementation
        public override List<Skill> SpellCards { get { return spellCards; } }

        public override Hero Hero { get { return hero; }}
        #endregion

        #region Properties
        private int exp;
        private int gold;
        private Hero hero;

        private float manaRegen;
        /// <summary>
        /// Minimum gap in seconds between regen steps in Update.
        /// </summary>
        protected const float manaRegenInterval = 0.05f;

        /// <summary>
        /// Assigned in Init. Level, InitEntitiesInternal, CreateEntities and LoadDBData all read it
        /// without a null check.
        /// </summary>
        public PlayerAttackSettings Settings { get; set; }
        /// <summary>
        /// Gets the role.
        /// </summary>
        /// <value>The role.</value>
        public override PlayerRole Role { get { return PlayerRole.Attack; } }

        public float ManaRegen
        {
            get
            {
                return manaRegen;
            }
            set
            {
                var prevManaRegen = manaRegen;
                manaRegen = value;
                // The regen event fires only in a live battle, not while a replay plays back.
                if (onManaRegenChanged != null && prevManaRegen != manaRegen && DestroyableSingleton<GameplayManager>.instance.PlayMode == PlayMode.PvP)
                {
                    onManaRegenChanged(this, value);
                }
            }
        }

        /// <summary>
        /// The four factors are read only when CreateUnits builds a unit, so changing them later
        /// does not affect units that already exist.
        /// </summary>
        public float GlobalUnitsSpeedFactor { get; set; }
        public float GlobalUnitsLifeFactor { get; set; }
        public float GlobalUnitsDmgFactor { get; set; }
        public float GlobalUnitsCriticalFactor { get; set; }

        /// <summary>
        /// Gets or sets the exp.
        /// </summary>
        /// <value>The exp.</value>
        public int Exp
        {
            get { return exp; }
            // Handlers receive the previous value and then the new one.
            set
            {
                if (value != exp)
                {
                    var prevValue = exp;
                    exp = value;
                    if (onExpChanged != null && prevValue != exp)
                    {
                        onExpChanged(prevValue, exp);
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the gold.
        /// </summary>
        /// <value>The gold.</value>
        public int Gold
        {
            get { return gold; }
            // Only this class and subclasses can set gold, so outside code changes it only through
            // methods they provide.
            protected set
            {
                if (value != gold)
                {
                    var prevValue = gold;
                    gold = value;
                    if (onGoldChanged != null && prevValue != gold)
                    {
                        onGoldChanged(prevValue, gold);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public int Level { get { return Settings.playerLevel; } }

        public bool HasAnyNonHealSkills
        {
            get
            {
                if (Hero == null || Hero.Skills == null)
                {
                    return false;
                }
                // True when the hero has a player-usable skill with a Damage or EntityId
                // scriptable value.
                return Hero.Skills.Any(x => x.IsUsableByPlayer && (x.HasScriptableValue(SkillInputType.Damage) || x.HasScriptableValue(SkillInputType.EntityId)));
            }
        }

        public float SpellDamagePercBonus { get; set; }
        #endregion


        #region Gameplay logic
        /// <summary>
        /// Order matters: CreateEntities makes the hero that CalcMana reads. The finish-game
        /// subscription is removed again in OnGameFinished.
        /// </summary>
        public void Init(PlayerAttackSettings settings)
        {
            PlayerName = settings.playerName;
            Team = settings.team;
            Settings = settings;

            CreateEntities();
            CalcMana();
            LoadHeroInventory();
            LoadBonusesFromHero();
            LoadDBData();

            DestroyableSingleton<GameplayManager>.instance.onFinishGame += OnGameFinished;
        }

        protected override void OnSkillRegistedToCastInternal(Skill skill, Vector3? pos)
        {
            // Cost is cast to int, so a cost of 2.7 deducts 2.
            RemoveMana((int)skill.UsageCost);
        }

        /// <summary>
        /// Settings are created only on first request, but the player link is set again on every
        /// call.
        /// </summary>
        public EntitySettings GetEntitySettings(EntityInstance entity)
        {
            if (entity.Settings == null)
            {
                entity.Settings = GetEntitySettings(entity.CodeName);
            }
            entity.Settings.player = this;

            return entity.Settings;
        }

        public override EntitySettings GetEntitySettings(string entityCodeName, bool isMainBase = false, bool isDragon = false)
        {
            // Gives level 1 for every code name; the flags are not read.
            return new EntitySettings() { level = 1, player = this };
        }

        /// <summary>
        /// Each unit is placed near the forced position, else near the hero, else near this
        /// player's transform. With randomizeOffset false the spot is exact, apart from navmesh
        /// snapping. While CreateEntities builds the hero, the hero field is still null, so the
        /// hero is placed exactly at the transform.
        /// </summary>
        public override List<T> CreateUnits<T>(string entityCodeName, EntitySettings entitySettings, int count = 1, Vector2? forceSpawnPos2D = null, float? forceSpawnRot = null, bool randomizeOffset = true)
        {
            var list = base.CreateUnits<T>(entityCodeName, entitySettings, count, forceSpawnPos2D, forceSpawnRot, randomizeOffset);
            // The base list can be shorter than count when creations fail, so both bounds are
            // checked.
            for (var i = 0; i < count && i < list.Count; i++)
            {
                if (forceSpawnPos2D != null)
                {
                    SetEntityPosNear(list[i], forceSpawnPos2D.Value, !randomizeOffset);
                }
                else if (Hero != null)
                {
                    SetEntityPosNear(list[i], Hero.Position.ToVec2XZ(), !randomizeOffset);
                }
                else
                {
                    SetEntityPosNear(list[i], transform.position.ToVec2XZ(), !randomizeOffset);
                }
                UpdateGlobalFactorsForEntity(list[i]);
            }
            return list;
        }

        public override List<Skill> CalcSkillsToUse(bool getCards, bool getHeroSpecial)
        {
            var result = new List<Skill>();
            if (Hero == null || Hero.Skills == null)
            {
                return result;
            }

            foreach (var skill in Hero.Skills)
            {
                // Example: with getCards true and getHeroSpecial false, only usable non-Special
                // skills are returned.
                if (skill.IsUsableByPlayer && (skill.Category == SkillCategory.Special && getHeroSpecial || skill.Category!=SkillCategory.Special && getCards))
                {
                    result.Add(skill);
                }
            }


            return result;
        }

        /// <summary>
        /// Checks run in order: hero alive and not in victory, skill not null, enough mana, no
        /// cooldown left. A cost equal to the current mana passes; for example, cost 5 with mana 5
        /// is allowed.
        /// </summary>
        public override bool CanUseSkill(Skill skill)
        {
            if (Hero == null || Hero.State == EntityState.Dead || Hero.State == EntityState.Victory)
            {
                return false;
            }

            if (skill == null)
            {
                Debug.LogError("Input skill is null");
                return false;
            }

            if (skill.UsageCost > Mana)
            {
                return false;
            }
            if (skill.CooldownLeft > 0f)
            {
                return false;
            }

            return true;
        }
        public override Attacker DirectControllAttacker
        {
            get { return Hero; }
        }

        protected override void OnSkillCastedInternal(Skill skill, bool result)
        {
            if (result)
            {
                RemoveMana((int)skill.UsageCost);
            }

        }

        private void OnCardUsedInternal(Skill skill, bool result)
        {
            if (result)
            {
                RemoveMana((int)skill.UsageCost);
            }
        }

        /// <summary>
        ///     Adds the mana.
        /// </summary>
        /// <param name="count">The count.</param>
        public void AddMana(float count, bool regen = false)
        {
            // The setter clamps the result, so at full mana nothing changes and no event is
            // raised. Regen ticks pass regen = true so they do not raise the after-skill event.
            var prevMana = Mana;
            Mana += count;
            if (!regen && onManaChangdAfterUsingSkill != null && Mana != prevMana)
            {
                onManaChangdAfterUsingSkill(this, Mana);
            }
        }

        /// <summary>
        ///     Removes the mana.
        /// </summary>
        /// <param name="count">The count.</param>
        public void RemoveMana(float count, bool regen = false)
        {
            // Clamped at zero, so removing more than the current mana leaves 0.
            var prevMana = Mana;
            Mana -= count;
            if (!regen && onManaChangdAfterUsingSkill != null && Mana != prevMana)
            {
                onManaChangdAfterUsingSkill(this, Mana);
            }
        }

        /// <summary>
        /// Base initialisation runs first, so entities are initialised and paused before skills are
        /// added. When a hero id is set, a hero must already exist. Skills the hero fails to create
        /// are left out of spellCards.
        /// </summary>
        protected override void InitEntitiesInternal()
        {
            base.InitEntitiesInternal();
            if (Settings.heroId.IsNotNullOrEmpty())
            {
                spellCards = new List<Skill>();

                foreach (var skillSetting in Settings.skillSettings)
                {
                    var skill = Hero.CreateAndAddSkill(skillSetting);
                    if (skill == null)
                    {
                        continue;
                    }
                    spellCards.Add(skill);
                }
            }
            if (DestroyableSingleton<GameplayManager>.instance != null && DestroyableSingleton<GameplayManager>.instance.GameSetup.gameMode != GameMode.Defend)
            {
                if (DestroyableSingleton<GameplayManager>.instance.portalPrefab != null)
                {
                    // Spawned only when a GameplayManager exists, the mode is not Defend and a
                    // portal prefab is assigned; AdjustPositionAndWatch then receives the hero.
                    var tp = Instantiate(DestroyableSingleton<GameplayManager>.instance.portalPrefab);
                    tp.AdjustPositionAndWatch(hero);
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so this runs at most once per subscription. Every living entity
        /// enters victory state with true when destructionProgress is 0.5 or more: 0.5 gives true
        /// and 0.49 gives false.
        /// </summary>
        private void OnGameFinished(float destructionProgress)
        {
            if (DestroyableSingleton<GameplayManager>.instance)
                DestroyableSingleton<GameplayManager>.instance.onFinishGame -= OnGameFinished;

            foreach (Entity e in Entities)
            {
                if (e != null && e.State != EntityState.Dead)
                    e.SetVictoryState(destructionProgress >= 0.5f);
            }
        }
        #endregion

        #region Private logic
        private void CalcMana()
        {
            // Without a hero, MaxMana stays at its default, so mana stays at 0.
            if (Hero == null)
            {
                return;
            }
            // Max mana is the level config value plus the hero's mana bonus, and the player starts
            // at full mana. Regen adds in the same way.
            var manaConfig = InitDataManager.instance.GetPlayerLevelConfig(Level);
            MaxMana = manaConfig.mana + Hero.InitData.GetGlobalBonus(GlobalBonusType.Mana, Hero.Level);
            Mana = MaxMana;
            ManaRegen = manaConfig.manaRegen + Hero.InitData.GetGlobalBonus(GlobalBonusType.ManaRegen, Hero.Level);
        }

        private void LoadDBData()
        {
            // Without a user, gold and experience start at zero.
            if (Settings.GetUser() == null)
            {
                Gold = 0;
                Exp = 0;
            }
            else
            {
                Gold = Settings.GetUser().Gold;
                Exp = Settings.GetUser().Experience;
            }
        }

        private void Update()
        {
            // Regen is proportional to the time elapsed since the last step. Example: ManaRegen 2,
            // last step at 1.00 and now 1.06 gives +0.12.
            if (lastUpdateManaTime + manaRegenInterval < Time.time)
            {
                AddMana(ManaRegen * (Time.time - lastUpdateManaTime), true);
                lastUpdateManaTime = Time.time;
            }
        }

        #region Create logic
        private void CreateEntities()
        {
            // Replaces any previous list. The entity settings from Settings are bound to this
            // player before the hero is built.
            Entities = new List<Entity>();
            foreach (var entity in Settings.entitySettings)
            {
                entity.player = this;
            }

            if (Settings.heroId.IsNotNullOrEmpty())
            {
                // Built with randomizeOffset false, so the hero spawns exactly at the spawn point
                // CreateUnits picks.
                hero = CreateUnits<Hero>(Settings.heroId, GetEntitySettings(Settings.heroId), 1, null, null,false)[0];
            }
        }

        private void LoadHeroInventory()
        {
            InventorySupport.SetInventoryBonusForPlayerAttacker(Settings.heroInventory, this);
        }

        private void LoadBonusesFromHero()
        {
            StartCoroutine(LoadBonusesFromHeroCoroutine());
        }

        /// <summary>
        /// Polls once a second until the hero exists and reports Initialized, then adds its bonus a
        /// single time.
        /// </summary>
        private IEnumerator LoadBonusesFromHeroCoroutine()
        {
            var wait = new WaitForSeconds(1f);
            while (Hero == null || !Hero.Initialized)
            {
                yield return wait;
            }
            SpellDamagePercBonus += Hero.SpellDamagePercBonus;
        }

        /// <summary>
        /// Only Mover units are boosted. Each boost is the factor times the unit's current stat,
        /// with infinite duration and the hero as source; for example, factor 0.2 with
        /// BaseMoveSpeed 5 adds 1.
        /// </summary>
        private void UpdateGlobalFactorsForEntity(Entity entity)
        {
            var mover = entity as Mover;
            if (mover == null)
            {
                return;
            }

            // Factors with a magnitude of 1e-5 or less count as zero and add no boost.
            if (Mathf.Abs(GlobalUnitsSpeedFactor) > 0.00001f)
            {
                mover.AddEntityBoost(
                    new EntityBoost(GlobalUnitsSpeedFactor * mover.BaseMoveSpeed, true, BoostType.MSpeed, float.PositiveInfinity, Hero, null, "GlobalUnitsSpeedFactor", "GlobalUnitsSpeedFactor".GetHashCode()));
            }
            if (Mathf.Abs(GlobalUnitsLifeFactor) > 0.00001f)
            {
                mover.AddEntityBoost(
                    new EntityBoost(GlobalUnitsLifeFactor * mover.MaxLife, true, BoostType.Life, float.PositiveInfinity, Hero, null, "GlobalUnitsLifeFactor", "GlobalUnitsLifeFactor".GetHashCode()));
            }
            if (Mathf.Abs(GlobalUnitsDmgFactor) > 0.00001f)
            {
                mover.AddEntityBoost(
                    new EntityBoost(GlobalUnitsDmgFactor * mover.Attack, true, BoostType.Attack, float.PositiveInfinity, Hero, null, "GlobalUnitsDmgFactor", "GlobalUnitsDmgFactor".GetHashCode()));
            }
            if (Mathf.Abs(GlobalUnitsCriticalFactor) > 0.00001f)
            {
                // The critical factor is passed as it is, not multiplied by a base stat.
                mover.ChangeCriticChance(GlobalUnitsCriticalFactor);
            }
        }

        #endregion
        #endregion
    }
}
