// J35 News: NewsManager asks for the news ("GetNews") once the player is logged in, keeps what the server answers
// for the news popup, asks again a second after a failure, and tells which news are worth showing.
using System;
using System.Collections.Generic;
using Core.Enums;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class NewsTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		const string TwoNews = "{\"scriptData\": {\"news\": [{\"newsType\": \"Event\", \"codeName\": \"Summer\"}, {\"newsType\": \"BattleLog\"}]}}";

		[Fact]
		public void TheServersNewsAreKeptForThePopupAfterLogin()
		{
			GSServerStandIn.SetAnswer("GetNews", TwoNews);
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.IsNewsReloaded, 300));

			List<News> news = NewsManager.instance.CurrentNews;
			Assert.Equal(2, news.Count);
			Assert.Equal(NewsType.Event, news[0].newsType);
			Assert.Equal("Summer", news[0].codeName);
			Assert.True(NewsManager.instance.AreThereAnyNewsToShow());
		}

		[Fact]
		public void AFailedFetchIsTriedAgainASecondLater()
		{
			GSServerStandIn.SetAnswer("GetNews", "{\"error\": {\"error\": \"busy\"}}");
			game.Launch();
			Assert.True(game.RunUntil(() => BaseViewGame.Sent("GetNews").Count == 1, 600), "no news asked for");
			game.Frames(3);
			Assert.False(NewsManager.instance.IsNewsReloaded);

			GSServerStandIn.SetAnswer("GetNews", TwoNews);
			game.Seconds(1.5f);

			Assert.Equal(2, BaseViewGame.Sent("GetNews").Count);
			Assert.Equal(2, NewsManager.instance.CurrentNews.Count);
			Assert.True(game.RunUntil(() => GameStart.IsAtBaseView), "base view not reached");
		}

		[Fact]
		public void ABattleLogIsWorthShowingOnlyAfterAttacksSinceTheLastLogin()
		{
			GSServerStandIn.SetAnswer("GetNews", "{\"scriptData\": {\"news\": [{\"newsType\": \"BattleLog\"}]}}");
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.CurrentNews.Count == 1, 300));

			Assert.False(NewsManager.instance.AreThereAnyNewsToShow());
			Assert.False(NewsManager.instance.IsThereSomethingNewInNews());

			User.LocalUser.AttacksSinceLastLogin = 2;
			Assert.True(NewsManager.instance.AreThereAnyNewsToShow());
			Assert.True(NewsManager.instance.IsThereSomethingNewInNews());
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
