using System;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core;
using Core.Delegates;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;
using InitData = Core.InitData;

/// <summary>
/// Static match-wide tally of per-entity and per-spell combat stats, aggregated per card package
/// and sent per deck at the end of a match. Call Reset before a match starts, or stats from the
/// previous match are kept.
/// </summary>
public static class EntityAndSpellAnalytics
{
    /// <summary>
	/// Data for entities which have been spawned.
	/// </summary>
    private static Dictionary<int, EntityAnalyticsData> entitiesData = new Dictionary<int, EntityAnalyticsData>();

    /// <summary>
    /// Data for spells which have been casted.
    /// </summary>
    private static Dictionary<Skill, SkillAnalyticsData> skillsData = new Dictionary<Skill, SkillAnalyticsData>();
	
	/// <summary>
	/// Replaces both dictionaries instead of clearing them, and unsubscribes before subscribing so
	/// that repeated calls leave exactly one handler on each static event, never a double count.
	/// </summary>
	public static void Reset()
	{
		//Clear all data of entities.
		entitiesData = new Dictionary<int, EntityAnalyticsData>();

		//Clear all data of spells.
		skillsData = new Dictionary<Skill, SkillAnalyticsData>();

		//Removing previous references
		Entity.onAnyEntityDie -= OnAnyEntityDie;
		//Registering to events.
		Entity.onAnyEntityDie += OnAnyEntityDie;

		//Removing previous references
		Entity.onAnyEntityHandleHit -= OnAnyEntityHandleHit;
		//Registering to events.
		Entity.onAnyEntityHandleHit += OnAnyEntityHandleHit;

		//Removing previous references
		Skill.onAnySkillActivate -= OnAnySkillActivate;
		//Registering to events.
		Skill.onAnySkillActivate += OnAnySkillActivate;
	}

    /// <summary>
	/// Registers the entity and counts its spawn in its analytics data summary.
	/// </summary>
	/// <param name="entity">Entity to register.</param>
	public static void Register(Entity entity)
    {
        // Entities are keyed by Id, so an entity whose Id is reused keeps adding to the same
        // record; the entity reference is overwritten with the latest one.
        EntityAnalyticsData data = GetEntityData(entity.Id);
		data.entity = entity;
		data.spawns++;
    }

	/// <summary>
	/// Registers the skill and counts its cast in its analytics data summary.
	/// </summary>
	/// <param name="skill">Skill to register.</param>
	public static void RegisterSkill(Skill skill) 
	{
		// Skills are keyed by the Skill instance itself, so each instance gets its own record and
		// is reported separately.
		SkillAnalyticsData data = GetSkillData(skill);
		data.spawns++;
	}

    #region Creation and Sending Analytics Data
    /// <summary>
    /// Creates the analytics data by processing raw data collected along the match.
    /// </summary>
    public static void SendAnalyticsData()
    {
        // Playback replays a past battle, so sending would report the same stats twice.
        if (GameplayManager.instance.GameSetup.isInPlaybackMode)
        {
			//Do not send data if war is being played back
            return;
        }
		
        SendEntitiesAnalyticsData();
        SendSpellsAnalyticsData();
    }

    /// <summary>
    /// Merges per-entity records into one summary per PackageName, separately for each team, then
    /// sends one analytics event per package.
    /// </summary>
    private static void SendEntitiesAnalyticsData()
    {
        var attackEntitiesSummary = new Dictionary<string, EntityAnalyticsData>();
        var defendEntitiesSummary = new Dictionary<string, EntityAnalyticsData>();

        foreach (EntityAnalyticsData entityStats in entitiesData.Values)
        {
            // Records created only by the hit handler, with no Register call, have spawns 0
            // and a null entity reference; skipping them avoids dereferencing that null entity
            // below.
            if (entityStats.spawns == 0)
            {
                continue;
            }

            Dictionary<string, EntityAnalyticsData> summary = null;
            // East is treated as the defending side and every other team as the attacker.
            if (entityStats.entity.Team == Team.East)
            {
                summary = defendEntitiesSummary;
            }
            else
            {
                summary = attackEntitiesSummary;
            }


            string packageName = entityStats.entity.PackageName;
            EntityAnalyticsData entitySummary = null;
            // The first entity of a package fixes rarity and card category for the whole summary;
            // later entities only add to the counters.
            if (!summary.TryGetValue(packageName, out entitySummary))
            {
                summary[packageName] = entitySummary = new EntityAnalyticsData();
                entitySummary.rarity = entityStats.entity.Rarity;

                //Get card category from MasterCard
                GameCard gameCard = PersistentSingleton<InitData.InitDataManager>.instance.FindGameCard(
                    Card.SimpleToCardCodeName(entityStats.entity.CodeName), false);
                // A card missing from init data is reported with CardCategory.None rather than
                // failing the send.
                entitySummary.cardCategory = (gameCard != null) ? gameCard.category : CardCategory.None;
            }
            entitySummary.buildingKills += entityStats.buildingKills;
            entitySummary.deaths += entityStats.deaths;
            entitySummary.dmgFromBuildings += entityStats.dmgFromBuildings;
            entitySummary.dmgFromUnits += entityStats.dmgFromUnits;
            entitySummary.dmgToBuildings += entityStats.dmgToBuildings;
            entitySummary.dmgToUnits += entityStats.dmgToUnits;
            entitySummary.spawns += entityStats.spawns;
            entitySummary.unitsKills += entityStats.unitsKills;
        }

        //Send Attacker Summary
        foreach (var entityStats in attackEntitiesSummary)
        {
            var entitySummary = entityStats.Value;
            var packageName = entityStats.Key;
            SendAnalyticsDataOfEntity(entitySummary, packageName, true);
        }

        //Send Defender Summary
        foreach (var entityStats in defendEntitiesSummary)
        {
            var entitySummary = entityStats.Value;
            var packageName = entityStats.Key;
            SendAnalyticsDataOfEntity(entitySummary, packageName, false);
        }
    }

