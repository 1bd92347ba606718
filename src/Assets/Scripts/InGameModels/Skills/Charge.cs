/*
 * Gives the owner a growing move-speed bonus while it keeps running, then turns that bonus into
 * attack when it starts an attack. Entering the Run state starts a charge and records the time.
 * Once per second a coroutine measures how far the owner moved, and while the charge lasts it adds
 * a new percent speed boost whenever the bonus value changes. When an attack reaches Preloading,
 * the extra move speed is converted into a flat attack boost. That attack boost is removed when
 * the Launching stage ends or when running starts again.
 */
using System.Collections;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Assets.Scripts.InGameModels.Skills
{
	public class Charge : ScriptableSkill
	{
		float lastRunStateTime;
		bool inCharge;

		float currentRunVelocity;
		Vector3 lastPosition;
		EntityBoost currentSpeedBuff;

		float timeToMaxSpeed;
		float speedToBonusDamageRatio;

		float maxBonusMoveSpeed;
		float minBonusMoveSpeed;

		float currentAttackBonus;
		EntityBoost currentAttackBuff;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);

			// All setup is skipped when the owner is not a mover, so such owners get no event
			// subscriptions and no velocity tracking.
			if (MoverOwner != null)
			{
				minBonusMoveSpeed = CalcStr(GetScriptableVal(SkillInputType.BoostStrength, false), Level - 1);
				maxBonusMoveSpeed = CalcStr(GetScriptableVal(SkillInputType.MaxBonus, false), Level - 1);
				speedToBonusDamageRatio = CalcStr(GetScriptableVal(SkillInputType.Damage, false), Level - 1);
				timeToMaxSpeed = CalcStr(GetScriptableVal(SkillInputType.WorkTime, false), Level - 1);

				AttackerOwner.onStateChanged += OnEntityStateChanged;
				AttackerOwner.onAttackStageChanged += OnAttackStageChanged;

				// The coroutine loops forever with no exit, so it runs for as long as this
				// component keeps it alive.
				StartCoroutine(VelocityTrack());
			}
		}

		IEnumerator VelocityTrack()
		{
			var w = new WaitForSeconds(1f);
			lastPosition = MoverOwner.Position;
			while (true)
			{
				if (MoverOwner.State == EntityState.Run)
				{
					var moverPosition = MoverOwner.Position;
					// This is the distance moved over about one second (the wait below), so it
					// approximates units per second.
					currentRunVelocity = (moverPosition - lastPosition).magnitude;

					if (currentRunVelocity > 1 && inCharge)
					{
						// Lerp clamps its factor to 0..1, so the bonus rises from min to max over
						// timeToMaxSpeed seconds and then stays at max. For example, with min 10,
						// max 50 and a 4 s ramp, 2 s into the run gives 30.
						var newBonus = Mathf.Lerp(minBonusMoveSpeed, maxBonusMoveSpeed, (Time.time - lastRunStateTime) / timeToMaxSpeed);
						// Comparing with Approximately avoids creating a new boost when the value
						// is effectively unchanged.
						if (currentSpeedBuff == null || !Mathf.Approximately(newBonus, currentSpeedBuff.Value))
						{
							currentSpeedBuff = new EntityBoost(newBonus, true,
								BoostValueType.Percent, BoostType.MSpeed, float.PositiveInfinity, Owner, this, 
								"ChargeBonusMS", PrecomputedHashCode);
							
							EntityOwner.AddEntityBoost(currentSpeedBuff);
						}
					}
				}
		
				lastPosition = MoverOwner.Position;
				yield return w;
			}
		}

		void OnAttackStageChanged(Entity attacker, AttackStage old, AttackStage current)
		{
			// The attack bonus lasts only until the attack leaves the Launching stage.
			if (old == AttackStage.Launching)
			{
				if (currentAttackBuff != null)
				{
					EntityOwner.RemoveEntityBoost(currentAttackBuff);
					currentAttackBuff = null;
				}
			}
			if (current == AttackStage.Preloading)
			{
				if (inCharge)
				{
					inCharge = false;
					
					if (currentSpeedBuff != null)
					{
						// This is read before the speed boost is removed, so MoveSpeed still
						// includes it. For example, a ratio of 0.1, speed 6 against a base of 4,
						// and base attack 20 give 0.1 × 2 × 20 = 4.
						currentAttackBonus = speedToBonusDamageRatio * (MoverOwner.MoveSpeed - MoverOwner.BaseMoveSpeed) * MoverOwner.BaseAttack;
						EntityOwner.RemoveEntityBoost(currentSpeedBuff);
						currentSpeedBuff = null;
						
						// If the speed is not above base, no attack boost is added.
						if (currentAttackBonus > 0)
						{
							currentAttackBuff = new EntityBoost(currentAttackBonus, true,
								BoostType.Attack, float.PositiveInfinity, Owner, null,
								"ChargeBonusAttack", PrecomputedHashCode);
							
							EntityOwner.AddEntityBoost(currentAttackBuff);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Any new Run state clears a leftover attack boost, so charge bonuses never stack.
		/// </summary>
		void OnEntityStateChanged(Entity target, EntityState before, EntityState after)
		{
			if (after == EntityState.Run)
			{
				lastRunStateTime = Time.time;
				inCharge = true;

				if (currentAttackBuff != null)
				{
					EntityOwner.RemoveEntityBoost(currentAttackBuff);
					currentAttackBuff = null;
				}
			}
			else
			{
				// Leaving Run does not clear inCharge. Only the Preloading stage ends a charge.
				lastRunStateTime = float.NegativeInfinity;
			}
		}
	}
}
