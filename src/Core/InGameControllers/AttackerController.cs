using System;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using QTree;
using UnityEngine;

namespace Core.InGameControllers
{
	/// <summary>
	/// Runs an attacker's attacks and casts once a frame, on top of EntityController's regeneration
	/// and damage over time. The AI (or the replay) picks the target and the skills; this class
	/// turns them into the timed stages the view plays:
	/// an attack goes Preloading (until the first hit), Launching (the hits of the attack view land
	/// at their scaled delays, each activating the basic skill) and Idling (the rest of the attack
	/// cooldown), then starts again while the target stays in range; a cast goes PreCast (the
	/// scaled cast delay), Cast (the skill activates) and back to Idle after the scaled cast
	/// duration. An armed trap triggers instead on the first enemies that come in range.
	/// </summary>
	public class AttackerController : EntityController
	{
		protected Attacker attacker;

		private int firedHits;

		public override void Initialize(Entity entity)
		{
			base.Initialize(entity);
			attacker = (Attacker)entity;
		}

		public override bool UpdateController()
		{
			if (!base.UpdateController())
			{
				StopActions();
				return false;
			}

			if (attacker.IsTrap)
			{
				UpdateTrap();
				return true;
			}

			UpdateCast();
			UpdateAttack();
			return true;
		}

		/// <summary>
		/// Uses a skill of the attacker, optionally at a position; onCasted hears whether the skill
		/// activated. The use is announced to the attacker's onUseSkill listeners (the recorder).
		/// A trap activates the skill at once; other attackers take it as their skill target and
		/// cast it from their next update (or queue it behind the cast in progress).
		/// </summary>
		public void UseSkill(Skill skill, Vector3? pos = null, Action<Skill, bool> onCasted = null)
		{
			if (skill == null)
			{
				Debug.LogWarning("UseSkill without a skill on " + attacker);
				return;
			}

			attacker.CallOnUseSkillEvents(skill, pos);

			SkillTarget target = new SkillTarget(skill, pos, onCasted);
			if (attacker.IsTrap)
			{
				target.Activate();
				return;
			}

			if (attacker.ValidSkillTarget || attacker.IsCastingSkill)
			{
				attacker.QueueSkill(target);
			}
			else
			{
				attacker.SkillTarget = target;
			}
		}

		/// <summary>
		/// Ends the attack and the cast in progress (death, stun, end of the battle). A skill
		/// waiting to be cast stays and is cast once the attacker can act again.
		/// </summary>
		protected virtual void StopActions()
		{
			if (attacker.CurrentAttackStage != AttackStage.NoAttack)
			{
				attacker.CurrentAttackStage = AttackStage.NoAttack;
			}
			if (attacker.CurrentCastStage != CastStage.Idle)
			{
				attacker.CurrentCastStage = CastStage.Idle;
			}
			attacker.HardRotationDirection = 0;
			attacker.SoftRotationDirection = 0;
			if (attacker.State == EntityState.Attack || attacker.State == EntityState.Cast || attacker.State == EntityState.Rotate)
			{
				attacker.State = EntityState.Stay;
			}
		}

		protected virtual void UpdateCast()
		{
			switch (attacker.CurrentCastStage)
			{
				case CastStage.Idle:
					if (!attacker.ValidSkillTarget || !attacker.CanCast)
					{
						return;
					}
					// A launched attack is let finish; an idling one gives way to the cast.
					if (attacker.CurrentAttackStage == AttackStage.Launching)
					{
						return;
					}
					if (attacker.CurrentAttackStage != AttackStage.NoAttack)
					{
						attacker.CurrentAttackStage = AttackStage.NoAttack;
					}
					attacker.CurrentCastStage = CastStage.PreCast;
					attacker.State = EntityState.Cast;
					goto case CastStage.PreCast;

				case CastStage.PreCast:
					if (Time.time >= attacker.LastPreCastTime + attacker.ScaledCastDelayTime)
					{
						attacker.CurrentCastStage = CastStage.Cast;
						if (attacker.ValidSkillTarget)
						{
							attacker.ActivateSkillTarget();
						}
						goto case CastStage.Cast;
					}
					return;

				case CastStage.Cast:
					if (Time.time >= attacker.LastPreCastTime + attacker.ScaledCastDuration)
					{
						attacker.CurrentCastStage = CastStage.Idle;
						if (attacker.State == EntityState.Cast)
						{
							attacker.State = EntityState.Stay;
						}
					}
					return;
			}
		}

