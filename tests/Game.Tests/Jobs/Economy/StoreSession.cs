// A logged-in game as JobSession gives it, run until the player is logged in and the game data is downloaded, with
// the first scene's PurchaseManager (the Google Play payment platform under it), which real-money purchases use.
using System;
using System.IO;
using Core.InitData;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	public sealed class StoreSession : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "job-store-" + Guid.NewGuid().ToString("N"));

		public GameStart Start { get; private set; }

		public PurchaseManager Purchases { get; private set; }

		public StoreSession()
		{
			StandIn.Quiet = true;
			Start = new GameStart(folder);
			GSServerStandIn.SetAnswer("GetUser", File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json"))
				.Replace("\"TutorialFinished\": false", "\"TutorialFinished\": true"));
			Start.Launch();
			Purchases = PurchaseManager.instance;
			Assert.True(Start.RunUntil(() => User.LocalUser != null && InitDataManager.instance.IsInitDataDownloaded, 30 * 60), "not logged in");
		}

		public void Frames(int count = 3)
		{
			Start.RunUntil(() => false, count);
		}

		public void Dispose()
		{
			Frames();
			StandIn.Reset();
			GSServerStandIn.Reset();
			StandIn.Quiet = false;
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