    private static void SendSpellsAnalyticsData()
    {
        foreach (KeyValuePair<Skill, SkillAnalyticsData> spellStats in skillsData)
        {
            // A spell counts for the attacker's deck only when its owner is on the attacking
            // player's team; every other owner is reported under the defending deck.
            SendAnalyticsDataSkill(spellStats.Key, spellStats.Value, GameplayManager.instance.PlayerAttacker.Team == spellStats.Key.Owner.Team);
        }
    }

    /// <summary>
    /// Float damage totals are truncated to int when sent, e.g. 12.9 becomes 12.
    /// </summary>
    private static void SendAnalyticsDataOfEntity(EntityAnalyticsData entitySummary, String packageName, bool isAttacker)
    {
        int deckId = 0;
        if (isAttacker)
        {
            deckId = GameplayManager.instance.AttackSettings.AttackDeckId;
        }
        else
        {
            deckId = GameplayManager.instance.DefendSettings.DefendDeckId;
        }

        if (entitySummary == null)
        {
            Debug.LogError("Null entitySummary");
            return;
        }

        // DmgDone and DmgRecv are read from EntityAnalyticsData; presumably the sums of the to and
        // from fields, as in SkillAnalyticsData.
        AnalyticsManager.SendChallengeUnitStats(
            User.LocalUser.LastBattleId,
            deckId,
            isAttacker,
            packageName,
            entitySummary.cardCategory,
            entitySummary.rarity,
            entitySummary.spawns,
            (int)entitySummary.DmgDone,
            (int)entitySummary.DmgRecv,
            entitySummary.deaths,
            (int)entitySummary.dmgToBuildings,
            entitySummary.buildingKills,
            (int)entitySummary.dmgToUnits,
            entitySummary.unitsKills);
    }

    private static void SendAnalyticsDataSkill(Skill skill, SkillAnalyticsData data, bool isAttacker)
    {
        if (data == null)
        {
            Debug.LogError("Null SkillAnalyticsData");
            return;
        }

        int deckId = 0;
        if (isAttacker)
        {
            deckId = GameplayManager.instance.AttackSettings.AttackDeckId;
        }
        else
        {
            deckId = GameplayManager.instance.DefendSettings.DefendDeckId;
        }

        // Spells are sent with CardCategory.Spell, and with 0 for damage received and deaths,
        // since they never take damage or die.
        AnalyticsManager.SendChallengeUnitStats(
            User.LocalUser.LastBattleId,
            deckId,
            isAttacker,
            skill.PackageName,
            CardCategory.Spell,
            skill.Rarity,
            data.spawns,
            (int)data.DmgDone,
            0,
            0,
            (int)data.dmgToBuildings,
            data.buildingKills,
            (int)data.dmgToUnits,
            data.unitsKills);
    }
    #endregion

