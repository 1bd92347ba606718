// J10 card album and J11 evolve a card, through BackendServices' linked cards and its requests, on a logged-in game.
using System;
using System.Collections.Generic;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class CardJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// Cards reach the player as the server's changes of card experience do.
		/// </summary>
		void Give(string cardCodeName, int exp)
		{
			GlobalResponse.OnUserCardExpChangeLocalHandle(new List<string> { cardCodeName }, new List<int> { exp });
		}

		[Fact]
		public void EvolveSendsTheCardAndAppliesTheServersAnswer()
		{
			Give("Goblin_cCard", 25);
			Assert.True(BackendServices.instance.LinkedCards["Goblin"].CanUpgrade());

			GSServerStandIn.SetAnswer("EvolveUserGameCard", "{\"scriptData\": {\"UserGold\": 150, \"UserCardRarityChange\": [{\"oldCardCodeName\": \"Goblin_cCard\", \"newRarity\": 1}]}}");
			bool done = false;
			BackendServices.instance.EvolveUserGameCard("Goblin_cCard", () => done = true);
			session.Frames();

			System.Console.WriteLine("REQS " + string.Join(",", GSServerStandIn.Requests.ConvertAll(r => r.EventKey)) + " cards " + string.Join(",", User.LocalUser.Cards.Keys));
			Assert.True(done);
			Assert.Equal("Goblin_cCard", session.Sent("EvolveUserGameCard").Attributes.GetString("cardCodeName"));
			Assert.Equal(150, User.LocalUser.Gold);
			Assert.Equal("Goblin_nCard", User.LocalUser.Cards["Goblin"].CodeName);
		}
	}
}
