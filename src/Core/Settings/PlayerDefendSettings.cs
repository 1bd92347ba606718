/*
 * Describes a defending player's setup. Placed units, growables, guardian skills and level are
 * serialized, while boss, dragon, user, name, team and replay chest skins exist only at runtime.
 * CalcDeckPower estimates strength by rating each placed unit, then the dragon or else the boss,
 * then the average guardian skill once per spawn wave, using data from InitDataManager. SetUser
 * and LoadPartOfSettingsFromCampaignInitData fill the runtime parts, and ToJson writes the
 * serialized parts.
 */
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InitData;
using Newtonsoft.Json;
using System.Collections.Generic;
using KeyEnum = Core.Enums.SkillInputType;
using System;
using Core;
using Object = System.Object;
using UnityEngine;

namespace Core.Settings
{
    [Serializable]
    public class PlayerDefendSettings
    {
        /// <summary>
        /// Fields marked this way stay out of both Unity and JSON serialization, so they must be
        /// set again after loading.
        /// </summary>
        [NonSerialized] [JsonIgnore] [HideInInspector]
        public string playerName;

        [NonSerialized] [JsonIgnore] [HideInInspector]
        public Team team;

        public List<EntityInstance> entities = new List<EntityInstance>();

        public List<BuildableEnvironmentInstance> growables = new List<BuildableEnvironmentInstance>();

        [NonSerialized] [JsonIgnore] [HideInInspector]
        public BossInstance boss;

        [NonSerialized] [JsonIgnore] [HideInInspector]
        public UserDragon dragon;


        [NonSerialized] [JsonIgnore] [HideInInspector]
        private User user;

        public List<string> guardianSkillCodeNames = new List<string>();

        /// <summary>
        /// Excluded from ToJson output.
        /// </summary>
        [JsonIgnore] public int DefendDeckId { get; set; }

        /// <summary>
        /// Kept in step with the user by SetUser; unlike the user itself, it is serialized.
        /// </summary>
        public int userLevel = 1;

        [NonSerialized] [JsonIgnore] [HideInInspector]
        public List<string> fakeChestSkinsFromReplay;

        /// <param name="battleTime">сколько секунд длится бой (можно взять из enemy.battleSettings.duration)</param>
        public double CalcDeckPower(float battleTime)
        {
            var manager = InitDataManager.FindInstance();

            double result = 0;

            //count = unit count
            var count = -1;
            // count starts at -1 and is raised first, so it holds the zero-based index of the
            // current entity for the log message.
            foreach (var entity in entities)
            {
                // An entity whose lookup or rating throws is logged and left out of the total, so
                // one bad code name does not stop the rest.
                try
                {
                    count++;
                    var entityInitData = manager.GetUnitData(entity.CodeName);
                    // Every placed unit is rated at level 1 over a fixed 60 seconds, whatever
                    // battleTime is.
                    float entityPower = entityInitData.CalculateEntityPower(1, 60);

                    result += entityPower;
                }
                catch (Exception e)
                {
                    Debug.LogError($"Unable to calc deck power of defense for {entity.CodeName}  id in spawn queue: {count}\n{e}");
                }
            }

            // A dragon takes precedence, and the boss counts only when no dragon is set. Dragon
            // data falls back to GetDragonUnitDataAlternative when the unit lookup returns null.
            if (dragon != null)
            {
                var dragonData = manager.GetUnitData(dragon.codeName); 
                if(dragonData == null)
                    dragonData = manager.GetDragonUnitDataAlternative(dragon.codeName);

                float entityPower = dragonData.CalculateEntityPower(1, 60);
                result += entityPower;
            }
            else if (boss != null)
            {
                var bossData = manager.GetUnitData(boss.CodeName);

                float entityPower = bossData.CalculateEntityPower(1, 60);
                result += entityPower;
            }

            // Without guardian skills, the unit total is the result.
            if (guardianSkillCodeNames.Count == 0) 
                return result;
            
            float avgSkillDmg = 0;
            foreach (var skillCodeName in guardianSkillCodeNames)
            {
                var skillInitData = manager.GetSkillData(skillCodeName);

                float skillPower = CalcSkillDataDeckPower(1, skillInitData);
                avgSkillDmg += skillPower;
            }

            avgSkillDmg = avgSkillDmg / guardianSkillCodeNames.Count;
            // Guardian skills add their average power once per spawn wave over the battle.
            // Example: skill powers 30 and 50 average 40; battleTime 120 with a 30-second wave
            // cooldown gives 4 waves, adding 160.
            result += avgSkillDmg*(battleTime/manager.GameSettings.defenceSpawnWavesCooldown);

            return result;
        }

        /// <summary>
        /// Rates one skill at a level as spawned-unit power (unit power over 60 seconds times spawn
        /// count) plus the estimated damage per cast.
        /// </summary>
        private static float CalcSkillDataDeckPower(int level, SkillInitData skillData)
        {
            var skillUsagePower = 0f;
            // The spawn term is added once for every pair of an EntityId input and an EntityCount
            // input. A skill with one of each adds it once, and a skill lacking either adds none.
            foreach (var input in skillData.skillInputs)
            {
                if (input.type == KeyEnum.EntityId)
                {
                    foreach (var input1 in skillData.skillInputs)
                    {
                        if (input1.type == KeyEnum.EntityCount)
                        {
                            var targetCodeName = skillData.GetScriptableVal(KeyEnum.EntityId, level-1);
                            var targetData = PersistentSingleton<InitDataManager>.instance.GetUnitData(targetCodeName);
                            var spawnCount = int.Parse(skillData.GetScriptableVal(KeyEnum.EntityCount, level-1));
                            var spawnCooldown = skillData.coolDown.At(level-1, float.PositiveInfinity);

                            skillUsagePower += targetData.CalculateEntityPower(level, 60) * spawnCount;
                        }
                    }
                }
            }

            skillUsagePower += Skill.EsitmateSkillDmgPerCast(skillData);

            return skillUsagePower;
        }

        public User GetUser()
        {
            return user;
        }

        public void SetUser(User user)
        {
            this.user = user;
            // user must not be null; its Level is copied into the serialized userLevel.
            this.userLevel = user.Level;
        }

        public string ToJson()
        {
            // The excluded members are left out, so the JSON carries just entities, growables,
            // guardianSkillCodeNames and userLevel.
            return JsonConvert.SerializeObject(this);
        }

        public void LoadPartOfSettingsFromCampaignInitData(CampaignInitData campaign)
        {
            // Sets the boss from the campaign and replaces any guardian skills. The dragon is
            // untouched, so a dragon that is already set still outranks this boss in
            // CalcDeckPower.
            this.boss = new BossInstance(campaign.bossCodeName, new EntitySettings(campaign.bossCodeName), null);

            guardianSkillCodeNames = new List<string>();
            foreach (var c in campaign.bossSkillCards)
            {
                GameCard card = InitDataManager.instance.FindGameCard(c);
                // Non-spell cards map to skill code names and spell cards to simple code names.
                if (card.category != CardCategory.Spell)
                    guardianSkillCodeNames.Add(Card.CardToSkillCodeName(c));
                else //spell
                    guardianSkillCodeNames.Add(Card.CardToSimpleCodeName(c));
            }
        }
    }
}
