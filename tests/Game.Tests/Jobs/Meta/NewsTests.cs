// J35 News: NewsManager asks for the news ("GetNews") once the player is logged in and keeps what the server answers;
// the main menu's news button opens the news popup with them, a button and a page dot each, and a news button does
// what its news is about, closing the popup. A failed fetch is asked again a second later; a battle log is shown only
// after attacks since the last login.
using System;
using System.Collections.Generic;
using System.Linq;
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

		static GUIBuildNewsPopup OpenNews()
		{
			GUIBuild.instance.MainMenu.OnNewsButtonClick();
			return GUIBuild.instance.newsPopup;
		}

		static List<GUIBuildNewsPopupNewsPanelNewsButton> ShownButtons(GUIBuildNewsPopup popup)
		{
			return popup.newsPanel.GetComponentsInChildren<GUIBuildNewsPopupNewsPanelNewsButton>().ToList();
		}

		[Fact]
		public void TheNewsButtonOpensTheServersNewsAndANewsButtonTakesThePlayerToIt()
		{
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.IsNewsReloaded, 300));

			GUIBuildNewsPopup popup = OpenNews();
			game.Frames(3);

			Assert.True(popup.IsVisible);
			List<GUIBuildNewsPopupNewsPanelNewsButton> buttons = ShownButtons(popup);
			Assert.Equal(new[] { "NEWS_WELCOME_TITLE", "NEWS_DAILY_REWARD_TITLE" }, buttons.Select(b => b.titleText.text));
			Assert.Equal(new[] { true, false, false }, popup.dotIndicatorsPanel.DotIndicatorsList.Select(d => d.gameObject.activeSelf));
			Assert.True(popup.dotIndicatorsPanel.DotIndicatorsList[0].IsActive);

			buttons[0].OnButtonClick();
			game.Frames(3);
			Assert.Equal("Events are not implemented!", FloatingText.instance.FloatingTextContent);
			Assert.False(popup.IsVisible);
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
		public void ABattleLogIsShownOnlyAfterAttacksSinceTheLastLogin()
		{
			GSServerStandIn.SetAnswer("GetNews", TwoNews);
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.CurrentNews.Count == 2, 300));

			Assert.Single(ShownButtons(OpenNews()));
			GUIBuild.instance.newsPopup.Hide();
			game.Frames(3);

			User.LocalUser.AttacksSinceLastLogin = 2;
			Assert.True(NewsManager.instance.IsThereSomethingNewInNews());
			List<GUIBuildNewsPopupNewsPanelNewsButton> buttons = ShownButtons(OpenNews());
			Assert.Equal(2, buttons.Count);
			Assert.Equal("2", buttons[1].indicatorText.text);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
