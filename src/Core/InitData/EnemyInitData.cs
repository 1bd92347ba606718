/*
 * Serializable entity definitions form a class chain: EntityInitData at the root, then
 * AttackerInitData, MoverInitData, and HeroInitData and BossInitData below it, with DragonInitData
 * under BossInitData. Each level adds fields, a copy constructor chained through base(toCopy), and
 * may override ClassType or the power hooks. CalculateEntityPower adds CalcDefencePower to
 * CalcAttackPower for a 1-based level. Movers also add move speed, and attackers estimate damage
 * over a lifetime scaled by range, skill area and critical pool. Records for fractions,
 * categories, dragon levels, arenas, arena chest pools and campaigns sit alongside.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities.DamageModificationSystem;
using Core.Enums;
using Core.Models;
using Newtonsoft.Json;
using InGameModels;
using InGameModels.Entity.Additionals;
using UnityEngine;
using ISerializationCallbackReceiver = UnityEngine.ISerializationCallbackReceiver;

namespace Core.InitData
{
    /// <summary>
    /// Базовый атакующий.
    /// </summary>
    [Serializable]
	public class AttackerInitData : EntityInitData
	{
        [Header("Attacker data")]
        public float rangeAngle = 360;

        public float visibilityRange;

        public float minRange;

        public List<EntityCategory> attackTargetCategories;

        public List<EntityCategory> prioritizedTargetCategories;

        public bool hasStrongEntityHate;

        public List<EntityToEntityDmgMultiplier> entityToEntityDmgMultipliers;

        public List<EntityToCategoryDmgMultiplier> entityToCategoryDmgMultiplier;
        
        public Core.Enums.DamageType attackDamageType;

        /// <summary>
        /// Each pool entry pairs a count with a val. CalcAttackPower weights every val in
        /// criticalPool by its count.
        /// </summary>
        public List<RandomDefPoolField> criticalPool = new List<RandomDefPoolField>();
        public List<RandomDefPoolField> missPool = new List<RandomDefPoolField>();
        public List<RandomDefPoolField> stunPool = new List<RandomDefPoolField>();

        /// <summary>
        /// CalcAttackPower reads only the first entry, so an attacker must define at least one
        /// attack before its power is computed.
        /// </summary>
        public List<AttackInitData> attackAvailables = new List<AttackInitData>();

        public AttackerInitData() : base() { }

        /// <summary>
        /// Runs the entity copy first, then builds new lists for categories and damage multipliers
        /// and passes the four pools through DeepClone.
        /// </summary>
        public AttackerInitData(AttackerInitData toCopy) : base(toCopy)
        {
            this.rangeAngle = toCopy.rangeAngle;
            this.visibilityRange = toCopy.visibilityRange;
            this.minRange = toCopy.minRange;
            // Only this list accepts a null source, which becomes an empty list. The new List
            // calls below throw ArgumentNullException if their source is null.
            this.attackTargetCategories = new List<EntityCategory>(toCopy.attackTargetCategories ?? new List<EntityCategory>());
            this.prioritizedTargetCategories = new List<EntityCategory>(toCopy.prioritizedTargetCategories);
            this.entityToEntityDmgMultipliers = new List<EntityToEntityDmgMultiplier>(toCopy.entityToEntityDmgMultipliers);
            this.entityToCategoryDmgMultiplier = new List<EntityToCategoryDmgMultiplier>(toCopy.entityToCategoryDmgMultiplier);
            this.criticalPool = toCopy.criticalPool.DeepClone();
            this.missPool = toCopy.missPool.DeepClone();
            this.stunPool = toCopy.stunPool.DeepClone();
            this.attackAvailables = toCopy.attackAvailables.DeepClone();
            this.attackDamageType = toCopy.attackDamageType;
        }
        
        public override Core.Enums.EntityClassType ClassType { get { return Core.Enums.EntityClassType.Attacker; } }

        /// <summary>
        /// Adds estimated damage over lifeTime to the base result, which is 0 for EntityInitData.
        /// Example at level 1: attack 10 and speed 2 give a period of 0.5 and 20 damage per second.
        /// Range 10 gives a Lerp factor of 2, no skills give an area factor of 1 and no critical
        /// pool gives 0, so 60 seconds add 20*60*2*1*1 = 2400.
        /// </summary>
        protected override float CalcAttackPower(int level, float lifeTime = 60)
        {
            // It is used only for the skill lookup below.
            InitDataManager initDataManager = InitDataManager.FindInstance();
            float result = base.CalcAttackPower(level, lifeTime);
            var attackInitData          = attackAvailables[0];
            float atackDmg              = attackInitData.attack.At(level - 1);
            float atackSpeed            = attackInitData.attackSpeed.At(level - 1, 1e-06f);
            // A speed of 0 or below gives an infinite period instead of a division result.
            float period                = atackSpeed > 0f ? 1f / atackSpeed : float.PositiveInfinity;
            // An entity counts as a trap if its code name contains "Trap" or it has no repeating
            // attack. A trap is scored on a single hit instead of per-second damage.
            var isTrap                  = entityCodeName.Contains("Trap") || period == float.PositiveInfinity;
            // For non-traps, dividing by the period equals damage times attacks per second.
            float trueDmgPerSecond      = isTrap ? atackDmg : atackDmg / period; 

            // The critical bonus is the count-weighted mean of val, capped at 10. For example,
            // entries (count 3, val 0.5) and (count 1, val 1.5) give (1.5+1.5)/4 = 0.75.
            float criticalPercent = 0;
            if (!criticalPool.IsNullOrEmpty())
            {
                int weight = 0;
                foreach (var rdp in criticalPool)
                {
                    criticalPercent += rdp.count * rdp.val;
                    weight += rdp.count;
                }
                // If the counts sum to zero or less, the bonus is 0 instead of a division by zero.
                if (weight > 0)
                    criticalPercent /=weight;
                else
                    criticalPercent = 0;
                if (criticalPercent > 10)
                    criticalPercent = 10f;
            }

            // Starts at 1. The first skill's ExplosionRange replaces it when above 1, and each
            // skill past the first adds 1. For example, range "2.5" with three skills gives 2.5 +
            // 2 = 4.5.
            float areaFactor = 1f;
            if (skillsCodeNames.Count > 0)
            {
                // A failed skill lookup or parse is logged, and areaFactor keeps whatever value it
                // had reached, so a power value is still returned.
                try
                {
                    SkillInitData skillData = initDataManager.GetSkillData(skillsCodeNames[0], true);
                    string range;
                    if (skillData.TryGetScriptableVal(SkillInputType.ExplosionRange, 0, out range))
                    {
                        // float.Parse follows the current culture. A string that culture cannot
                        // read throws and is caught below.
                        var r = float.Parse(range);
                        areaFactor = r > 1 ? r : 1f;
                    }

                    // This runs even without an ExplosionRange value, so extra skills always widen
                    // the factor.
                    areaFactor += skillsCodeNames.Count - 1;
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }

            // Range scales the result from 1 at range 0 to 3 at range 20. Mathf.Lerp clamps its t,
            // so ranges past 20 stay at 3.
            float uniticCorr = Mathf.Lerp(1, 3, attackInitData.range.At(level - 1)/20f);
            // Traps count one hit instead of lifeTime seconds. The critical mean adds on as a
            // fraction, so 0.75 multiplies by 1.75.
            result += trueDmgPerSecond * (isTrap ? 1 : lifeTime) * uniticCorr * areaFactor * (1 + criticalPercent);
            return result;
        }
    }

    [Serializable]
    public class BossInitData : MoverInitData
	{
        [Header("Boss data")]
        public List<float> moveRangeFromBase = new List<float>();

        public BossInitData() : base() { }

        /// <summary>
        /// moveRangeFromBase is assigned by reference, so the copy and its source share one list.
        /// </summary>
        public BossInitData(BossInitData toCopy) : base(toCopy)
        {
            this.moveRangeFromBase = toCopy.moveRangeFromBase;
        }
    }

    /// <summary>
    /// Такой же юнит, как атакующий, только способен перемещаться по карте.
    /// Способен помимо этого бить в любой момент времени вполне нормально.
    /// И он не тупит в стенку.
    /// </summary>
    [Serializable]
	public class MoverInitData : AttackerInitData
	{
        public float berserkHpThreshold;

        public float berserkBonusDamageProcent;

        public bool canBePushed;

        public bool hasGhostForm;

        [Header("Mover data")]
        public List<float> moveSpeed = new List<float>();

        public List<RandomDefPoolField> dodgePool = new List<RandomDefPoolField>();

        public MoverInitData() : base() { }

        /// <summary>
        /// moveSpeed is shared with the source list by reference, while dodgePool goes through
        /// DeepClone.
        /// </summary>
        public MoverInitData(MoverInitData toCopy) : base(toCopy)
        {
            this.moveSpeed = toCopy.moveSpeed;
            this.dodgePool = toCopy.dodgePool.DeepClone();
            this.berserkHpThreshold = toCopy.berserkHpThreshold;
            this.berserkBonusDamageProcent = toCopy.berserkBonusDamageProcent;
            this.canBePushed = toCopy.canBePushed;
            this.hasGhostForm = toCopy.hasGhostForm;
        }

        public override Core.Enums.EntityClassType ClassType { get { return Core.Enums.EntityClassType.Mover; } }        

        /// <summary>
        /// Adds the level's move speed to the attacker's defence plus attack total.
        /// </summary>
        public override float CalculateEntityPower(int level, float lifeTime = 60)
        {
            float result = base.CalculateEntityPower(level, lifeTime);
            result += moveSpeed.At(level - 1);
            return result;
        }
    }

    /// <summary>
    /// Такой же юнит, как атакующий, только способен перемещаться по карте.
    /// Способен помимо этого бить в любой момент времени вполне нормально.
    /// И он не тупит в стенку.
    /// </summary>
    [Serializable]
	public class HeroInitData : MoverInitData
	{
        [Header("Hero data")]
        public float dmgMultiplierForUnitsOfSameFraction;
        public HeroInitData() : base() { }

        public HeroInitData(HeroInitData toCopy) : base(toCopy)
        {
            this.dmgMultiplierForUnitsOfSameFraction = toCopy.dmgMultiplierForUnitsOfSameFraction;
        }
    }

    [Serializable]
	public class DragonInitData : BossInitData
	{
        public Core.Enums.DragonCategory dragonCategory;

        public int stage;

        public DragonInitData() : base() { }

        /// <summary>
        /// Adds only category and stage. Everything else comes through the boss, mover, attacker
        /// and entity copies.
        /// </summary>
        public DragonInitData(DragonInitData toCopy) : base(toCopy)
        {
            this.dragonCategory = toCopy.dragonCategory;
            this.stage = toCopy.stage;
        }
    }

	[Serializable]
	public class DragonLevelInitData
	{
		public int stage;
		public float trainingInterval;
		public float feedInterval;
		public float happinessInterval;
		public int maxTrainingPoints;
		public int maxFeedPoints;
		public int maxHappinessPoints;
		public float trainingPointsLosePerSecond;
		public float feedPointsLosePerSecond;
		public float happinessPointsLosePerSecond;

		public int gemsForTraining;
		public int gemsForFeed;
		public int gemsForHappiness;
	}

	/// <summary>
	/// Информация о фракциях. Содержит модификаторы нанесения урона.
	/// </summary>
	[Serializable]
	public class EntityFractionInfo
	{
        /// <summary>
        /// Filled from the enum name in the constructor and left out of JSON.
        /// </summary>
        [HideInInspector]
        [JsonIgnore]
        public string Name;
        [HideInInspector]
        public Core.Enums.EntityFraction source;


        public List<FractionToFractionDmgMultiplier> dmgMultipliers;

	    public List<string> fractionSkillCodeNames;

	    /// <summary>
	    /// No parameterless constructor exists, so every instance gets its Name and source from the
	    /// enum passed in.
	    /// </summary>
	    public EntityFractionInfo(Core.Enums.EntityFraction sd)
	    {
	        this.Name = sd.ToString();
            this.source = sd;
        }
	}

    /// <summary>
    /// Информация о категориях. Содержит коэфициенты ненависти.
    /// </summary>
    [Serializable]
    public class EntityCategoryInfo
    {
        [HideInInspector]
        public string Name;
        [HideInInspector]
        public Core.Enums.EntityCategory source;


        public float hateValue;

        /// <summary>
        /// Name is derived from the enum name, and hateValue is stored exactly as given.
        /// </summary>
        public EntityCategoryInfo(Core.Enums.EntityCategory sd, float hv)
        {
            this.Name = sd.ToString();
            this.source = sd;
            this.hateValue = hv;
        }
    }

    /// <summary>
    /// Базовый юнит.
    /// </summary>
    [Serializable]
    public class EntityInitData
    {
        [Header("Entity data")]
        public string entityName;


        public string entityCodeName;

        public string packageName;

        public bool usesEnemySkin;

        public bool canBeMindControlled;

        public bool canBeStunned;

        public bool isFearless;



        public bool hasMagicImmunity;

        public string entityDescription;

        public List<string> skinNames = new List<string>();

        public Core.Enums.EntityFraction fraction;

        public Core.Enums.Rarity rarity;

        public List<Core.Enums.EntityCategory> entityCategories;

        public List<float> life = new List<float>();

        public List<float> lifeRegen = new List<float>();

        public List<float> armor = new List<float>();

        public List<ResistanceInfo> resistanceInfo = new List<ResistanceInfo>();

        public EntityInitData()
        {
        }

        /// <summary>
        /// Copies only the names, stat lists, skills, rarity, categories and resistances.
        /// packageName, the flags, skins, fraction, description and globalBonuses keep their
        /// initial values. life, lifeRegen and armor are shared by reference, while the other three
        /// lists are rebuilt and must not be null.
        /// </summary>
        public EntityInitData(EntityInitData toCopy)
        {
            this.entityName = toCopy.entityName;
            this.entityCodeName = toCopy.entityCodeName;

            this.life = toCopy.life;
            this.lifeRegen = toCopy.lifeRegen;
            this.armor = toCopy.armor;
           
            this.skillsCodeNames = new List<string>(toCopy.skillsCodeNames);

            this.rarity = toCopy.rarity;
            this.entityCategories = new List<EntityCategory>(toCopy.entityCategories);
            this.resistanceInfo = new List<ResistanceInfo>(toCopy.resistanceInfo);
        }
        
        public virtual EntityClassType ClassType { get { return Core.Enums.EntityClassType.Entity; } }

        /// <summary>
        /// CalcAttackPower looks up the first entry for explosion range, and the number of entries
        /// adds to the area factor.
        /// </summary>
        public List<string> skillsCodeNames = new List<string>();

        /// <summary>
        /// One bonus list per level, read by GetGlobalBonus.
        /// </summary>
        public List<GlobalBonusList> globalBonuses = new List<GlobalBonusList>();

        /// <summary>
        /// Defence is computed before attack, both through virtual hooks, so a subclass changes the
        /// total by overriding either hook or this method.
        /// </summary>
        public virtual float CalculateEntityPower(int level, float lifeTime = 60)
        {
            float result = CalcDefencePower(level, lifeTime);
            float atk = CalcAttackPower(level, lifeTime);
            result += atk;
            return result;
        }

        /// <summary>
        /// Unlike the power methods, this passes level unchanged rather than level - 1. A null list
        /// or a bonus type not found in it both give 0.
        /// </summary>
        public float GetGlobalBonus(GlobalBonusType globalBonusType, int level)
        {
            var globalBonusList = globalBonuses.At(level);
            if (globalBonusList == null)
                return 0;
            return globalBonusList.GetBonus(globalBonusType);
        }

        protected virtual float CalcDefencePower(int level, float lifeTime = 60)
		{
			// Regeneration counts per minute of lifeTime. For example, life 100, regen 2 and
			// lifeTime 120 give 100 + 2*120/60 = 104, before armor is added.
			float result = life.At(level - 1) + lifeRegen.At(level - 1) * lifeTime / 60;
			result += armor.At(level - 1);
			return result;
		}
        /// <summary>
        /// Plain entities contribute no attack, so their power is defence alone.
        /// </summary>
        protected virtual float CalcAttackPower(int level, float lifeTime = 60){
            return 0;
        }
        
    }

	[Serializable]
	public class ArenaInitData
	{
		public string arenaCodeName;
		public string mapRegionName;
		public int level;
		public List<string> chestCodeNames = new List<string>();
		public List<RandomPoolArenaData> defaultRadomPool = new List<RandomPoolArenaData>();
		public int minTrophies;
        public string starPointsChestCodeName;

	    public int clanDonateCardRequestAmount;
	    public int clanDonateCardDonationAmountPerDay;
	    public int clanDonateCardDonationAmountPerRequest;
	    public int clanDonateCardRequestTime;
	    public int clanDonateCardDonateTime;
	    public float clanDonateCardDonatedXp;
	    public int clanDonateCardRequestActiveTime;

        public string firstPromotionReward;

        /// <summary>
        /// Always records the chest name. A nonzero count also adds a pool entry whose data is that
        /// name's index, so the third chest added gets data 2. A zero count still stores the name,
        /// which keeps later indices aligned with chestCodeNames.
        /// </summary>
        public void AddChestDrop(string chestCodeName, int count)
		{
			chestCodeNames.Add(chestCodeName);
			if (count == 0)
				return;
			defaultRadomPool.Add( new RandomPoolArenaData{count = count, data = chestCodeNames.Count-1});
		}

	}

	/// <summary>
	/// When built by AddChestDrop, data is an index into the arena's chestCodeNames.
	/// </summary>
	[Serializable]
	public class RandomPoolArenaData
	{
		public int count;
		public int data;
	}

	[Serializable]
	public class CampaignInitData
	{
		public int stage;
		public string levelName;
		public string levelCodeName;
		public string mapRegion;
		public int arenaLevel;
		public GameSetup setupData;
		public string attackOrDefendSettingsName;
		public float battleTimeLimit;
		public float goldToEarn;
		public float expToEarn;
		public float gemsToEarn;
		public List<string> bossSkillCards;
		public string bossCodeName;
		public List<string> cardsToEarn = new List<string>();
		public List<int> cardsToEarnCounts = new List<int>();


		/// <summary>
		/// Always Common whatever the campaign data holds, and left out of JSON.
		/// </summary>
		[JsonIgnore]
		public Rarity ChestRarity {
			get{ return Rarity.Common; }
		}
    }

}
