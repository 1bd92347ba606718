/*
 * Serializable snapshots built from the live recording when a replay is saved. Each raw
 * constructor copies the matching live lists through AddAll, converting each record with its
 * raw-info constructor, and the entity, attacker, trap and mover hierarchy mirrors the live one.
 * PlayerRecordRawData walks a player's static and dynamic dictionaries and files each entity into
 * a list for its type, so each kind can be read back from its own list. The subclass constructors
 * cast the live record to the matching live class, so the live record must have been created for
 * the same entity type.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    [System.Serializable]
    public class EntityRecordRawData
    {
        [HideInInspector]
        public string Name;

        public RelationalId relationalId;

        public List<EntityStateChangeRawInfo> stateChangeList = new List<EntityStateChangeRawInfo>();
        public List<EntityOwnerChangeRawInfo> ownerChangeList = new List<EntityOwnerChangeRawInfo>();
        public List<EntityLostLifeChangeRawInfo> lostLifeChangeList = new List<EntityLostLifeChangeRawInfo>();

        public List<RandomPoolChangeRawInfoWrapper> randomPoolChangeList = new List<RandomPoolChangeRawInfoWrapper>();


        /// <summary>
        /// Parameterless constructors let a serializer create instances, and the field initializers
        /// keep every list non-null for those instances.
        /// </summary>
        public EntityRecordRawData() { }
        public EntityRecordRawData(Entity entity, EntityRecordLiveData liveData)
        {
            // Copies the live record's id and spawn source id, which identify this entity inside
            // the replay.
            relationalId = new RelationalId()
            {
                id = liveData.id,
                sourceSpawnId = liveData.sourceSpawnId,
            };
            Name = entity.EntityName;
            stateChangeList = new List<EntityStateChangeRawInfo>();
            // Each list is replaced with a new one and filled through AddAll with the given
            // per-item conversion.
            stateChangeList.AddAll(liveData.stateChangeList, x => new EntityStateChangeRawInfo(x));

            ownerChangeList = new List<EntityOwnerChangeRawInfo>();
            ownerChangeList.AddAll(liveData.ownerChangeList, x => new EntityOwnerChangeRawInfo(x));

            lostLifeChangeList = new List<EntityLostLifeChangeRawInfo>();
            lostLifeChangeList.AddAll(liveData.lostLifeChangeList, x => new EntityLostLifeChangeRawInfo(x));

            randomPoolChangeList = new List<RandomPoolChangeRawInfoWrapper>();
            randomPoolChangeList.AddAll(liveData.randomChangeList, x => new RandomPoolChangeRawInfoWrapper(x));
        }
    }

    [System.Serializable]
    public class AttackerRecordRawData : EntityRecordRawData
    {
        public List<AttackTargetChangeRawInfo> attackTargetChangeList = new List<AttackTargetChangeRawInfo>();
        public List<AttackTypeChangeRawInfo> attackTypeChangeList = new List<AttackTypeChangeRawInfo>();
        public List<ForceAttackStateChangeRawInfo> forceAttackStateChangeList = new List<ForceAttackStateChangeRawInfo>();
        public List<SkillUsageRawInfo> skillUsageList = new List<SkillUsageRawInfo>();

        public List<SkillWithPosUsageRawInfo> skillWithPosUsageList = new List<SkillWithPosUsageRawInfo>();
        public AttackerRecordRawData() { }
        public AttackerRecordRawData(Entity entity, EntityRecordLiveData entityLiveData) : base(entity, entityLiveData)
        {
            // Direct cast, which throws InvalidCastException unless the live record is an
            // AttackerRecordLiveData. Create returns one for attackers, traps and movers.
            AttackerRecordLiveData liveData = (AttackerRecordLiveData) entityLiveData;
            // target change
            attackTargetChangeList = new List<AttackTargetChangeRawInfo>();
            attackTargetChangeList.AddAll(liveData.attackTargetChangeList,
                x => new AttackTargetChangeRawInfo(x));

            // forceAttack
            forceAttackStateChangeList = new List<ForceAttackStateChangeRawInfo>();
            forceAttackStateChangeList.AddAll(liveData.forceAttackStateChangeList,
                x => new ForceAttackStateChangeRawInfo(x));

            // attackType change
            attackTypeChangeList = new List<AttackTypeChangeRawInfo>();
            attackTypeChangeList.AddAll(liveData.attackTypeChangeList,
                x => new AttackTypeChangeRawInfo(x));

            // useSkill
            skillUsageList = new List<SkillUsageRawInfo>();
            skillWithPosUsageList = new List<SkillWithPosUsageRawInfo>();
            // Skill usages are split by exact runtime type. Plain ones go to skillUsageList,
            // positioned ones go to skillWithPosUsageList, and any other subtype is not copied.
            // Example: one cast at a point and one without a point give one entry in each list.
            foreach (var useSkillCommand in liveData.skillUsageList)
            {
                if (useSkillCommand.GetType() == typeof(SkillUsageRecordInfo))
                {
                    skillUsageList.Add(new SkillUsageRawInfo(useSkillCommand));
                }
                else if(useSkillCommand.GetType() == typeof(SkillWithPosUsageRecordInfo))
                {
                    skillWithPosUsageList.Add(new SkillWithPosUsageRawInfo(useSkillCommand));
                }
            }
        }
    }

    [System.Serializable]
    public class TrapRecordRawData : AttackerRecordRawData
    {
        /// <summary>
        /// A single time, not a list, so only the last trigger is saved.
        /// </summary>
        public float trapTriggerTime;

        public TrapRecordRawData() { }
        public TrapRecordRawData(Entity entity, EntityRecordLiveData entityLiveData) : base(entity, entityLiveData)
        {
            // Copies the trigger time as it stands, already shifted by any SetTimeMark call; a
            // trap that never fired shows 0 or a negative value.
            trapTriggerTime = ((TrapRecordLiveData)entityLiveData).trapTriggerTimeRecordInfo;
        }
    }

    [System.Serializable]
    public class MoverRecordRawData : AttackerRecordRawData
    {
        public List<MoveTargetPositionChangeRawInfo> moveTargetPositionChangeList = new List<MoveTargetPositionChangeRawInfo>();

        public MoverRecordRawData() { }

        public MoverRecordRawData(Entity entity, EntityRecordLiveData entityLiveData) : base(entity, entityLiveData)
        {
            // Requires a MoverRecordLiveData, which Create returns for Mover entities that fail
            // its earlier tests.
            MoverRecordLiveData liveData = (MoverRecordLiveData)entityLiveData;

            // target Pos change
            moveTargetPositionChangeList = new List<MoveTargetPositionChangeRawInfo>();
            moveTargetPositionChangeList.AddAll(liveData.moveTargetPositionChangeList,
                x => new MoveTargetPositionChangeRawInfo(x));
        }
    }

    [System.Serializable]
    public class PlayerRecordRawData
    {
        [HideInInspector]
        public string Name;

        /// <summary>
        /// Team and role come from the player, and ReplayData.GetPlayerRecordDataByRole looks
        /// players up by role.
        /// </summary>
        public Team team;
        public PlayerRole role;
        public int playerId;

        [Header("Static Entities")]
        public List<EntityRecordRawData> staticEntityList = new List<EntityRecordRawData>();
        public List<AttackerRecordRawData> staticAttackerList = new List<AttackerRecordRawData>();
        public List<TrapRecordRawData> staticTrapList = new List<TrapRecordRawData>();
        public List<MoverRecordRawData> staticMoverList = new List<MoverRecordRawData>();

        [Header("Dynamic Entities")]
        public List<EntityRecordRawData> dynamicEntityList = new List<EntityRecordRawData>();
        public List<AttackerRecordRawData> dynamicAttackerList = new List<AttackerRecordRawData>();
        public List<MoverRecordRawData> dynamicMoverList = new List<MoverRecordRawData>();

        public PlayerRecordRawData() { }
        public PlayerRecordRawData(Player player, PlayerRecordLiveData playerLiveData)
        {
            Name = player.PlayerName;
            role = player.Role;
            team = player.Team;
            // static entity
            staticEntityList = new List<EntityRecordRawData>();
            staticAttackerList = new List<AttackerRecordRawData>();
            staticTrapList = new List<TrapRecordRawData>();
            staticMoverList = new List<MoverRecordRawData>();
            // Static entities are tested in the same order as EntityRecordLiveData.Create (exactly
            // Entity, exactly Attacker, any Trap, then any Mover), so each raw constructor
            // receives the live class it casts to. Other types are logged and left out.
            foreach (var staticD in playerLiveData.staticEntity)
            {
                if (staticD.Key.GetType() == typeof(Entity))
                {
                    var e = new EntityRecordRawData(staticD.Key, staticD.Value);
                    staticEntityList.Add(e);
                }
                else if (staticD.Key.GetType() == typeof(Attacker))
                {
                    var e = new AttackerRecordRawData(staticD.Key, staticD.Value);
                    staticAttackerList.Add(e);
                }
                else if (staticD.Key is Trap)
                {
                    var e = new TrapRecordRawData(staticD.Key, staticD.Value);
                    staticTrapList.Add(e);
                }
                else if (staticD.Key is Mover)
                {
                    var e = new MoverRecordRawData(staticD.Key, staticD.Value);
                    staticMoverList.Add(e);
                }
                else
                {
                    Debug.LogError("Undefined type = " + staticD.Key.GetType());
                }
            }

            // dynamic entity
            dynamicEntityList = new List<EntityRecordRawData>();
            dynamicAttackerList = new List<AttackerRecordRawData>();
            dynamicMoverList = new List<MoverRecordRawData>();
            // Dynamic entities are matched by exact type only, and there is no dynamic trap list.
            // A dynamic entity whose type is not exactly Entity, Attacker or Mover is left out
            // without a log entry. The three separate ifs never match twice, because an exact type
            // equals at most one of them.
            foreach (var dynamicD in playerLiveData.dynamicEntitiesWithSpawnSource)
            {
                if (dynamicD.Key.GetType() == typeof(Entity))
                {
                    var e = new EntityRecordRawData(dynamicD.Key, dynamicD.Value);
                    dynamicEntityList.Add(e);
                }
                if (dynamicD.Key.GetType() == typeof(Attacker))
                {
                    var e = new AttackerRecordRawData(dynamicD.Key, dynamicD.Value);
                    dynamicAttackerList.Add(e);
                }
                if (dynamicD.Key.GetType() == typeof(Mover))
                {
                    var e = new MoverRecordRawData(dynamicD.Key, dynamicD.Value);
                    dynamicMoverList.Add(e);
                }
            }
        }
    }
}