		protected virtual void UpdateAttack()
		{
			if (attacker.IsCastingSkill)
			{
				return;
			}

			switch (attacker.CurrentAttackStage)
			{
				case AttackStage.NoAttack:
					if (!TryStartAttack() && attacker.State == EntityState.Attack)
					{
						attacker.State = EntityState.Stay;
					}
					return;

				case AttackStage.Preloading:
					// The wind-up is given up when the target is lost or the attacker cannot attack
					// any more; no hit has landed yet.
					if (!attacker.ValidTarget || !attacker.CanAttack)
					{
						CancelAttack();
						return;
					}
					RotateTowards(attacker.AttackTarget.Position);
					if (Time.time >= attacker.LastAttackPreloadTime + attacker.ScaledAttackPreloadDuration)
					{
						attacker.CurrentAttackStage = AttackStage.Launching;
						goto case AttackStage.Launching;
					}
					return;

				case AttackStage.Launching:
					FireDueHits();
					if (firedHits >= attacker.HitAmountPerAttack && Time.time >= attacker.LastAttackLaunchTime + attacker.ScaledAttackLaunchDuration)
					{
						attacker.CurrentAttackStage = AttackStage.Idling;
						goto case AttackStage.Idling;
					}
					return;

				case AttackStage.Idling:
					if (Time.time >= attacker.LastAttackIdleTime + attacker.ScaledAttackIdleDuration)
					{
						attacker.CurrentAttackStage = AttackStage.NoAttack;
						goto case AttackStage.NoAttack;
					}
					return;
			}
		}

		/// <summary>
		/// Starts an attack on the target when it is valid, in range and in sight and the attacker
		/// can attack; a target in range is turned to first.
		/// </summary>
		protected bool TryStartAttack()
		{
			if (!attacker.ValidTarget || attacker.CurrentAttackView == null)
			{
				EndRotation();
				return false;
			}

			Entity target = attacker.AttackTarget;
			if (!attacker.HasInRange(target))
			{
				EndRotation();
				return false;
			}

			bool facing = RotateTowards(target.Position, true);
			if (attacker.HardRotationDirection != 0)
			{
				return false;
			}
			if (!facing && !attacker.HasInSight(target))
			{
				return false;
			}
			if (!attacker.CanAttack)
			{
				return false;
			}

			attacker.UseRandomAttackType();
			if (attacker.CurrentAttackView == null)
			{
				return false;
			}

			firedHits = 0;
			attacker.CurrentHitIndex = 0;
			attacker.CurrentAttackStage = AttackStage.Preloading;
			attacker.State = EntityState.Attack;
			return true;
		}

		protected void CancelAttack()
		{
			attacker.CurrentAttackStage = AttackStage.NoAttack;
			if (attacker.State == EntityState.Attack)
			{
				attacker.State = EntityState.Stay;
			}
		}

		/// <summary>
		/// Lands every hit of the attack whose scaled delay since the wind-up began has passed,
		/// rolling the hit's critical, miss and stun values first. Hits on a target that became
		/// invalid are skipped.
		/// </summary>
		private void FireDueHits()
		{
			int hitAmount = attacker.HitAmountPerAttack;
			while (firedHits < hitAmount && Time.time >= attacker.LastAttackPreloadTime + attacker.GetRealHitDelayTime(firedHits))
			{
				attacker.CurrentHitIndex = firedHits;
				firedHits++;
				if (attacker.ValidTarget && attacker.BasicSkill != null)
				{
					attacker.RefreshAttackModifierValue();
					attacker.BasicSkill.Activate(null);
				}
			}
		}

