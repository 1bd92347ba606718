/*
 * Grants the owner a timed vampirism boost and shows a heal effect on its hits. Activation adds
 * the boost and hooks the owner's attack stages. Each launched attack hooks the current target's
 * hit event, and the first hit that target takes from the owner unhooks it and plays the effect.
 */
using System.Collections.Generic;
using Core.Delegates;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills.ScriptableSkills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class VampireRage : ScriptableSkill
	{
		public Transform vampireHealFX;
		private float duration;
		private float lifeStealProcent;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
			lifeStealProcent = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
		}

		public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
		{
			position = default;
			// The AI casts this once the owner's life progress drops below 0.75, and it needs no
			// position.
			return EntityOwner.LifeProgress < 0.75f;
		}

		protected override bool ActivateInternal(Vector3? pos)
		{
			// Removing the handler before adding it keeps repeated casts from registering it
			// twice.
			MoverOwner.onAttackStageChanged -= OnAttackStageChanged;
			MoverOwner.onAttackStageChanged += OnAttackStageChanged;
			MoverOwner.Controller.HandleEntityBoost(new EntityBoost(lifeStealProcent, true, BoostType.Vampirism, duration, Owner, this,
				nameof(VampireRage), PrecomputedHashCode, 1));
			return true;
		}

		private void OnDestroy()
		{
			if (MoverOwner)
			{
				MoverOwner.onAttackStageChanged -= OnAttackStageChanged;
			}
		}

		private void OnAttackStageChanged(Entity attacker, AttackStage old, AttackStage current)
		{
			if (current != AttackStage.Launching)
			{
				return;
			}

			if (MoverOwner.ValidTarget)
			{
				MoverOwner.AttackTarget.onHandleHit += OnTargetHandleHit;
			}
		}

		private void OnTargetHandleHit(SkillOwner attacker, Entity victim, Assets.Scripts.InGameModels.DamageInstance[] dmg, float finalDmg, Skill skill,
			HitAttribute attribute)
		{
			if (MoverOwner == attacker as Entity)
			{
				victim.onHandleHit -= OnTargetHandleHit;
				// The effect plays only when LifeStealMultiplier times the final damage is
				// positive, so zero damage or a zero multiplier shows nothing.
				if (MoverOwner.LifeStealMultiplier * finalDmg > 0)
				{
					FXPoolController.CreateFxEffect<Transform>(vampireHealFX, MoverOwner.Trans, MoverOwner.Position, Quaternion.identity);
				}
			}
		}
	}
}
