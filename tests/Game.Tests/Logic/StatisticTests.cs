// Statistics and boosts, the values every unit's life, armour, speed and damage changes are read from.
using System;
using System.Collections.Generic;
using Core.InGameModels.Statistics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class StatisticTests : IDisposable
	{
		public StatisticTests()
		{
			StandIn.Reset();
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		/// <summary>
		/// Every boost here changes MSpeed; the defaults give a flat, endless boost with no stack
		/// key.
		/// </summary>
		static EntityBoost Boost(float value, BoostValueType valueType = BoostValueType.Flat, float duration = float.PositiveInfinity, int stackKey = EntityBoost.NoStackKey, int maxStack = 1)
		{
			return new EntityBoost(value, value >= 0f, valueType, BoostType.MSpeed, duration, null, null, null, stackKey, maxStack);
		}

		[Fact]
		public void FlatBoostsAddAndPercentBoostsScaleTheBaseAndEachChangeIsAnnounced()
		{
			Statistic speed = new Statistic(4f);
			List<(float, float)> changes = new List<(float, float)>();
			speed.onBoostRecalculated += (stat, old, current) => changes.Add((old, current));
			EntityBoost haste = Boost(1f);

			speed.AddBoost(haste);
			// Percent applies to the base: 4 + 1 - 50% of 4 = 3; removing the haste leaves 4 - 2 =
			// 2, and each step is logged as (old, new).
			speed.AddBoost(Boost(-0.5f, BoostValueType.Percent));
			Assert.Equal(3f, speed.FullValue);
			speed.RemoveBoost(haste);

			Assert.Equal(2f, speed.FullValue);
			Assert.Equal(new List<(float, float)> { (4f, 5f), (5f, 3f), (3f, 2f) }, changes);
		}

		[Fact]
		public void BoostsSharingAStackKeyKeepOnlyTheNewestMaxStackWhileOthersStackFreely()
		{
			Statistic speed = new Statistic(10f);
			EntityBoost first = Boost(1f, stackKey: 7, maxStack: 2);

			speed.AddBoost(first);
			// The third boost with stack key 7 pushes out the first, leaving +2; the two keyless
			// +5s both count, so 10 + 2 + 10 = 22.
			speed.AddBoost(Boost(1f, stackKey: 7, maxStack: 2));
			speed.AddBoost(Boost(1f, stackKey: 7, maxStack: 2));
			speed.AddBoost(Boost(5f));
			speed.AddBoost(Boost(5f));

			Assert.Equal(22f, speed.FullValue);
			Assert.DoesNotContain(first, speed.Boosts);
		}

		[Fact]
		public void TimedBoostsAreDroppedOnceTheirTimeRunsOut()
		{
			Statistic speed = new Statistic(10f);
			speed.AddBoost(Boost(3f, duration: 0.5f));
			speed.AddBoost(Boost(1f));

			// BoostCheck drops only expired boosts, so both still count here: 10 + 3 + 1 = 14.
			speed.BoostCheck();
			Assert.Equal(14f, speed.FullValue);
			for (int i = 0; i < 20; i++)
			{
				StandIn.Frame();
			}
			// After the 20 frames the half-second boost has run out and is dropped: 10 + 1 = 11.
			speed.BoostCheck();

			Assert.Equal(11f, speed.FullValue);
		}
	}
}
