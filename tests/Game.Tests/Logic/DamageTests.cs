// Damage as a battle deals it: Entity.CalculateReceivedDmg with the attacker's multipliers from the
// DamageModificationSystem and the statistics' boosts, and the stars a destruction progress gives.
using System;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Assets.Scripts.Utilities.DamageModificationSystem;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Statistics;
using Core.InitData;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class DamageTests : IDisposable
	{
		readonly Battlefield field = new Battlefield();

		public DamageTests()
		{
			DamageModificationSystem.Initialize();
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		Entity Tower()
		{
			// A single armour value of 10 and 20% physical resistance, the figures the worked
			// example uses.
			EntityInitData data = new EntityInitData { entityCodeName = "tower", packageName = "tower", armor = new List<float> { 10f } };
			data.entityCategories = new List<EntityCategory> { EntityCategory.Towers };
			data.resistanceInfo.Add(new ResistanceInfo(DamageType.Physic, 0.2f));
			return field.Spawn<Entity>(data);
		}

		Attacker Archer()
		{
			return field.Spawn<Attacker>(new AttackerInitData { entityCodeName = "archer", packageName = "archer" });
		}

		static EntityBoost Boost(BoostType type, float value)
		{
			return new EntityBoost(value, true, type, float.PositiveInfinity, null, null);
		}

		[Fact]
		public void CritArmourResistanceMultipliersAmplificationAndReductionFollowTheWorkedExample()
		{
			// The archer deals 1.5 times its damage to anything in the Towers category.
			DamageModificationSystem.AddCategoryDmgMultiplierDefinition("archer", new List<EntityToEntityDmgMultiplier>(),
				new List<EntityToCategoryDmgMultiplier> { new EntityToCategoryDmgMultiplier(EntityCategory.Towers, 1.5f) });
			Entity tower = Tower();
			Attacker archer = Archer();
			archer.AttackTarget = tower;
			archer.AddEntityBoost(Boost(BoostType.DamageAmplification, 0.5f));
			tower.AddEntityBoost(Boost(BoostType.DamageReduction, 0.25f));

			float dealt = tower.CalculateReceivedDmg(archer, new[] { new DamageInstance(50f, DamageType.Physic) }, null, HitAttribute.Critical);

			// (50 * 2 - 10) * 0.8 = 72; * 1.5 = 108; + 50% = 162; - 25% = 121.5
			Assert.Equal(121.5f, dealt, 3);
		}

		[Fact]
		public void DodgedHitsLandOnlyUndodgablePartsAndOverTimePartsTakeNeitherCritNorArmour()
		{
			Entity tower = Tower();
			// A direct 50 physical part, and a 20 fire part marked both over time and undodgable.
			DamageInstance[] dmg =
			{
				new DamageInstance(50f, DamageType.Physic),
				new DamageInstance(20f, DamageType.Fire, DamageAttribute.OverTime | DamageAttribute.Undodgable),
			};

			// The dodge drops the 50, and the 20 lands unchanged: crit does not double it, armour
			// does not cut it, and the tower resists only Physic.
			Assert.Equal(20f, tower.CalculateReceivedDmg(null, dmg, null, HitAttribute.Dodged | HitAttribute.Critical), 3);
			// A miss drops every part, the undodgable one included.
			Assert.Equal(0f, tower.CalculateReceivedDmg(null, dmg, null, HitAttribute.Missed));
			// Armour above the hit leaves nothing of a direct part, never a negative amount.
			tower.AddEntityBoost(Boost(BoostType.Armor, 100f));
			// With the 100 armour added, 50 minus at least 100 is clamped to 0.
			Assert.Equal(0f, tower.CalculateReceivedDmg(null, new[] { new DamageInstance(50f, DamageType.Physic) }, null, HitAttribute.Normal));
		}

		[Fact]
		public void AnExactTargetBeatsCategoriesTheHighestCategoryWinsAndFractionPairsCountApart()
		{
			DamageModificationSystem.AddCategoryDmgMultiplierDefinition("archer",
				new List<EntityToEntityDmgMultiplier> { new EntityToEntityDmgMultiplier("wall", 3f) },
				new List<EntityToCategoryDmgMultiplier>
				{
					new EntityToCategoryDmgMultiplier(EntityCategory.Towers, 1.5f),
					new EntityToCategoryDmgMultiplier(EntityCategory.Building, 2f),
					new EntityToCategoryDmgMultiplier(EntityCategory.AirUnit, 4f),
				});
			Attacker archer = Archer();
			// The wall is in Towers too, but its code name has an exact entry, so it gets 3 and
			// not 1.5.
			Entity wall = field.Spawn("wall", 0f, 0f, EntityCategory.Towers);
			Entity rock = field.Spawn("rock", 0f, 0f, EntityCategory.Decorations);

			Assert.Equal(3f, DamageModificationSystem.CategoryDmgMultiplier(archer, wall));
			// The test expects the Building entry's 2 over the Towers entry's 1.5, while AirUnit's
			// 4 is not applied.
			Assert.Equal(2f, DamageModificationSystem.CategoryDmgMultiplier(archer, Tower()));
			// A category with no entry gives the neutral 1.
			Assert.Equal(1f, DamageModificationSystem.CategoryDmgMultiplier(archer, rock));

			DamageModificationSystem.AddFractionCounterDmgMultiplierDefinition(EntityFraction.All,
				new List<FractionToFractionDmgMultiplier> { new FractionToFractionDmgMultiplier(EntityFraction.Undead, 1.25f) });
			// The fraction is changed on InitData after spawning, and the multiplier picks it up
			// when it is next asked.
			rock.InitData.fraction = EntityFraction.Undead;
			Assert.Equal(1.25f, DamageModificationSystem.FractionDmgMultiplier(archer, rock));
			Assert.Equal(1f, DamageModificationSystem.FractionDmgMultiplier(archer, wall));
		}

		[Fact]
		public void StarsNeedMoreThanHalfThreeQuartersAndNinetyNinePercent()
		{
			// Exactly 0.5 gives no star and exactly 0.75 gives one, so each threshold must be
			// passed, not just reached; only 1.0, above 0.99, gives three.
			Assert.Equal(0, GameplayManager.CalcStarsForDestructionProgress(0.5f));
			Assert.Equal(1, GameplayManager.CalcStarsForDestructionProgress(0.51f));
			Assert.Equal(1, GameplayManager.CalcStarsForDestructionProgress(0.75f));
			Assert.Equal(2, GameplayManager.CalcStarsForDestructionProgress(0.76f));
			Assert.Equal(2, GameplayManager.CalcStarsForDestructionProgress(0.99f));
			Assert.Equal(3, GameplayManager.CalcStarsForDestructionProgress(1f));
		}
	}
}
