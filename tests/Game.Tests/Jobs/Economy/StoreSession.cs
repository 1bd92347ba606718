// A logged-in game as JobSession gives it, whose first scene also holds PurchaseManager with the Google Play payment
// platform under it, created with the scene's other managers before the first frame (the host's Main scene has no
// PurchaseManager, which the shop's items and real-money purchases use).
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
			GameObject root = SceneObjects.Root("PurchaseManager");
			Purchases = SceneObjects.Add<PurchaseManager>(root);
			SceneObjects.Add<GooglePlayPaymentPlatform>(SceneObjects.Child(root, "GooglePlayPaymentPlatform"));
			SceneObjects.Wire(root);
			SceneObjects.Activate(root);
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