		/// <summary>
		/// Turns the attacker's rotation root toward a point at its scaled rotation speed. With
		/// allowHardRotation, a turn wider than the view's hard rotation angle plays the hard
		/// rotation (Rotate state, during which the attacker neither moves nor attacks) when the
		/// view has rotation animations; other turns are soft. Returns true once the root faces
		/// the point.
		/// </summary>
		protected bool RotateTowards(Vector3 point, bool allowHardRotation = false)
		{
			Transform root = attacker.RotationRoot;
			if (root == null)
			{
				return true;
			}

			Vector3 direction = point - attacker.Position;
			direction.y = 0f;
			Vector3 forward = root.forward;
			forward.y = 0f;
			if (direction.sqrMagnitude < 0.0001f || forward.sqrMagnitude < 0.0001f)
			{
				EndRotation();
				return true;
			}

			float angle = Vector3.SignedAngle(forward, direction, Vector3.up);
			float absAngle = Mathf.Abs(angle);
			if (absAngle <= attacker.MinSoftRotationAngle || !attacker.CanRotate)
			{
				EndRotation();
				return absAngle <= attacker.MinSoftRotationAngle;
			}

			int sign = angle > 0f ? 1 : -1;
			if (allowHardRotation && attacker.CanHardRotate && absAngle > attacker.MinHardRotationAngle && !attacker.IsCastingSkill && attacker.CurrentAttackStage == AttackStage.NoAttack)
			{
				attacker.SoftRotationDirection = 0;
				attacker.HardRotationDirection = sign;
				attacker.State = EntityState.Rotate;
			}
			else
			{
				attacker.HardRotationDirection = 0;
				attacker.SoftRotationDirection = sign;
			}

			float step = attacker.ScaledRotationSpeed * Time.deltaTime;
			Quaternion look = Quaternion.LookRotation(direction, Vector3.up);
			root.rotation = Quaternion.RotateTowards(root.rotation, look, step);
			if (step >= absAngle)
			{
				EndRotation();
				return true;
			}
			return false;
		}

		private void EndRotation()
		{
			attacker.HardRotationDirection = 0;
			attacker.SoftRotationDirection = 0;
			if (attacker.State == EntityState.Rotate)
			{
				attacker.State = EntityState.Stay;
			}
		}

		/// <summary>
		/// An armed trap triggers on the enemies it can attack that come within its range: all of
		/// them for a multi-target trap, else the nearest. In a replay the recording triggers it.
		/// </summary>
		protected virtual void UpdateTrap()
		{
			if (GameplayManager.IsInReplay || !attacker.IsArmed || attacker.IsSleeping)
			{
				return;
			}

			List<Entity> candidates = QuadTreeFinder.FindRect(attacker.QuadTreePosition, attacker.AttackRange + attacker.Radius);
			List<Entity> targets = new List<Entity>();
			Entity nearest = null;
			float nearestSqrDistance = float.PositiveInfinity;
			foreach (Entity candidate in candidates)
			{
				if (candidate == null || candidate == attacker || !candidate.IsTargetable || candidate.Team == attacker.Team)
				{
					continue;
				}
				if (!EntityCategoryHelper.HasCategory(candidate, attacker.AttackTargetCategories) || !attacker.HasInRange(candidate))
				{
					continue;
				}
				targets.Add(candidate);
				float sqrDistance = (candidate.QuadTreePosition - attacker.QuadTreePosition).sqrMagnitude;
				if (sqrDistance < nearestSqrDistance)
				{
					nearestSqrDistance = sqrDistance;
					nearest = candidate;
				}
			}

			if (targets.Count == 0)
			{
				return;
			}

			Trap trap = attacker as Trap;
			if (trap != null && !trap.multiTarget)
			{
				targets = new List<Entity> { nearest };
			}
			attacker.Trigger(targets);
		}
	}
}
