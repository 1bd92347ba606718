// Battle randomness and replays: the Randomizer table every random draw comes from, the attackers' crit pools
// built from it, and a recorded battle stored as ReplayDataManager stores it and played back by the Playbacker.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Utilities.ReplaySystem2;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Core.Enums;
using Core.InGameModels;
using Core.InitData;
using InGameModels.Entity.Additionals;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	/// <summary>
	/// xUnit runs tests of one collection one at a time. These tests share Randomizer, RandomPool
	/// and the scene, so they must not run in parallel.
	/// </summary>
	[Collection("Unity stand-in")]
	public class RandomAndReplayTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance of this class for each test, so every test gets a freshly
		/// reset Battlefield.
		/// </summary>
		readonly Battlefield field = new Battlefield();
		Playbacker playbacker;

		public void Dispose()
		{
			// Only the replay test sets playbacker. The non-public StopAndRemoveEvents is called
			// through reflection so the playback stops and removes its events before the next
			// test.
			if (playbacker != null)
			{
				typeof(Playbacker).GetMethod("StopAndRemoveEvents", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(playbacker, null);
			}
			RandomPool.ClearRandomTabs();
			StandIn.Reset();
		}

		/// <summary>
		/// Seeds Unity's random and refreshes the table. Clone returns a copy, so later refreshes
		/// cannot change the array the test compares against.
		/// </summary>
		static float[] SeededTable(int seed)
		{
			UnityEngine.Random.InitState(seed);
			Randomizer.RefreshRandomTab();
			return (float[])Randomizer.RandomTab.Clone();
		}

		[Fact]
		public void TheTableRepeatsBySeedAndEveryObjectReadsItFromTheStartWithItsOwnCursor()
		{
			float[] table = SeededTable(42);
			object first = new object(), second = new object();

			// Every object keeps its own cursor. first reads table[0] and then table[1], while
			// second starts again at table[0]. After the loop, first has read randomTabSize
			// values, so its next read wraps to table[0].
			Assert.Equal(table[0], Randomizer.GetRandomVal(first));
			Assert.Equal(table[1], Randomizer.GetRandomVal(first));
			Assert.Equal(table[0], Randomizer.GetRandomVal(second));
			for (int i = 2; i < Randomizer.randomTabSize; i++)
			{
				Randomizer.GetRandomVal(first);
			}
			Assert.Equal(table[0], Randomizer.GetRandomVal(first));
			Assert.Equal(table, SeededTable(42));
			Assert.NotEqual(table, SeededTable(43));
		}

		[Fact]
		public void ACritPoolHoldsItsExactShareAndIsBuiltAgainAlikeFromTheSameTable()
		{
			float[] table = SeededTable(7);
			Func<List<int>> drawCycle = () =>
			{
				AttackerInitData data = new AttackerInitData { entityCodeName = "archer", packageName = "archer" };
				data.criticalPool.Add(new RandomDefPoolField { count = 1, val = 1 });
				data.criticalPool.Add(new RandomDefPoolField { count = 3, val = 0 });
				// Resetting the id counter gives the archer the same id, and so the same
				// PoolKeyID, in both cycles.
				Entity.ResetEntityIdentificator();
				Attacker archer = field.Spawn<Attacker>(data);
				return Enumerable.Range(0, 400).Select(i => RandomPool.GetRandomVal(archer.PoolKeyID, RandomPoolDataType.CriticAttack)).ToList();
			};

			List<int> recorded = drawCycle();
			// The recorded table is restored and the pools are cleared, so the second cycle builds
			// its pool again from the same values.
			Randomizer.ForceRefreshRandomTab(table);
			RandomPool.ClearRandomTabs();
			List<int> replayed = drawCycle();

			// The pool has 1 field with val 1 and 3 fields with val 0, so 1 in 4 draws is a crit.
			// Over 400 draws that is 100 draws of 100 and 300 of 0.
			Assert.Equal(100, recorded.Count(v => v == 100));
			Assert.Equal(300, recorded.Count(v => v == 0));
			Assert.Equal(recorded, replayed);
		}

		[Fact]
		public void ACritPoolFieldWithAValueBelowOneGivesItsShareOfCritsWithThatPercentage()
		{
			// Read from JSON, as init data is, so that val can hold the fraction 0.3.
			AttackerInitData data = Newtonsoft.Json.JsonConvert.DeserializeObject<AttackerInitData>(
				"{\"entityCodeName\": \"archer\", \"packageName\": \"archer\", \"criticalPool\": [{\"count\": 1, \"val\": 0.3}, {\"count\": 3, \"val\": 0}]}");
			Attacker archer = field.Spawn<Attacker>(data);

			List<int> drawn = Enumerable.Range(0, 400).Select(i => RandomPool.GetRandomVal(archer.PoolKeyID, RandomPoolDataType.CriticAttack)).ToList();
			// 0.3 as a percentage, rounded up: neither 0 nor 100.
			Assert.Equal(100, drawn.Count(v => v > 0 && v < 100));
			Assert.Equal(300, drawn.Count(v => v == 0));
		}

		[Fact]
		public void ARecordedBattleStoredAndReadBackPlaysItsChangesAtTheirTimesAndRestoresTheTable()
		{
			float[] table = SeededTable(5);
			Entity tower = field.Spawn("tower", 0f, 0f, EntityCategory.Towers);
			PlayerRecordLiveData live = new PlayerRecordLiveData(field.Player);
			// The tower is recorded as a static entity. It loses 30 life after 30 frames and
			// reaches 80 after 30 more, and the time mark is then set from the start time.
			live.staticEntity[tower] = EntityRecordLiveData.Create(tower, tower.Id);
			float start = Time.time;
			Frames(30);
			tower.LostLife = 30f;
			Frames(30);
			tower.LostLife = 80f;
			live.SetTimeMark(start);
			ReplayData replay = new ReplayData
			{
				repSystemVersionIdentificator = ReplayDataManager.repVersionIdentificator,
				players = new[] { new PlayerRecordRawData(field.Player, live) },
				staticClassInfo = new StaticClassRawInfo { randomizerTabChanges = new RandomizerRefreshTabRawInfo { tabs = table } },
			};

			// The table is refreshed to new values, so the equality check below shows that
			// preparing the playback put the recorded table back.
			Randomizer.RefreshRandomTab();
			// Resetting the id counter gives the copy the same id as the recorded tower.
			Entity.ResetEntityIdentificator();
			Entity copy = field.Spawn("tower", 0f, 0f, EntityCategory.Towers);
			// The replay goes through Serialize and Deserialize, as ReplayDataManager stores it,
			// before it is played.
			playbacker = new Playbacker(ReplayDataManager.Deserialize(ReplayDataManager.Serialize(replay)));
			playbacker.Prepare();
			field.Player.Entities = new List<Entity> { copy };
			field.Player.InitEntities();

			Assert.Equal(table, Randomizer.RandomTab);
			// The three steps fall before the first change, between the two changes, and after the
			// second.
			playbacker.Step(playbacker.TimeMark + 0.5f);
			Assert.Equal(0f, copy.LostLife);
			playbacker.Step(playbacker.TimeMark + 1.5f);
			Assert.Equal(30f, copy.LostLife);
			playbacker.Step(playbacker.TimeMark + 3f);
			Assert.Equal(80f, copy.LostLife);
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				StandIn.Frame();
			}
		}
	}
}
