/*
 * Drives one Entity every frame: Unity's Update calls UpdateController, which stops on death, game
 * end or a cleared IsUpdating flag. Otherwise it applies regeneration once per second and ticks
 * damage-over-time instances, then, unless the entity is stunned, fires the basic skill on its
 * cooldown. Hits and heals come in through HandleHit and HandleHeal, which change LostLife, raise
 * the entity's events and set the Dead state once life reaches zero. A static dictionary links
 * each Entity to its controller. Initialize fills that entry and subscribes to state changes, and
 * OnDestroy undoes both.
 */
using Assets.Scripts.InGameModels;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.Factory;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InGameModels.Skills.ScriptableSkills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameControllers
{
	public class EntityController : MonoBehaviour
	{
		public EntityAIController AIController { get; private set; }
		public Entity Entity { get; set; }
		public bool IsUpdating { get; set; }

		private float lastRegenTime;
		private float lastUseSkillTime;
		/// <summary>
		/// Shared by all controllers. HealEntity uses the indexer, so it throws
		/// KeyNotFoundException for an unregistered entity, while FindController logs a warning and
		/// returns false.
		/// </summary>
		public static Dictionary<Entity, EntityController> mapEntityToControllers = new Dictionary<Entity, EntityController>();

		public static void HealEntity(SkillOwner supporter, Entity victim, float heal, Skill skill)
		{
			mapEntityToControllers[victim].HandleHeal(supporter, heal, skill);
		}

		public static bool FindController(Entity entity, out EntityController controller)
		{
			controller = null;
			if(!mapEntityToControllers.TryGetValue(entity, out controller)){
				Debug.LogWarning("Unable to find controller for " + entity);
				return false;
			}
			return true;
		}

		public virtual void Initialize(Entity entity)
		{
			this.Entity = entity;

			if(!GameplayManager.IsInReplay){
				// No AI controller is created during replay, so AIController is not set there.
				AIController = EntityAIControllerFactory.Create(this);
			}

			// The indexer overwrites any earlier entry for the same Entity, so the most recently
			// initialized controller wins.
			mapEntityToControllers[Entity] = this;
			this.IsUpdating = true;
			// With zero, the basic skill fires on the first update in which Time.time is above
			// zero.
			this.lastUseSkillTime = 0;
			this.Entity.onStateChanged += OnEntityStateChange;
		}

        public virtual bool UpdateController() {
			if (!IsUpdating)
            {
				return false;
			}

            // Life below 1 already counts as dead here, e.g. 0.4, although HandleHit and
            // HandleHeal only mark death at 0 or less.
            if (Entity.Life < 1)
            {
                Entity.State = EntityState.Dead;
                IsUpdating = false;
                return false;
            }

            if(GameplayManager.instance!=null && GameplayManager.instance.IsGameFinished)
            {
                IsUpdating = false;
                return false;
            }

			// Regeneration and damage over time still run while stunned, because the stun check
			// comes after them.
			UpdateRegeneration();

			UpdateDpsDamage();

            if (Entity.IsStunned)
            {
                Entity.State = EntityState.Stay;
                return false;
            }

			//BasicSkill
			if(typeof(Entity) == Entity.GetType()){
				UpdateBasicSkill();
			}

            return true;
        }

        public void HandleHit(Core.InGameModels.Skills.SkillOwner attacker, DamageInstance dmg, Skill skill, HitAttribute hitAttribute = HitAttribute.Normal)
        {
            HandleHit(attacker, new[] { dmg }, skill, hitAttribute);
        }

        // Fake bullet from skill should consume instance without calling this function.
        public void HandleHit(Core.InGameModels.Skills.SkillOwner attacker, DamageInstance[] dmg, Skill skill, HitAttribute hitAttribute = HitAttribute.Normal)
        {
			// This returns before any damage, event or state change.
			if((hitAttribute & HitAttribute.FakeBulletFromSkill) != 0)
				return;
            bool forceStopCalculations = false;
            // The flag is set if at least one instance is not over-time. A hit made only of
            // over-time instances, or an empty array, skips the bleed, dodge and stun steps below.
            for (int i = 0; i < dmg.Length; i++)
            {
                DamageInstance instance = dmg[i];
                if ((instance.attribute & DamageAttribute.OverTime) == 0)
                {
                    forceStopCalculations = true;
                    break;
                }
            }

            if(forceStopCalculations && (hitAttribute & HitAttribute.Missed) == 0){
                if (Entity.IsBleeding)
                {
                    hitAttribute |= HitAttribute.Critical;
                }

				if(Entity as Core.InGameModels.Mover != null){
					var mover = (Entity as Core.InGameModels.Mover);
					// The dodge roll is refreshed for each direct hit before CanDodge is read.
					mover.RefreshDodgeRandomValue();
					if(mover.CanDodge){
						hitAttribute |= HitAttribute.Dodged;
					}
				}

                // A stun needs the Stun flag and no dodge. Only a StunShoot skill yields a
                // duration, and any other skill gives 0, so no boost is added.
                if(Entity.CanBeStunned && (hitAttribute & HitAttribute.Stun) != 0 && (hitAttribute & HitAttribute.Dodged) == 0)
                {
                    var stunSkill = skill as StunShoot;
                    float duration = stunSkill != null ? stunSkill.TryGetValue(SkillInputType.StunDuration) : 0;
                    if(duration > 0)
                        Entity.AddEntityBoost(new EntityBoost(1f, false, BoostType.Stunned, duration, attacker, skill, skill.SkillName, skill.PrecomputedHashCode, 1));
                }
            }

			// The damage calculation receives the final flags, including any Critical or Dodged
			// flags added above.
			float lostLife = Entity.CalculateReceivedDmg(attacker, dmg, skill, hitAttribute);
            if (lostLife > 0)
            {
                Entity.LostLife += lostLife;
				Core.InGameModels.Mover moverAttacker = attacker as Core.InGameModels.Mover;
				// Lifesteal heals the attacker by a share of the life lost, e.g. 20 lost with a
				// multiplier of 0.25 heals 5. It applies only to manual attack skills that the
				// player cannot use.
				if (moverAttacker != null && moverAttacker.LifeStealMultiplier > 0f && skill != null && skill.UsageType == SkillUsageType.Manual && skill.Category == SkillCategory.Attack && !skill.IsUsableByPlayer)
				{
					moverAttacker.Controller.HandleHeal(moverAttacker, lostLife * moverAttacker.LifeStealMultiplier, skill);
				}
            }

            // The event is raised even when no life was lost.
            Entity.CallHandleHitEvent(attacker, Entity, dmg, lostLife, hitAttribute, skill);

            if (Entity.Life <= 0 && Entity.State != EntityState.Dead)
            {
                Entity.State = EntityState.Dead;
            }
        }

        public void HandleHeal(Core.InGameModels.Skills.SkillOwner skillOwner, float heal, Skill skill)
        {
            // A negative heal raises LostLife. Negative LifeRegen therefore damages through this
            // path, which is why death is checked here as well.
            Entity.LostLife -= heal;
            Entity.CallHandleHealEvent(skillOwner, Entity, heal, skill);

            if (Entity.Life <= 0 && Entity.State != EntityState.Dead)
            {
                Entity.State = EntityState.Dead;
            }
        }

        public void HandleEntityBoost(EntityBoost boost)
        {
            Entity.AddEntityBoost(boost);
        }

        public void HandleRemoveEntityBoost(EntityBoost boost)
        {
            Entity.RemoveEntityBoost(boost);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
		protected virtual void OnDestroy(){
			if(Entity != null){
				Entity.onStateChanged -= OnEntityStateChange;
				// The entry must be removed here, or HealEntity and FindController would reach a
				// destroyed controller. A later controller registered for the same Entity keeps its entry.
				EntityController registered;
				if(mapEntityToControllers.TryGetValue(Entity, out registered) && registered == this)
					mapEntityToControllers.Remove(Entity);
			}
		}

		protected void Update(){
			UpdateController();
		}

		private void OnEntityStateChange(Entity target, EntityState before, EntityState after)
		{
			// The camera shakes only on the transition into Dead, and only for buildings.
			if (before != EntityState.Dead && after == EntityState.Dead && target.IsBuilding)
			{
				CameraController.instance.Shake(0.5f, 0.3f);
			}
		}

		private void UpdateBasicSkill()
		{
			var skill = Entity.BasicSkill;
			if (skill != null)
			{				
                if (lastUseSkillTime < Time.time){

					// For example, at Time.time 10 with a cooldown of 2, the skill next fires once
					// time passes 12.
					lastUseSkillTime = Time.time + skill.CoolDown;
					Entity.BasicSkill.Activate();
				}				
			}
		}

		private void UpdateDpsDamage()
		{			
            if (Entity.DpsInstances.Any()){
				Entity.UpdateDpsInstance();

				foreach (DpsInstance dps in Entity.DpsInstances)
                {
                    if (dps.CanDealDmage)
                    {
                        DamageInstance dmg = dps.ConsumeDmgInstance();
                        // Each ready instance goes through HandleHit as Normal, so its over-time
                        // flag alone decides whether the direct-hit steps are skipped.
                        HandleHit(dps.Attacker, dmg, dps.Source, HitAttribute.Normal);
                    }
                }				
            }				
		}

		private void UpdateRegeneration()
		{
			// This ticks at most once per second and heals LifeRegen per tick, so a LifeRegen of 3
			// gives 3 life per second. Values within 0.001 of zero are skipped.
			if (lastRegenTime + 1 < Time.time)
			{
				lastRegenTime = Time.time;
				if (Mathf.Abs(Entity.LifeRegen) > 0.001f)
					HandleHeal(Entity, Entity.LifeRegen, null);
			}
		}
	}
}
