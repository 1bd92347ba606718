/*
 * HeroPassive gives permanent percent bonuses to entities that the owner's origin player creates
 * after the skill initializes. Init reads four bonus percentages and parses the target categories
 * and fraction from text values, then subscribes OnEntityCreated to the player's onEntityCreated
 * event. Each new entity that is not a hero or a boss, and that matches the categories and the
 * fraction, goes to ApplyBoost. OnDestroy removes the subscription. Entities that already exist
 * when Init runs never pass through OnEntityCreated, so they are not boosted.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using System;
    using Core.Enums;
    using Core.InGameModels.Statistics;
    using UnityEngine;

	public class HeroPassive : ScriptableSkill
	{
        private EntityCategory targetCategories;
        private EntityFraction targetFraction;
        
        /// <summary>
        /// Percent bonuses read in Init. A value of 0 means ApplyBoost adds no boost of that kind.
        /// </summary>
        protected float procentBonusRange;
        protected float procentBonusHp;
        protected float procentBonusDmg;
        protected float procentBonusAS;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // The extra true argument is passed to GetScriptableVal for every hero passive input.
            this.procentBonusAS = this.CalcStr(this.GetScriptableVal(SkillInputType.HeroPassiveASBonus, true), this.Level - 1);
            this.procentBonusDmg = this.CalcStr(this.GetScriptableVal(SkillInputType.HeroPassiveDmgBonus, true), this.Level - 1);
            this.procentBonusHp = this.CalcStr(this.GetScriptableVal(SkillInputType.HeroPassiveHPBonus, true), this.Level - 1);
            this.procentBonusRange = this.CalcStr(this.GetScriptableVal(SkillInputType.HeroPassiveRangeBonus, true), this.Level - 1);
            
            // Semicolons are removed, and then the text is read as a comma-separated list of
            // EntityCategory names. For example "Melee,Towers;" becomes Melee | Towers.
            string categoryVal = this.GetScriptableVal(SkillInputType.HeroPassiveTargetCategories, true).Replace(";", string.Empty);

            // The value "0" means no category was set, so the default Units is used. Enum.Parse
            // throws if a name does not match an EntityCategory member.
            if (!categoryVal.Equals("0"))
            {
                string[] categories = categoryVal.Split(',');
                EntityCategory targetCategoriesCache = EntityCategory.None;

                for (int i = 0; i < categories.Length; i++)
                {
                    targetCategoriesCache |= (EntityCategory)Enum.Parse(typeof(EntityCategory), categories[i]);
                }
 
                this.targetCategories = targetCategoriesCache;
            }
            else
            {
                this.targetCategories = EntityCategory.Units;
            }

            string fractionVal = this.GetScriptableVal(SkillInputType.HeroPassiveTargetFraction, true).Replace(";", string.Empty);

            // A single EntityFraction name, with "0" meaning every fraction.
            if (!fractionVal.Equals("0"))
            {
                this.targetFraction = (EntityFraction)Enum.Parse(typeof(EntityFraction), fractionVal);
            }
            else
            {
                this.targetFraction = EntityFraction.All;
            }

            // The subscription keeps this skill receiving creation events from the player until
            // OnDestroy unsubscribes it.
            this.EntityOwner.OriginPlayer.onEntityCreated += OnEntityCreated;
        }

        /// <summary>
        /// Unity calls this when the component is destroyed. The null checks avoid failing when the
        /// owner or its player is already gone.
        /// </summary>
        private void OnDestroy()
        {
            if (this.EntityOwner   != null &&
                this.EntityOwner.OriginPlayer != null)
            {
                this.EntityOwner.OriginPlayer.onEntityCreated -= this.OnEntityCreated;
            }
        }

        private void OnEntityCreated(Entity entity)
        {
            // Heroes and bosses are never boosted, even when their categories match.
            if (!entity.IsHero && !entity.IsBoss && entity.HasCategory(this.targetCategories))
            {
                if (this.targetFraction == EntityFraction.All ||
                    entity.Fraction == this.targetFraction)
                {
                    this.ApplyBoost(entity);
                }
            }
        }

        /// <summary>
        /// Only Movers receive bonuses. Each non-zero percent becomes a boost with infinite
        /// duration and stack 1. The boosts are keyed by a shared MultiSourceStackableBoostId
        /// instead of this skill's hash code. The method is virtual, so subclasses can change what
        /// a matching entity receives.
        /// </summary>
        protected virtual void ApplyBoost(Entity entity)
        {
            if (!(entity is Mover))
            {
                return;
            }

            if (this.procentBonusAS != 0f)
            {
                var entityBoost = new EntityBoost(
                    this.procentBonusAS,
                    true,
                    BoostValueType.Percent,
                    BoostType.ASpeed,
                    float.PositiveInfinity,
                    this.Owner,
                    this,
                    "HeroPassiveBonusAS",
                    MultiSourceStackableBoostId.HeroPassiveBonusAS,
                    1);
                
                entity.AddEntityBoost(entityBoost);
            }

            if (this.procentBonusDmg != 0f)
            {
                var entityBoost = new EntityBoost(
                    this.procentBonusDmg,
                    true,
                    BoostValueType.Percent,
                    BoostType.Attack,
                    float.PositiveInfinity,
                    this.Owner,
                    this,
                    "HeroPassiveBonusDmg",
                    MultiSourceStackableBoostId.HeroPassiveBonusDmg,
                    1);
                
                entity.AddEntityBoost(entityBoost);
            }

            if (this.procentBonusRange != 0f)
            {
                var entityBoost = new EntityBoost(
                    this.procentBonusRange,
                    true,
                    BoostValueType.Percent,
                    BoostType.AttackRange,
                    float.PositiveInfinity,
                    this.Owner,
                    this,
                    "HeroPassiveBonusRange", 
                    MultiSourceStackableBoostId.HeroPassiveBonusRange,
                    1);
                
                entity.AddEntityBoost(entityBoost);
            }

            if (this.procentBonusHp != 0f)
            {
                var entityBoost = new EntityBoost(
                    this.procentBonusHp,
                    true,
                    BoostValueType.Percent,
                    BoostType.Life,
                    float.PositiveInfinity,
                    this.Owner,
                    this,
                    "HeroPassiveBonusHP",
                    MultiSourceStackableBoostId.HeroPassiveBonusHP,
                    1);
                
                entity.AddEntityBoost(entityBoost);
            }
        }
	}
}
