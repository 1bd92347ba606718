/*
 * Holds an attacking player's loadout: hero, inventory, per-entity and per-skill settings, level
 * and deck id, plus a user that exists only at runtime. The entity and skill lists are the
 * serialized data. The dictionaries keyed by code name are caches that the property getters
 * rebuild when their size no longer matches the list. CalcDeckPower reads skill, unit and
 * player-level data from InitDataManager, turns the skills into an estimated power over a battle,
 * and then adds the hero's power.
 */
using Core.Enums;
using Core.InGameModels.Skills;
using Core.InitData;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System;
using Core;
using System.Linq;
using Object = System.Object;
using UnityEngine;

namespace Core.Settings
{
    [Serializable]
    public class PlayerAttackSettings
    {
        [HideInInspector]
        public string playerName;

        [HideInInspector]
        public Team team;

        [StringSelection(StringSelectionType.HeroCodeName)]
        public string heroId;

        /// <summary>
        /// Held only in memory and excluded from serialization, so a deserialized instance returns
        /// null from GetUser until SetUser is called.
        /// </summary>
        [NonSerialized]
        private User user;

        public HeroInventory heroInventory = new HeroInventory();

        public List<EntitySettings> entitySettings = new List<EntitySettings>();

        /// <summary>
        /// Cache keyed by entityCodeName and rebuilt from entitySettings; when two entries share a
        /// code name, the later one is kept.
        /// </summary>
        private Dictionary<string, EntitySettings> entitySettingsDict;

        public Dictionary<string, EntitySettings> EntitySettingsDict
        {
            get
            {
                // Rebuilds only when the counts differ, which covers lists filled after
                // construction. An edit that keeps the count, such as swapping one entry for
                // another, needs an explicit RefreshEntitySettingsDict call.
                if (this.entitySettingsDict.Count != this.entitySettings.Count)
                    this.RefreshEntitySettingsDict();
                return this.entitySettingsDict;
            }
            private set => this.entitySettingsDict = value;
        }

        public PlayerAttackSettings()
        {
            // Field initializers have already created the empty lists here, so both caches start
            // as empty dictionaries rather than null, which the Count checks in the getters rely
            // on.
            this.RefreshEntitySettingsDict();
            this.RefreshSkillSettingsDict();
        }

        public List<SkillSettings> skillSettings = new List<SkillSettings>();

        private Dictionary<string, SkillSettings> skillSettingsDict;

        public Dictionary<string, SkillSettings> SkillSettingsDict
        {
            get
            {
                if (this.skillSettingsDict.Count != this.skillSettings.Count)
                    this.RefreshSkillSettingsDict();
                return this.skillSettingsDict;
            }
            private set => this.skillSettingsDict = value;
        }

        public int AttackDeckId { get; set; }

        public int playerLevel = 1;

        public void RefreshEntitySettingsDict()
        {
            this.entitySettingsDict = new Dictionary<string, EntitySettings>();
            if (entitySettings == null)
                return;
            foreach (var entitySetting in this.entitySettings)
            {
                this.entitySettingsDict[entitySetting.entityCodeName] = entitySetting;
            }
        }

        public void RefreshSkillSettingsDict()
        {
            this.skillSettingsDict = new Dictionary<string, SkillSettings>();
            if (skillSettings == null)
                return;
            foreach (var skillSetting in this.skillSettings)
            {
                this.skillSettingsDict[skillSetting.skillCodeName] = skillSetting;
            }
        }

        public SkillSettings TryGetSkillSettingsOrDefault(string codeName)
        {
            SkillSettings skillSetting;
            if (!SkillSettingsDict.TryGetValue(codeName, out skillSetting))
                skillSetting = new SkillSettings() { skillCodeName = codeName, level = 1 };
            return skillSetting;
        }
        
        public double CalcDeckPower(float battleTime)
        {
            var manager = InitDataManager.FindInstance();
            var playerLevelConfig = manager.GetPlayerLevelConfig(playerLevel);

            double totalSkillsPower = 0;
            float manaCost = 0;
            foreach (var skillSetting in skillSettings)
            {
                SkillInitData skillData = manager.GetSkillData(skillSetting.skillCodeName);
                // A skill with no data is skipped, yet it still counts in skillSettings.Count,
                // which divides the averages below.
                if (skillData == null)
                {
                    Debug.LogError("skillData == null, skillCodeName=" + skillSetting.skillCodeName);
                    continue;
                }

                // Only the first entry of usageCost is taken as the skill's mana cost.
                manaCost += skillData.usageCost[0];

                //считаем скиллы отдельно
                if (skillData.category != SkillCategory.Summon)
                {
                    float skillDmgPerCast = Skill.EsitmateSkillDmgPerCast(skillData);
                    totalSkillsPower += skillDmgPerCast;
                    continue;
                }

                // Script values are indexed from zero while skill levels start at 1, hence level -
                // 1.
                var entityCodeName = skillData.GetScriptableVal(SkillInputType.EntityId, skillSetting.level - 1);
                int entityCount = int.Parse(skillData.GetScriptableVal(SkillInputType.EntityCount, skillSetting.level - 1));
                var entityData = manager.GetUnitData(entityCodeName);
                
                // Summoned units are rated over a fixed 60 seconds, not battleTime, and then
                // multiplied by how many the skill spawns.
                float entityPower = entityData.CalculateEntityPower(skillSetting.level, 60);
                totalSkillsPower += entityPower * entityCount;
            }

            // Converts the per-skill sum into power over the battle, with casts = manaRegen /
            // avgCost * battleTime + mana / avgCost. Example: costs 4 and 6 give avgCost 5; with
            // manaRegen 1, mana 10 and battleTime 60, that is 12 + 2 = 14 casts; powers 100 and
            // 200 average 150, giving 2100. When the total cost is zero, the raw sum is kept.
            if (manaCost > 0 && skillSettings.Count > 0)
            {
                var avgManaCost = manaCost/skillSettings.Count;
                var avgManaRegen = playerLevelConfig.manaRegen/avgManaCost;
                var avgDmgPerCast = totalSkillsPower / skillSettings.Count;

                var totalCasts = avgManaRegen*battleTime + playerLevelConfig.mana/avgManaCost;
                totalSkillsPower = avgDmgPerCast * totalCasts;
            }

            //add hero
            EntityInitData heroData = manager.GetUnitData(heroId);
            // The hero is rated at level 1 over the whole battle, and its power is counted twice.
            float heroPower = heroData.CalculateEntityPower(1, battleTime)*2;
            return totalSkillsPower + heroPower;
        }
        
        public User GetUser()
        {
            return user;
        }

        public void SetUser(User user)
        {
            this.user = user;
        }
    }
}
