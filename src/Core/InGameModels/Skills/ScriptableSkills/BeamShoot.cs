/*
 * Fires a beam attack. Each activation restarts a coroutine that waits initialDelay, hits the
 * current attack target, and then sweeps a line ahead of the mover every checkFreq seconds until
 * the attack VFX duration runs out. affectedUnits makes sure each entity is hit at most once per
 * activation. Damage is optional through dealDirectDamage. ApplyBuff is a hook that subclasses can
 * use on spell-targetable entities.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameControllers;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class BeamShoot : ScriptableSkill
	{
		[SerializeField] private float checkFreq = 1f;
		public float initialDelay = 0.25f;
		private float beamRadius;
	
		public bool dealDirectDamage;
		private float dealDamageDuration;

		HashSet<Entity> affectedUnits = new HashSet<Entity>();

		private Coroutine beamCouroutine;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			var range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange, true), Level - 1);
			// When no ExplosionRange is set (zero or less), the owner's radius is used as the
			// width passed to the line query.
			beamRadius = range > 0 ? range : EntityOwner.Radius;
		}

		protected override bool ActivateInternal(Vector3? pos)
		{
			base.ActivateInternal(pos);
			
			// Stopping the previous coroutine keeps only one beam running per skill.
			if (beamCouroutine != null)
				StopCoroutine(beamCouroutine);
			
			beamCouroutine = StartCoroutine(DealDamage());
			return true;
		}

		public void StopDamage()
		{
			if (beamCouroutine != null)
				StopCoroutine(beamCouroutine);
			beamCouroutine = null;
		}

		IEnumerator DealDamage()
		{
			var mover = MoverOwner;
			// The beam needs the current attack to declare VFX. Without it, the beam logs an error
			// and does nothing.
			if (!mover.CurrentAttackView.hasAttackVFX)
			{
				this.LogError(
					"Beam-typed attack required attack to have attack vfx declared");
				yield break;
			}
			
			affectedUnits.Clear();
			// The line query reaches 10 units past this range, and HasInRange later filters out
			// whatever lies beyond the real attack range.
			var range = mover.AttackRange + mover.Radius + 1;

			var duration = mover.CurrentAttackView.vfxDurationTime;
			var startTime = Time.time;

			yield return new WaitForSeconds(initialDelay);

			if (AttackerOwner.ValidTarget)
			{
				OnHitEntity(affectedUnits, AttackerOwner.AttackTarget);
			}
			
			// The duration counts from before the initial delay. For example, with a duration of
			// 1, a delay of 0.25 and checkFreq of 1, there is one sweep at 0.25 s, and the next
			// check at 1.25 s ends the loop.
			while (Time.time - startTime <= duration)
			{
				var near = QuadTreeFinder.FindInLine(mover.QuadTreePosition, mover.QuadTreePosition + 
					mover.Trans.forward.ToVec2XZ() * (range + 10f), beamRadius);
				for (int i = 0, count = near.Count; i < count; i++)
				{
					var entity = near[i];
					// Entities on the owner's team are skipped.
					if (entity.Team == Owner.Team)
						continue;
					if (!mover.HasInRange(entity))
						continue;
					
					OnHitEntity(affectedUnits, entity);
				}

				yield return new WaitForSeconds(checkFreq);
			}
		}

		void OnHitEntity(HashSet<Entity> affected, Entity entity)
		{
			if (affected.Contains(entity))
				return;

			affected.Add(entity);
			
			if (dealDirectDamage)
			{
				entity.Controller.HandleHit(Owner,
					MoverOwner.Attack.ToDmgInstance(MoverOwner.DamageType, DamageAttribute.Undodgable),
					this);
				affectedUnits.Add(entity);
				
				// A target left below 1 life is taken out of the set, so a later sweep can hit it
				// again.
				if (entity.Life < 1)
					affected.Remove(entity);
			}

			// Damage has already been dealt, so only the buff needs the entity to be
			// spell-targetable.
			if (!entity.IsTargetableBySpell)
				return;

			ApplyBuff(entity);
		}

		/// <summary>
		/// This does nothing here. Subclasses override it to add effects on hit.
		/// </summary>
		protected virtual void ApplyBuff(Entity entity)
		{
		}
	}
}