    #region OnEntity/Skill-Events Handlers
    /// <summary>
    /// Damage is split four ways by whether the attacker and the victim have the Units category;
    /// anything without it counts as a building.
    /// </summary>
    private static void OnAnyEntityHandleHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float finalDmg, Skill skill, HitAttribute attribute)
    {
        //We compute the dmg of entities only, summoners does not count as dmg for analytics.
        if (attacker.OwnerType != SkillOwnerType.Entity)
        {
            // Returning here also drops spell damage whose owner is not an entity.
            return;
        }
		
		//Check if it is spell dmg
		if(skill != null && skill.Category == SkillCategory.Casted)
		{
			// Casted-spell damage is credited to the spell only and returns early, so the entity
			// that cast it gets no damage-done credit, and the victim's damage-received counters
			// are not updated either.
			SkillAnalyticsData skillData = GetSkillData(skill);
			
			//Spell dmg against units
			if(EntityCategoryHelper.HasCategory(victim, EntityCategory.Units))
			{
				// Each hit is truncated to int before being summed, so many small fractional hits
				// are under-counted, e.g. three hits of 0.9 add 0.
				skillData.dmgToUnits += (int)finalDmg;
			}
			else //Spell dmg against buildings
			{
				skillData.dmgToBuildings += (int)finalDmg;
			}
			
			return;
		}
		
		//Else it is normal dmg
        Entity entityAttacker = (Entity)attacker;

        //Calculate how much dmg received
        //Dmg recevied from units
        if (EntityCategoryHelper.HasCategory(entityAttacker, EntityCategory.Units))
        {
            GetEntityData(victim.Id).dmgFromUnits += (int)finalDmg;
        }
        else //Dmg received from buildings
        {
            GetEntityData(victim.Id).dmgFromBuildings += (int)finalDmg;
        }

        //Calculate how much dmg done
        //Dmg done to units
        if (EntityCategoryHelper.HasCategory(victim, EntityCategory.Units))
        {
            GetEntityData(entityAttacker.Id).dmgToUnits += (int)finalDmg;
        }
        else //Dmg done to buildings
        {
            GetEntityData(entityAttacker.Id).dmgToBuildings += (int)finalDmg;
        }
    }

    private static void OnAnyEntityDie(Entity entity)
    {
        EntityAnalyticsData entityData = GetEntityData(entity.Id);
		
		//Get deaths of entity
        entityData.deaths++;
        // Keeps spawns at least equal to deaths, so a record that only ever died still passes the
        // spawns == 0 filter when summarised.
        if (entityData.deaths > entityData.spawns)
        {
            //Workaround: Dragon dies and respawns under same id but without notifying onSpawn event, so we just increase spawns.
            entityData.spawns = entityData.deaths;
            entityData.entity = entity;
        }
		
		//Check if entity killed by a spell
		if(entity.LastSkillHitter != null && entity.LastSkillHitter.Category == SkillCategory.Casted)
		{
			SkillAnalyticsData skillData = GetSkillData(entity.LastSkillHitter);
			
			//Got killed by spell
			if(EntityCategoryHelper.HasCategory(entity, EntityCategory.Units))
			{
				//We count kill stats of units
				skillData.unitsKills++;
			}
			else
			{
				//We count kill stat for buildings
				skillData.buildingKills++;
			}
			
			return;
		}

        // Kills on own-team entities, and kills by non-entity owners, are not credited to anyone.
        if (entity.LastHitter != null && entity.LastHitter.OwnerType == SkillOwnerType.Entity && entity.LastHitter.Team != entity.Team)
        {
            //Notes: the cast is valid because notification of death comes from entity class.
            Entity entityAttacker = (Entity)entity.LastHitter;

            if (EntityCategoryHelper.HasCategory(entity, EntityCategory.Units))
            {
                //We count kill stats of units
                GetEntityData(entityAttacker.Id).unitsKills++;
            }
            else
            {
                //We count kill stat for buildings
                GetEntityData(entityAttacker.Id).buildingKills++;
            }
        }
    }
	
	/// <summary>
	/// Only casted spells count as a spawn, matching the Casted filter in the hit and death
	/// handlers.
	/// </summary>
	private static void OnAnySkillActivate(Skill skill)
	{
		//We only count casted spells
		if(skill.Category != SkillCategory.Casted)
		{
			return;
		}
		
		RegisterSkill(skill);
	}
	#endregion

    /// <summary>
    /// Helper method to get entityData by id. 
	/// Creates new EntityAnalyticsData instance to represent this entity stats if required.
    /// </summary>
    /// <returns>The entity analytics data.</returns>
    /// <param name="id">Identifier of the entity</param>
    private static EntityAnalyticsData GetEntityData(int id)
    {
        EntityAnalyticsData data = null;
        if (!entitiesData.TryGetValue(id, out data))
        {
            entitiesData[id] = data = new EntityAnalyticsData();
        }
        return data;
    }
	
	/// <summary>
    /// Helper method to get skillData by skill. 
	/// Creates new SkillAnalyticsData instance to represent this skill stats if required.
    /// </summary>
    /// <returns>The skill analytics data.</returns>
    /// <param name="skill">Skill whose data is requested.</param>
    private static SkillAnalyticsData GetSkillData(Skill skill)
    {
        SkillAnalyticsData data = null;
        if (!skillsData.TryGetValue(skill, out data))
        {
            skillsData[skill] = data = new SkillAnalyticsData();
        }
        return data;
    }
}

/// <summary>
/// Per-spell counters; spawns counts casts. The fields for damage received are never written by
/// EntityAndSpellAnalytics.
/// </summary>
[Serializable]
public class SkillAnalyticsData
{
	public int spawns = 0;

    public int buildingKills = 0;
    public int unitsKills = 0;
	
    public float dmgToUnits = 0;
	/// <summary>
	/// Sum of damage to units and to buildings, e.g. 40 + 15 gives 55.
	/// </summary>
	public float DmgDone
	{
		get
		{
			return (dmgToUnits + dmgToBuildings);
		}
	}
	
    public float dmgFromUnits = 0;
    public float dmgToBuildings = 0;
    public float dmgFromBuildings = 0;
}
