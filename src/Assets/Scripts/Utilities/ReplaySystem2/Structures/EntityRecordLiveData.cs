/*
 * Collects the change history of one in-game entity while a match runs, to be saved later as a
 * replay. Each constructor subscribes handlers to the entity's events, and each handler appends a
 * small record object to a list; the finalizers detach the same handlers. Create picks the record
 * class from the entity's runtime type. The attacker, trap and mover classes add their own events
 * and lists on top of the base ones. SetTimeMark shifts every stored time by the same amount, and
 * each subclass extends it through a base call so that no list is skipped.
 */
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    public class EntityRecordLiveData
    {
        public List<EntityStateChangeRecordInfo> stateChangeList;
        public List<EntityOwnerChangeRecordInfo> ownerChangeList;
        public List<EntityLostLifeChangeRecordInfo> lostLifeChangeList;
        public List<RandomPoolChangeRecordInfoWrapper> randomChangeList;
        public int id; // entity subId - to easily determen the entity compared to other or use it as stated id
        /// <summary>
        /// Defaults to -1. It is copied with id into the saved RelationalId and is read back when
        /// attack targets are resolved among dynamic entities.
        /// </summary>
        public int sourceSpawnId;
        private Entity entity;

        internal EntityRecordLiveData(Entity e, int subId, int sourceId = -1)
        {
            id = subId;
            sourceSpawnId = sourceId;
            stateChangeList = new List<EntityStateChangeRecordInfo>();
            ownerChangeList = new List<EntityOwnerChangeRecordInfo>();
            lostLifeChangeList = new List<EntityLostLifeChangeRecordInfo>();
            randomChangeList = new List<RandomPoolChangeRecordInfoWrapper>();
            e.onStateChanged += OnStateChanged;
            e.onOwnerChanged += OnOwnerChanged;
            e.onEntityRandomPoolGenerated += OnEntityRandomPoolGenerated;
            e.onLostLifeChanged += OnEntityLostLifeChanged;
            // The entity is kept so the finalizer can remove the four handlers added above.
            entity = e;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this object, and it detaches the handlers
        /// from the stored entity.
        /// </summary>
        ~EntityRecordLiveData()
        {
            if (entity != null)
            {
                entity.onStateChanged -= OnStateChanged;
                entity.onOwnerChanged -= OnOwnerChanged;
                entity.onEntityRandomPoolGenerated -= OnEntityRandomPoolGenerated;
                entity.onLostLifeChanged -= OnEntityLostLifeChanged;
            }
        }

        /// <summary>
        /// Picks the record class by runtime type in a fixed order: exactly Entity, exactly
        /// Attacker, any Trap, then any Mover. The first two tests compare exact types, so a
        /// subclass of Attacker that is neither Trap nor Mover reaches the error log and gets only
        /// base-level recording. PlayerRecordRawData tests static entities in the same order, which
        /// keeps its casts to the matching live class valid.
        /// </summary>
        public static EntityRecordLiveData Create(Entity entity, int subId, int spawnSourceId = -1)
        {
            var entityType = entity.GetType();
            if (entityType == typeof(Entity))
            {
                return new EntityRecordLiveData(entity, subId, spawnSourceId);
            }
            if (entityType == typeof(Attacker))
            {
                return new AttackerRecordLiveData(entity, subId, spawnSourceId);
            }
            if (entity is Trap)
            {
                return new TrapRecordLiveData(entity, subId, spawnSourceId);
            }
            if (entity is Mover)
            {
                return new MoverRecordLiveData(entity, subId, spawnSourceId);
            }
            Debug.LogError("how?? type = " + entityType);
            return new EntityRecordLiveData(entity, subId, spawnSourceId);
        }

        /// <summary>
        /// Subtracts timeMark from every time stored so far, so times become offsets from the mark:
        /// an event at 12.5 with a mark of 10 becomes 2.5. Each call subtracts again, so a second
        /// call with 10 moves the same event to -7.5.
        /// </summary>
        public virtual void SetTimeMark(float timeMark)
        {
            // RandomPool
            foreach (var pools in randomChangeList)
            {
                foreach (var RPC in pools.changeList)
                {
                    RPC.time -= timeMark;
                }
            }

            // State
            foreach (var stateChange in stateChangeList)
            {
                stateChange.time -= timeMark;
            }

            // Owner
            foreach (var ownerChange in ownerChangeList)
            {
                ownerChange.time -= timeMark;
            }

            // Lost Life
            foreach (var lostLifeChange in lostLifeChangeList)
            {
                lostLifeChange.time -= timeMark;
            }
        }

        #region CallBack

        private void OnOwnerChanged(Entity entity, Player currentOwner)
        {
            // Keeps only whether the new owner is the entity's origin player, not which player it
            // is.
            ownerChangeList.Add(new EntityOwnerChangeRecordInfo()
            {
                isOrigin = entity.OriginPlayer == currentOwner
            });
        }

        private void OnEntityLostLifeChanged(Entity entity, float lost)
        {
            lostLifeChangeList.Add(new EntityLostLifeChangeRecordInfo()
            {
                lostLife = lost
            });
        }

        private void OnEntityRandomPoolGenerated(Entity entity, RandomPoolDataType dataType, int[] vals)
        {
            // Records are grouped by data type. The first value array of a type creates a wrapper
            // named after the enum value, and later arrays of that type are appended to it, so the
            // list holds at most one wrapper per type.
            RandomPoolChangeRecordInfoWrapper info = randomChangeList.Find(x => x.type == dataType);
            if (info != null)
            {
                info.changeList.Add(new RandomPoolChangeRecordInfo()
                {
                    values = vals,
                });
            }
            else
            {
                var newCom = new RandomPoolChangeRecordInfoWrapper(dataType)
                {
                    Name = dataType.ToString()
                };
                newCom.changeList.Add(new RandomPoolChangeRecordInfo()
                {
                    values = vals,
                });
                randomChangeList.Add(newCom);
            }
        }

        private void OnStateChanged(Entity target, EntityState before, EntityState after)
        {
            // Stores only the new state, cast to int; the previous state is ignored.
            stateChangeList.Add(new EntityStateChangeRecordInfo()
            {
                newState = (int)after
            });
        }
        #endregion
    }

    #region AttackerLiveData
    public class AttackerRecordLiveData : EntityRecordLiveData
    {
        public List<AttackTargetChangeRecordInfo> attackTargetChangeList;
        public List<AttackTypeChangeRecordInfo> attackTypeChangeList;
        public List<ForceAttackStateChangeRecordInfo> forceAttackStateChangeList;
        public List<SkillUsageRecordInfo> skillUsageList;

        private Attacker attacker;
        /// <summary>
        /// The four lists are created whatever the entity type, but handlers are attached only when
        /// the entity is an Attacker. For other types the lists stay empty, and SetTimeMark and the
        /// raw conversion still iterate them.
        /// </summary>
        internal AttackerRecordLiveData(Entity entity, int subId, int sourceId = -1) : base(entity, subId, sourceId)
        {
            attackTargetChangeList = new List<AttackTargetChangeRecordInfo>();
            attackTypeChangeList = new List<AttackTypeChangeRecordInfo>();
            forceAttackStateChangeList = new List<ForceAttackStateChangeRecordInfo>();
            skillUsageList = new List<SkillUsageRecordInfo>();
            attacker = entity as Attacker;
            if (attacker != null)
            {
                attacker.onAttackTargetChanged += OnAttackTargetChange;
                attacker.onForceAttackStateChanged += OnForceAttackStateChange;
                attacker.onAttackTypeChanged += OnAttackTypeChanged;
                attacker.onUseSkill += OnUseSkill;
            }
        }

        ~AttackerRecordLiveData()
        {
            if (attacker != null)
            {
                attacker.onAttackTargetChanged -= OnAttackTargetChange;
                attacker.onForceAttackStateChanged -= OnForceAttackStateChange;
                attacker.onAttackTypeChanged -= OnAttackTypeChanged;
                attacker.onUseSkill -= OnUseSkill;
            }
        }

        /// <summary>
        /// Shifts the base lists first, then the four attacker lists, by the same mark.
        /// </summary>
        public override void SetTimeMark(float timeMark)
        {
            base.SetTimeMark(timeMark);

            // Attack target change
            foreach (var targetChange in attackTargetChangeList)
            {
                targetChange.time -= timeMark;
            }

            // Force attack state change
            foreach (var forceAttackStateChange in forceAttackStateChangeList)
            {
                forceAttackStateChange.time -= timeMark;
            }

            // Attack type change
            foreach (var attackType in attackTypeChangeList)
            {
                attackType.time -= timeMark;
            }

            // Skill Usage record time
            foreach (var skillUsage in skillUsageList)
            {
                skillUsage.time -= timeMark;
            }
        }

        #region CallBack

        private void OnUseSkill(Skill skill, Vector3? pos)
        {
            Entity entity = skill.Owner as Entity;
            // A skill whose owner is not an Entity is logged, yet it is still recorded below.
            if (entity == null)
            {
                Debug.LogError("something wrong here");
            }
            SkillUsageRecordInfo usage;
            // When a target position is given, the SkillWithPos subtype is stored. The raw
            // conversion later sorts the two kinds into separate lists by exact type.
            if (pos != null)
            {
                usage = new SkillWithPosUsageRecordInfo()
                {
                    Name = skill.SkillCodeName,
                    position = pos.Value
                };
                
            }
            else
            {
                usage = new SkillUsageRecordInfo()
                {
                    Name = skill.SkillCodeName,
                };
            }
            skillUsageList.Add(usage);

        }

        private void OnAttackTargetChange(Attacker source, Entity oldTarget, Entity new_target)
        {
            // Both ids stay -1 when the new target is null or no recorder is active, so a cleared
            // target is saved as -1 and -1.
            int id = -1, sourceId = -1;
            if (new_target != null && GameplayManager.instance != null && GameplayManager.instance.Recorder != null)
            {
                // Finds the recording of the player who originally owned the target. A static
                // target is saved by its Entity.Id with source -1, and a dynamic one by the sub-id
                // and spawn source held in its live record.
                PlayerRecordLiveData playData =
                    GameplayManager.instance.Recorder.playersData.Find(x => x.player == new_target.OriginPlayer);

                EntityRecordLiveData live;
                if (playData.staticEntity.TryGetValue(new_target, out live))
                {
                    id = new_target.Id;
                }
                else if (playData.dynamicEntitiesWithSpawnSource.TryGetValue(new_target, out live))
                {
                    id = live.id;
                    sourceId = live.sourceSpawnId;
                }
                else
                {
                    // A target found in neither dictionary is logged and saved with both ids at
                    // -1.
                    Debug.LogError("How?? Entity is not on static/dynamic list , source= " + source.EntityName + " name= " + new_target.EntityName);
                }
            }

            attackTargetChangeList.Add(new AttackTargetChangeRecordInfo()
            {
                newTargetId = id,
                newTargetSpawnSourceId = sourceId,
            });
        }

        private void OnForceAttackStateChange(bool newvalue)
        {
            forceAttackStateChangeList.Add(new ForceAttackStateChangeRecordInfo()
            {
                newValue = newvalue
            });
        }

        private void OnAttackTypeChanged(Attacker attacker, AttackType current)
        {
            attackTypeChangeList.Add(new AttackTypeChangeRecordInfo()
            {
                attackType = current
            });
        }

        #endregion

    }
    #endregion
    #region TrapLiveData
    public class TrapRecordLiveData : AttackerRecordLiveData
    {
        /// <summary>
        /// Holds only the latest trigger time, taken from Unity's Time.time, and each trigger
        /// overwrites it. If the trap never fires the value stays 0, and SetTimeMark then makes it
        /// negative, e.g. -10 for a mark of 10.
        /// </summary>
        public float trapTriggerTimeRecordInfo;
        private Trap trap;

        internal TrapRecordLiveData(Entity entity, int subId, int sourceId = -1) : base(entity, subId, sourceId)
        {
            trap = entity as Trap;
            if (trap != null)
            {
                trap.onTriggered += OnTrigger;
            }
        }

        ~TrapRecordLiveData()
        {
            if (trap != null)
            {
                trap.onTriggered -= OnTrigger;
            }
        }


        public override void SetTimeMark(float timeMark)
        {
            base.SetTimeMark(timeMark);
            trapTriggerTimeRecordInfo -= timeMark;
        }

        #region CallBack

        private void OnTrigger(Entity trap, List<Entity> triggerSources)
        {
            trapTriggerTimeRecordInfo = Time.time;
        }

        #endregion

    }
    #endregion
    #region MoverLiveData
    public class MoverRecordLiveData : AttackerRecordLiveData
    {
        public List<MoveTargetPositionChangeRecordInfo> moveTargetPositionChangeList;

        private Mover mover;
        internal MoverRecordLiveData(Entity entity, int subId, int sourceId = -1) : base(entity, subId, sourceId)
        {
            moveTargetPositionChangeList = new List<MoveTargetPositionChangeRecordInfo>();
            mover = entity as Mover;
            if (mover != null)
            {
                mover.onMoverTargetPositionChanged += OnMoverTargetPositionChanged;
            }
        }

        ~MoverRecordLiveData()
        {
            if (mover != null)
            {
                mover.onMoverTargetPositionChanged -= OnMoverTargetPositionChanged;
            }
        }

        public override void SetTimeMark(float timeMark)
        {
            base.SetTimeMark(timeMark);
            // Mover target position change
            foreach (var targetPosChange in moveTargetPositionChangeList)
            {
                targetPosChange.time -= timeMark;
            }
        }

        #region Callback

        private void OnMoverTargetPositionChanged(Mover entity, Vector2 _targetXZ)
        {
            // Every target change is appended and earlier ones are kept, so the list holds the
            // full sequence of move targets.
            moveTargetPositionChangeList.Add(new MoveTargetPositionChangeRecordInfo()
            {
                targetXZ = _targetXZ,
            });
        }
        #endregion
    }

    #endregion
}
