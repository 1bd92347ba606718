// J21 chests: a chest the server gives, unlocked by the goblin worker, finished and opened through UserChestView at
// the player's base; and the rules of unlock time and of the gems that open a chest early.
using System;
using System.Collections.Generic;
using Core.Enums;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ChestJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public ChestJobsTests()
		{
			BaseView.Reach(session);
		}

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		/// <summary>
		/// The chest's view on its slot, as the chest base view sets it up (the host's base has no chest base view).
		/// </summary>
		static UserChestView ViewOf(int slot)
		{
			UserChestSlot chestSlot = new GameObject("ChestSlot" + slot).AddComponent<UserChestSlot>();
			UserChestView view = new GameObject("Chest" + slot).AddComponent<UserChestView>();
			view.Init(null, User.LocalUser.Chests[slot], chestSlot, slot, true);
			return view;
		}

		/// <summary>
		/// A chest lands in a slot as the server's answer gives it, its unlocking started that many seconds ago.
		/// </summary>
		void GiveChest(int slot, double startedSecondsAgo)
		{
			string started = startedSecondsAgo < 0 ? "" : TimeManager.CurrentUTCTime.AddSeconds(-startedSecondsAgo).ToISOString();
			GSServerStandIn.SetAnswer("CheckIfShouldGetFreeChest", "{\"scriptData\": {\"UserAddChest\": {\"chests\": [{\"chestCodeName\": \"WoodenChest\", "
				+ "\"openTime\": 3600, \"gold\": 30, \"createDate\": \"$now\", \"startUnlockDate\": \"" + started + "\"}], \"chestsIds\": [" + slot + "]}}}");
			BackendServices.instance.CheckIfShouldGetFreeChest(() => { });
			session.Frames();
		}

		[Fact]
		public void TheWorkerUnlocksTheChestWhichThenOpens()
		{
			User.LocalUser.TutorialStage = TutorialStageType.Finish;
			GiveChest(1, -1);
			UserChestView chest = ViewOf(1);
			UserChestWorkerView worker = new GameObject("Worker").AddComponent<UserChestWorkerView>();
			worker.Init(User.LocalUser.ChestGoblins[0]);

			chest.TryUnlockWith(worker);
			session.Frames();
			Assert.Equal(1, session.Sent("StartChestUnlocking").Attributes.GetInt("chestId"));
			Assert.Same(worker, chest.CurrentWorker);
			Assert.False(chest.BackendLock);

			chest.TryFinishUnlock();
			session.Frames();
			Assert.Equal(1, session.Sent("FinishChestUnlocking").Attributes.GetInt("chestId"));
			Assert.True(chest.IsUnlocked);
			Assert.Null(chest.CurrentWorker);

			GSServerStandIn.SetAnswer("OpenChest", "{\"scriptData\": {\"UserGold\": 230, \"UserCardExpChange\": {\"codeNames\": [\"Goblin_cCard\"], \"exps\": [6]}}}");
			chest.TryOpen(false);
			session.Frames();
			GSData open = session.Sent("OpenChest").Attributes;
			Assert.Equal(1, open.GetInt("chestId"));
			Assert.False(open.GetBoolean("forceOpenByGems").Value);
			Assert.True(chest.IsOpened);
			Assert.Equal(230, User.LocalUser.Gold);
			Assert.Equal(6, User.LocalUser.Cards["Goblin"].Experience);
		}

		[Fact]
		public void UnlockTimeAndTheGemsToOpenEarlyFollowTheTimeLeft()
		{
			List<RequestAndGlobalResponse> records = new List<RequestAndGlobalResponse>();
			RequestsAndGlobalResponsesManager.instance.onNewRGR += r => records.Add(r);
			GSServerStandIn.SetAnswer("OpenChest", "{\"scriptData\": {\"UserCardExpChange\": {\"codeNames\": [\"Goblin_cCard\"], \"exps\": [2]}}}");

			// In the early tutorial a chest takes 1800 s: started 1000 s ago, 800 s are left, at 0.01 gem a second 8 gems.
			User.LocalUser.TutorialStage = TutorialStageType.BaseChestRewards;
			GiveChest(1, 1000);
			UserChestView chest = ViewOf(1);
			Assert.Equal(1800f, chest.UserChest.openTime);
			Assert.False(chest.CanBeUnlocked());
			chest.TryOpen(true);
			session.Frames();
			Assert.True(session.Sent("OpenChest").Attributes.GetBoolean("forceOpenByGems").Value);
			Assert.Equal(-8, records.Find(r => r.Request == RequestType.FakeForceOpenChest).globalResponses[0].valueDiff);

			// Past its open time it may be unlocked.
			GiveChest(2, 1801);
			Assert.True(ViewOf(2).CanBeUnlocked());

			// At the speed-up lesson opening early is free.
			records.Clear();
			User.LocalUser.TutorialStage = TutorialStageType.BaseChestSpeedUp;
			GiveChest(3, 10);
			ViewOf(3).TryOpen(true);
			session.Frames();
			Assert.Equal(0, records.Find(r => r.Request == RequestType.FakeForceOpenChest).globalResponses[0].valueDiff);
		}
	}
}
