// Analytics: with the analytics managers of the Main scene (CyletixTOYManager, CyletixMAPWrapper, AnalyticsManager),
// the game's events reach the MAP analytics of the account SDK stand-in: the player's snapshot once the player is
// known, economy events for the server's gold and gem changes, and the errors the game logs, each error once. With
// PerformanceAnalyticsManager, Game Analytics knows the player and gets the levels reached and the validated
// purchases (a test purchase is left out). A request's time, which the performance figures add up, is never negative.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Game.Tests.Jobs.Account;
using GameAnalyticsSDK;
using GameSparks.Core;
using NPA;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class AnalyticsTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		static List<KeyValuePair<string, Dictionary<string, object>>> Events
		{
			get { return NPAccount.Instance.MapEvents; }
		}

		void StartAnalytics()
		{
			NPAccount.StandInReset();
			game.Launch();
			Assert.True(game.RunUntil(() => Host.GameStart.IsAtBaseView && AnalyticsManager.instance.IsInitialized), "analytics not initialized");
			game.Frames(5);
		}

		[Fact]
		public void ThePlayersSnapshotAndTheServersEconomyChangesAreReported()
		{
			StartAnalytics();
			Assert.Equal(User.LocalUser.UserId, NPAccount.Instance.MapGlobalDefaultValues["developer_player_id"]);
			Assert.Contains(Events, e => e.Key == "snapshot_f");

			int gold = User.LocalUser.Gold;
			int gems = User.LocalUser.Gems;
			GSServerStandIn.SetAnswer("BuyGold", "{\"scriptData\": {\"UserGold\": " + (gold + 100) + ", \"UserGems\": " + (gems - 10) + "}}");
			BackendServices.instance.BuyGold(10, 100, null);
			game.Frames(3);

			Dictionary<string, object> source = Events.Single(e => e.Key == "econ_source_f").Value;
			Assert.Equal("gold", source["virtual_currency"]);
			Assert.Equal(100, source["virtual_currency_amount"]);
			Assert.Equal(gold + 100, source["virtual_currency_balance"]);
			Dictionary<string, object> sink = Events.Single(e => e.Key == "econ_sink_f").Value;
			Assert.Equal("gems", sink["virtual_currency"]);
			Assert.Equal(10, sink["virtual_currency_amount"]);
		}

		[Fact]
		public void ALoggedErrorIsReportedOnce()
		{
			StartAnalytics();

			Debug.LogError("Shop list is empty");
			Debug.LogError("Shop list is empty");
			game.Frames(3);

			Dictionary<string, object> error = Events.Single(e => e.Key == "error_f" && ((string)e.Value["error"]).StartsWith("Shop list is empty")).Value;
			Assert.Equal("Error", error["error_type"]);
		}

		[Fact]
		public void GameAnalyticsKnowsThePlayerAndGetsTheLevelsReached()
		{
			GameAnalytics.Events.Clear();
			game.ToBase();
			Assert.True(game.RunUntil(() => GameAnalytics.CustomId == User.LocalUser.UserId, 60), "the player's id was not set");
			Assert.Equal(User.LocalUser.BalanceGroup, GameAnalytics.CustomDimension01);

			GSServerStandIn.SetAnswer("BuyGold", "{\"scriptData\": {\"UserLevel\": 2}}");
			BackendServices.instance.BuyGold(10, 100, null);
			game.Frames(3);

			Assert.Contains(GameAnalytics.Events, e => e[0] == "design" && e[1] == "PlayerLevels:Level2" && e[2] == "2");
		}

		[Fact]
		public void AValidatedPurchaseIsABusinessEventAndATestPurchaseIsNot()
		{
			GameAnalytics.Events.Clear();
			game.ToBase();

			BackendServices.instance.ValidateGooglePlayPurchase(new ShopTransaction { itemId = "GoldPack1", productId = "gold.pack1", currency = "EUR", price = 2f, receipt = "receipt", signature = "signature" }, null);
			BackendServices.instance.ValidateGooglePlayPurchase(new ShopTransaction { itemId = "GoldPack1", productId = "gold.pack1", currency = "EUR", price = 2f, testPurchase = true }, null);
			game.Frames(5);

			Assert.Equal(2, BaseViewGame.Sent("ValidateGooglePlayPurchase").Count);
			string[] business = Assert.Single(GameAnalytics.Events, e => e[0] == "businessGooglePlay");
			Assert.Equal(new[] { "EUR", "200", "Resource", "gold.pack1", "Shop", "receipt", "signature" }, business.Skip(1));
		}

		[Fact]
		public void ARequestSentLateInALongFrameTakesNoNegativeTime()
		{
			game.ToBase();
			List<KeyValuePair<string, float>> times = new List<KeyValuePair<string, float>>();
			Action<GameSparks.Api.Responses.LogEventResponse, Request> timed = (response, request) => times.Add(new KeyValuePair<string, float>(request.EventKey, request.RequestTime));
			GlobalResponse.onAnyResponseReceived += timed;

			// The frame has run past its time when the player's press sends the request.
			Thread.Sleep(100);
			GUIBuild.instance.MainMenu.OnFriendsButtonClick();
			game.Frames(3);
			GlobalResponse.onAnyResponseReceived -= timed;

			Assert.NotEmpty(times);
			Assert.All(times, time => Assert.True(time.Value >= 0f, time.Key + " took " + time.Value + " s"));
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
