/*
 * A damaging area spell that drops five meteors in a cross around the chosen point, one every
 * meteorsInterval seconds. ActivateInternal builds the impact list. ShootMeteors walks that list,
 * spawning a fall effect scaled to the secondary range and starting a MeteorHit for each point.
 * Each MeteorHit waits meteorHitWaitTime, then deals magic damage to enemy spell-targetable
 * entities in a rectangle, shakes the camera and plays the hit audio. Init must run first to set
 * damage and both ranges, and it raises damage by the attacker player's spell bonus.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameControllers;
using ZenleRix;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class MeteorShower : ScriptableSkill
    {
        public Transform meteorEffect;

        public Transform areaTargetMarker;

        public AudioEvent meteorHitAudio;

        public float meteorsInterval = 0.2f;
        public float meteorHitWaitTime = 0.1f;

        public float cameraShakeFactor = 0.4f;
        public float cameraShakeTime = 0.1f;

        private float dmg;
        private float explosionRange;
        private float secondaryExplosionRange;

        /// <summary>
        /// Reassigned on each cast; a ShootMeteors already running keeps enumerating the list
        /// object it started with.
        /// </summary>
        private List<Vector3> impactPositions = new List<Vector3>();

        public override Transform AreaTargetMarker
        {
            get { return areaTargetMarker; }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            dmg = CalcStr(GetScriptableVal(SkillInputType.Damage), Level - 1);
            explosionRange = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            secondaryExplosionRange = CalcStr(GetScriptableVal(SkillInputType.SecondaryExplosionRange), Level - 1);

            // Only attacker-role owners get the bonus: a SpellDamagePercBonus of 0.25 turns 100
            // damage into 125. The cast assumes Player is a PlayerAttacker in that role.
            if (owner.Player.Role == PlayerRole.Attack)
                dmg *= (1 + ((PlayerAttacker) owner.Player).SpellDamagePercBonus);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted)
                return false;

            if (EntityCategoryHelper.HasCategory(EntityOwner, EntityCategory.Hero))
            {
                Vector3 predictedSelectPos;
                // Same weighting as the ally buffs, but over enemy entities with explosionRange as
                // the radius: Spawn and Towers each double life, and Melee multiplies it by 1.5.
                var t = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner, enemyEntities, explosionRange,
                    x =>
                    {
                        float life = x.Life;
                        

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Spawn))
                            life *= 2;

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Towers))
                            life *= 2;

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
                            life *= 1.5f;

                        return life;
                    }, out predictedSelectPos);

                if (t)
                {
                    position = predictedSelectPos;
                    return true;
                }
            }

            return false;
        }

        public override Vector3 AutoAIMPos()
        {
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                // Falls back from the strongest attacker entity above 10 life, to the easternmost
                // attacker entity with no filter, and then to the owner's own position.
                var furthest = FindStrongestEntity(GameplayManager.instance.PlayerAttacker,
                    CheckIfCanBeTarget);

                if (furthest == null)
                    furthest = FindFurthestEntityToEast(GameplayManager.instance.PlayerAttacker, null);

                if (furthest == null)
                    return EntityOwner.Position;

                return furthest.Position;
            }

            return base.AutoAIMPos();
        }

        protected override bool ActivateInternal(Vector3? pos)
        {
            base.ActivateInternal(pos);

            var mainPos = pos.Value;

            impactPositions = new List<Vector3>();
            impactPositions.Add(mainPos);
            // With explosionRange 5 and a main point at the origin, the four outer impacts land at
            // x 4, x -5, z 3.5 and z -4, so the cross is uneven.
            impactPositions.Add(new Vector3(mainPos.x + explosionRange*0.8f, mainPos.y, mainPos.z));
            impactPositions.Add(new Vector3(mainPos.x - explosionRange, mainPos.y, mainPos.z));
            impactPositions.Add(new Vector3(mainPos.x, mainPos.y, mainPos.z + explosionRange*0.7f));
            impactPositions.Add(new Vector3(mainPos.x, mainPos.y, mainPos.z - explosionRange*0.8f));

            StartCoroutine(ShootMeteors());

            return true;
        }

        private IEnumerator ShootMeteors()
        {
            // One WaitForSeconds is reused for every step, and the wait comes before each meteor.
            // With the defaults, meteors appear at 0.2, 0.4, 0.6, 0.8 and 1.0 s after the cast,
            // and each hits 0.1 s later.
            var wait = new WaitForSeconds(meteorsInterval);
            foreach (var pos in impactPositions)
            {
                yield return wait;
                // The hit coroutine starts before the fall effect spawns, so each meteor's damage
                // lands meteorHitWaitTime after its effect appears.
                StartCoroutine(MeteorHit(pos));

                // play meteor fall effect
                var effect = FXPoolController
                    .CreateFxEffect<Transform>(meteorEffect, FXPoolController.Transform, pos,
                        Quaternion.identity);

                var group = effect.GetComponent<ScalabeParticleSystemGroup>();

                if (group)
                    group.Scale(secondaryExplosionRange);
            }
        }

        private IEnumerator MeteorHit(Vector3 pos)
        {
            yield return new WaitForSeconds(meteorHitWaitTime);

            // Each meteor searches with secondaryExplosionRange, not explosionRange, and without a
            // filter, so the team and targetability check happens in the loop.
            var entities = QuadTreeFinder.FindRect(pos.ToVec2XZ(),
                secondaryExplosionRange);

            // Impact rectangles can overlap, so an entity near the centre can be hit by several
            // meteors. The camera shake and hit audio after the loop run for every meteor, even
            // when nothing was found.
            foreach (var entity in entities)
            {
                if (entity.Team != Team && entity.IsTargetableBySpell)
                {
                    //dmg
                    entity.Controller.HandleHit(Owner, dmg.ToDmgInstance(DamageType.Magic), this);
                }
            }

            // cam shake
            DestroyableSingleton<CameraController>.instance.Shake(cameraShakeFactor, cameraShakeTime);

            // play hit audio
            AudioPool.instance.PlayEvent(meteorHitAudio, pos);
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            // Only entities above 10 life count as strongest-target candidates.
            return entity.Life > 10;
        }
    }
}
