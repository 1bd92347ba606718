/*
 * Turns up to a level-scaled number of enemy units inside a circle into a morph effect. Each
 * affected unit takes magic damage of a thousand times its maximum life, pooled effects spawn in
 * its place, and ForceDissappear removes it. Init reads the circle radius and the unit cap once,
 * and the cast, the AI check and the aim fallback all use them. Heroes, bosses, buildings,
 * obstacles, allies and units not targetable by spells are always skipped.
 */
using UnityEngine;
using Core.InGameModels.Skills;
using QTree;
using Core.Enums;
using Core.Delegates;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.InGameModels;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class Polymorph : ScriptableSkill {
		public Transform explosion;
		public Transform areaTargetMarker;
		public Transform morphExplosion;
		public Transform morphPrefab;
		public AudioEvent morphVoice;

		/// <summary>
		/// Both are read in Init from the scriptable values for Level - 1. range is the circle
		/// radius and also the scale given to the explosion effect; entityCount caps how many units
		/// one cast morphs.
		/// </summary>
		float range;
		float entityCount;

		public override Transform AreaTargetMarker { get { return areaTargetMarker; } }

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.range = CalcStr(GetScriptableVal(global::Core.Enums.SkillInputType.ExplosionRange), Level - 1);
			this.entityCount = CalcStr(GetScriptableVal(global::Core.Enums.SkillInputType.EntityCount), Level - 1);
		}
		public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position) {
			position = null;

			if (!CanBeCasted) return false;

			// Only hero owners let the AI cast it. Candidates are enemy movers that are neither
			// heroes nor bosses, ranked highest priority first, so the cast point starts on the
			// top-ranked unit.
			if (EntityCategoryHelper.HasCategory(EntityOwner, EntityCategory.Hero)) {
				Vector3 pos;
				if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(
					EntityOwner, enemyEntities.Where(x => (x is Mover) && !x.IsHero && !x.IsBoss),
					this.range,
					(x) => {
						// Priority is current life, times 1.5 for melee units, so a melee unit at
						// 200 life (300) outranks a ranged unit at 250.
						float priority = x.Life;
						if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
							priority *= 1.5f;
						return priority;
					},
					out pos, ascendingOrder: false)) {
					position = pos;
					return true;
				}
			}
			return false;
		}

		public override Vector3 AutoAIMPos() {
			// For the defending team, aims at the strongest attacker entity above 10 life that is
			// not a hero. Failing that, it aims at the non-hero furthest east, and finally at the
			// owner's own position.
			if (this.Owner.Team == GameplayManager.instance.PlayerDefender.Team) {
				Entity enemyStuff = FindStrongestEntity(GameplayManager.instance.PlayerAttacker, CheckIfCanBeTarget);

				if (enemyStuff == null)
					enemyStuff = FindFurthestEntityToEast(GameplayManager.instance.PlayerAttacker, CheckIfItNotAHero);

				if (enemyStuff == null)
					return this.EntityOwner.Position;

				return enemyStuff.Position;
			}

			return base.AutoAIMPos();
		}

		protected override bool ActivateInternal(Vector3? position) {
			base.ActivateInternal(position);

			// A position is required here; position.Value throws when none is given.
			var pos = position.Value;
			Transform explo = FXPoolController.CreateFxEffect(explosion, FXPoolController.Transform, pos, Quaternion.identity);
			var scalableVfx = explo.GetComponent<ScalabeParticleSystemGroup>();
			if (scalableVfx) {
				scalableVfx.Scale(this.range);
			}

			var hitEntities = QuadTreeFinder.FindCircle(pos.ToVec2XZ(), this.range);
			int couter = 0;
			foreach (var entity in hitEntities) {
				if (!entity.IsTargetableBySpell || entity.Team == this.Owner.Team || entity.IsBuilding 
					|| entity.IsHero || entity.IsBoss || entity.IsObstacle)
					continue;
				couter++;
				// HandleHit with MaxLife * 1000 magic damage runs first. The morph effects then
				// spawn at the unit's position and rotation, before ForceDissappear removes it.
				entity.Controller.HandleHit(this.Owner, (entity.MaxLife *1000).ToDmgInstance(DamageType.Magic), this);
				FXPoolController.CreateFxEffect(morphExplosion, FXPoolController.Transform, entity.Position, Quaternion.identity);
				FXPoolController.CreateFxEffect(morphPrefab, FXPoolController.Transform, entity.Position, entity.RotationRoot.rotation);
				entity.ForceDissappear();

				// The cap is checked after counting, so with entityCount 3 the loop stops right
				// after the third morphed unit; skipped entities do not count.
				if (couter >= this.entityCount) break;
			}
			// The voice plays once per cast, and only if at least one unit was morphed.
			if (couter > 0)
                ZenleRix.AudioPool.instance.PlayEvent(this.morphVoice, pos);
			return true;
		}

		bool CheckIfItNotAHero(Entity entity) {
			return !EntityCategoryHelper.HasCategory(entity, EntityCategory.Hero);
		}

		bool CheckIfCanBeTarget(Entity entity) {
			return entity.Life > 10
				&& !EntityCategoryHelper.HasCategory(entity, EntityCategory.Hero);
		}
	}
}
