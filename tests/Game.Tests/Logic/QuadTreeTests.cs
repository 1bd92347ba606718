// The battle's entity quad tree as units and skills search it through QuadTreeFinder: entities enter it
// at PostInitialize, follow their moves and leave it at death.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InGameModels;
using QTree;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class QuadTreeTests : IDisposable
	{
		/// <summary>
		/// Entities spawned here enter QuadTreeSystem.instance's tree, which every search below
		/// reads.
		/// </summary>
		readonly Battlefield field = new Battlefield();

		public void Dispose()
		{
			StandIn.Reset();
		}

		Entity Spawn(float x, float z, EntityCategory category)
		{
			return field.Spawn("unit", x, z, category);
		}

		[Fact]
		public void CircleSearchesFindExactlyTheCentresInRangeAfterTheTreeSplitsAndAsUnitsMoveAndDie()
		{
			List<Entity> all = new List<Entity>();
			for (int i = 0; i < 30; i++)
			{
				// Thirty entities spread from x 0 to 87, with z cycling through 0, 3, 6, 9 and 12.
				all.Add(Spawn(i * 3f, (i % 5) * 3f, EntityCategory.LandUnit));
			}
			Vector2 centre = new Vector2(20f, 5f);
			// Recomputed from live state on each call: alive, and within 10 of the centre on the
			// x/z plane, boundary included (squared distance ≤ 100).
			Func<List<Entity>> expected = () => all.Where(e => e.IsAlive && (new Vector2(e.Position.x, e.Position.z) - centre).sqrMagnitude <= 100f).ToList();

			Assert.Equal(30, QuadTreeSystem.instance.QuadTree.Count);
			Assert.Equal(expected().OrderBy(e => e.Id), QuadTreeFinder.FindCircle(centre, 10f).OrderBy(e => e.Id));

			Entity mover = all[0];
			// Moves the first entity from (0, 0) to (21, 6), about 1.4 from the centre, so it must
			// now be found.
			mover.SetSpawnPosition(new Vector3(21f, 0f, 6f));
			// The entity killed is one the search found before, so its absence shows death removed
			// it.
			Entity dead = expected().First(e => e != mover);
			dead.State = EntityState.Dead;

			List<Entity> found = QuadTreeFinder.FindCircle(centre, 10f);
			Assert.Contains(mover, found);
			Assert.DoesNotContain(dead, found);
			Assert.Equal(expected().OrderBy(e => e.Id), found.OrderBy(e => e.Id));
			// Death takes one entry out of the 30, and the move keeps its entity counted.
			Assert.Equal(29, QuadTreeSystem.instance.QuadTree.Count);
		}

		[Fact]
		public void PriorityTargetsWinOverCloserOnesAndUnitsOverHeroesOutsideTheMinimumRange()
		{
			Entity hero = Spawn(1f, 0f, EntityCategory.Hero);
			Entity soldier = Spawn(4f, 0f, EntityCategory.LandUnit);
			Entity tower = Spawn(8f, 0f, EntityCategory.Towers);
			Entity near = Spawn(0.5f, 0f, EntityCategory.LandUnit);

			// A minimum range of 2 excludes the hero at 1 and near at 0.5; the tower at 8 wins as
			// the priority category over the closer soldier at 4.
			Assert.Same(tower, QuadTreeFinder.FindClosestEntityWithPriority(Vector2.zero, 2f, 10f, e => true, EntityCategory.Towers));
			// With no wall present, the closest entity outside the minimum range, the soldier at
			// 4, is picked.
			Assert.Same(soldier, QuadTreeFinder.FindClosestEntityWithPriority(Vector2.zero, 2f, 10f, e => true, EntityCategory.Wall));
			Assert.Same(hero, QuadTreeFinder.FindClosestEntityWithPriority(Vector2.zero, 0f, 10f, e => e.IsHero, EntityCategory.Wall));
			Assert.Same(near, QuadTreeFinder.FindClosestEntity(Vector2.zero, 10f, e => !e.IsHero));
			// near lies exactly at 0.5, so this search leaves out an entity on its maximum range.
			Assert.Null(QuadTreeFinder.FindClosestEntity(Vector2.zero, 0.5f, e => !e.IsHero));
		}

		[Fact]
		public void LineAndTriangleSearchesKeepToTheirShape()
		{
			Entity onLine = Spawn(5f, 0.5f, EntityCategory.LandUnit);
			Entity besideLine = Spawn(5f, 4f, EntityCategory.LandUnit);
			Entity inCone = Spawn(9f, 1f, EntityCategory.LandUnit);
			Entity behind = Spawn(-3f, 0f, EntityCategory.LandUnit);

			// The line runs from the origin to (10, 0) with width 2: z 0.5 is inside, z 4 is
			// outside, and x -3 lies behind the start.
			List<Entity> line = QuadTreeFinder.FindInLine(Vector2.zero, new Vector2(10f, 0f), 2f);
			// The triangle starts at the origin and points toward (10, 0); (9, 1) and (5, 0.5)
			// fall inside it, while (5, 4) and (-3, 0) do not.
			List<Entity> cone = QuadTreeFinder.FindTriangle(Vector2.zero, new Vector2(10f, 0f), 4f);

			Assert.Contains(onLine, line);
			Assert.DoesNotContain(besideLine, line);
			Assert.DoesNotContain(behind, line);
			Assert.Contains(inCone, cone);
			Assert.Contains(onLine, cone);
			Assert.DoesNotContain(besideLine, cone);
			Assert.DoesNotContain(behind, cone);
		}
	}
}
