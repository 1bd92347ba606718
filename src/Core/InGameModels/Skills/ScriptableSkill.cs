/*
 * Base class for skills driven by configured values. Init resolves the owner into its entity,
 * attacker and mover roles and preloads the activation effect. PostInitialize caches both teams'
 * entity lists from EntityFactory, so it needs that factory to be ready. Numeric inputs are read
 * as strings through GetScriptableVal and scaled to the skill level with CalcStr at index Level -
 * 1. The static helpers choose one entity of a player, with an optional filter, for targeting or
 * AI. ActivateInternal adds the activation effect and sound only when the base activation succeeds
 * and a position was given.
 */
using Core.Delegates;
using Core.Enums;
using Core.Factory;
using Core.InGameControllers;
using ZenleRix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.InGameModels.Skills
{
    public abstract class ScriptableSkill : Skill
    {
        /// <summary>
        /// Preloaded into the effect pool during Init.
        /// </summary>
        [SerializeField]
        protected Transform onActivateEffect;

        [SerializeField]
        protected AudioEvent onActivateSound;

        [Header("Color Buff")]
        public bool hasColorBuff = false;
        public Color buffMultiplicativeColor;
        public Color buffAdditiveColor;

        [Header("Visual Buff")]
        public bool hasvisualBuff = false;
        public Transform buffVisualEffect;
        public BuffSpawnPlace buffEffectSpawnPlace;

        [Header("Animate Buff")]
        public bool hasAnimateBuff = false;
        public ScriptedAnimationData buffScriptAnimation;

        public Team TeamOfEnemy
        {
            get
            {
                // East maps to West; West, and any other team value, maps to East.
                return Owner.Team == Team.East ? Team.West : Team.East;
            }
        }

        public Team Team
        {
            get { return Owner.Team; }
        }

        /// <summary>
        /// EntityOwner stays null when the owner is not an entity; AttackerOwner and MoverOwner are
        /// null when the entity is not that kind.
        /// </summary>
        public Entity EntityOwner { get; private set; }
        public Mover MoverOwner { get; private set; }
        public Attacker AttackerOwner { get; private set; }

        /// <summary>
        /// Filled in PostInitialize; they are null before it runs.
        /// </summary>
        [Space(15)]
        protected List<Entity> theirTeam;
        protected List<Entity> myTeam;

        #region Static Helper Methods

        public static Entity FindEntityWithLeastLifeProgress(Player player, EntityCheck checker = null)
        {
            Entity result = null;

            float minimumLifeProgress = float.PositiveInfinity;
            foreach (Entity e in player.Entities)
            {
                // The comparison is strict, so among equal life progress the first entity found
                // wins. The checker is called only for live entities that beat the current best.
                // The method returns null when none qualifies.
                if (e.State != EntityState.Dead && e.LifeProgress < minimumLifeProgress)
                {
                    if (checker == null || checker(e)) {
                        minimumLifeProgress = e.LifeProgress;
                        result = e;
                    }
                }
            }
            return result;
        }

        public static Entity FindFurthestEntityToWest(Player player, EntityCheck checker = null)
        {
            Entity result = null;
            float maxPosX = float.NegativeInfinity;
            foreach (Entity e in player.Entities)
            {
                if (e.State != EntityState.Dead) {
                    // Keeps the live entity with the largest x; on equal x the first one found
                    // stays.
                    if (e.Position.x > maxPosX)
                    {
                        if (checker == null || checker(e)) {
                            maxPosX = e.Position.x;
                            result = e;
                        }
                    }
                }
            }

            return result;
        }

        public static Entity FindFurthestEntityToEast(Player player, EntityCheck checker = null)
        {
            Entity result = null;
            float minPosX = float.PositiveInfinity;
            foreach (Entity e in player.Entities)
            {
                if (e.State != EntityState.Dead) {
                    // Keeps the live entity with the smallest x; on equal x the first one found
                    // stays.
                    if (e.Position.x < minPosX)
                    {
                        if (checker == null || checker(e)) {
                            minPosX = e.Position.x;
                            result = e;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Scores attackers by attack × attack speed × life progress and returns the highest score;
        /// entities that are not attackers are skipped.
        /// </summary>
        public static Entity FindStrongestEntity(Player player, EntityCheck checker = null)
        {
            Entity result = null;
            // Starts at negative infinity, so the first qualifying attacker is taken even with a
            // score of zero. Example: attack 50, attack speed 1.2 and life progress 0.5 give a
            // score of 30. Targetability is checked here instead of the Dead state.
            float minAtk = float.NegativeInfinity;
            foreach (Entity e in player.Entities)
            {
                if (!e.IsTargetable)
                {
                    continue;
                }
                Attacker attacker = e as Attacker;
                if (attacker)
                {
                    float att = attacker.Attack * attacker.AttackSpeed * attacker.LifeProgress;
                    if (att > minAtk)
                    {
                        if (checker == null || checker(e))
                        {
                            minAtk = att;
                            result = e;
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Default AI rule: use the skill whenever it can be cast, with no target position;
        /// subclasses override it to choose a point.
        /// </summary>
        public virtual bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;
            return CanBeCasted;
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            if (Owner.OwnerType == SkillOwnerType.Entity)
            {
                // Assumes that an owner reporting the Entity type is an Entity instance; the cast
                // throws otherwise.
                EntityOwner = (Entity)Owner;
                AttackerOwner = EntityOwner as Attacker;
                MoverOwner = EntityOwner as Mover;
            }

            // Puts the last activation far in the past, so timing checks against it start with a
            // large gap.
            LastActivationTime = -1000f;

            FXPoolController.PreloadEffect(onActivateEffect);
        }

        public float TryGetValue(SkillInputType skillInput)
        {
            // Level 1 reads index 0 of the scaled value.
            return CalcStr(GetScriptableVal(skillInput), Level - 1);
        }

        public override void PostInitialize()
        {
            base.PostInitialize();

            myTeam = EntityFactory.Instance.GetEntitiesOfTeam(Team);
            theirTeam = EntityFactory.Instance.GetEntitiesOfTeam(TeamOfEnemy);
        }

        public T GetScriptableSkill<T>(int id) where T : ScriptableSkill
        {
            if (EntityOwner != null)
            {
                // The explicit cast throws InvalidCastException if the skill with that id is not a
                // T.
                return (T)EntityOwner.GetSkill(id);
            }
            else
            {
                // Owners that are not entities get an error log and null.
                Debug.LogError("Null owner for multiple skills id");
                return null;
            }
        }

        public string GetScriptableVal(SkillInputType type, bool isOptional = false)
        {
            return GetScriptableValue(type, isOptional);
        }

        public void UseAfterTime(float time, Action method)
        {
            GameManager.instance.UseAfterTime(time, method);
        }

        protected override bool ActivateInternal(Vector3? pos)
        {
            bool activated = base.ActivateInternal(pos);

            // The effect and sound are spawned only when a position is given and the base
            // activation succeeded.
            if (pos != null && activated)
            {
                SpawnOnActivateEffect(pos.Value);
            }

            return activated;
        }

        protected virtual Transform SpawnOnActivateEffect(Vector3 pos)
        {
            Transform t = null;
            if (onActivateEffect)
            {
                // The effect is parented under the pool root at the cast point; the sound can play
                // even when no effect prefab is set, in which case the method returns null.
                t = FXPoolController.CreateFxEffect(onActivateEffect, FXPoolController.Transform, pos, Quaternion.identity);
            }

            if (onActivateSound)
            {
                AudioPool.instance.PlayEvent(onActivateSound, pos);
            }

            return t;
        }
    }
}
