// News: NewsManager asks for the news ("GetNews") once the player is logged in and keeps what the server answers;
// the main menu's news button opens the news popup with them, five tiles a page and a dot a page, turning the pages by
// itself, and a tap on a news tile does what its news is about, closing the popup. A failed fetch is asked again a second later; a battle log is shown only
// after attacks since the last login.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using UnityEngine.EventSystems;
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

		/// <summary>
		/// A tap on a news tile, through the event system.
		/// </summary>
		static void Tap(GUIBuildNewsPopupNewsPanelNewsButton tile)
		{
			ExecuteEvents.Execute(tile.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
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

			Tap(buttons[0]);
			game.Frames(3);
			Assert.Equal("Events are not implemented!", FloatingText.instance.FloatingTextContent);
			Assert.False(popup.IsVisible);
		}

		[Fact]
		public void SevenNewsArePagedFiveAndTwoAndTheTurnedPagesTilesWork()
		{
			string news = string.Join(", ", Enumerable.Range(1, 7).Select(i => "{\"newsType\": \"Event\", \"codeName\": \"Event" + i + "\", \"inputs\": {\"HeaderLocCode\": \"EVENT_" + i + "\"}}"));
			GSServerStandIn.SetAnswer("GetNews", "{\"scriptData\": {\"news\": [" + news + "]}}");
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.CurrentNews.Count == 7, 300));

			GUIBuildNewsPopup popup = OpenNews();
			game.Frames(3);
			Assert.Equal(new[] { "EVENT_1", "EVENT_2", "EVENT_3", "EVENT_4", "EVENT_5" }, ShownButtons(popup).Select(b => b.titleText.text));

			// The pages turn by themselves: the second page's two news, its dot lit, then the first page again, whose
			// tiles a tap works on once the page has turned.
			Assert.True(game.RunUntil(() => popup.dotIndicatorsPanel.DotIndicatorsList[1].IsActive, 30 * 10), "the page did not turn");
			game.Seconds(0.5f);
			Assert.Equal(new[] { "EVENT_6", "EVENT_7" }, ShownButtons(popup).Select(b => b.titleText.text));
			Assert.True(game.RunUntil(() => popup.dotIndicatorsPanel.DotIndicatorsList[0].IsActive, 30 * 10), "the page did not turn back");
			game.Seconds(0.5f);
			Assert.Equal(5, ShownButtons(popup).Count);
			Tap(ShownButtons(popup)[4]);
			game.Frames(3);
			Assert.False(popup.IsVisible);
		}

		[Fact]
		public void WithNoNewsThePopupOpensEmpty()
		{
			GSServerStandIn.SetAnswer("GetNews", "{\"scriptData\": {\"news\": []}}");
			game.ToBase();
			Assert.True(game.RunUntil(() => NewsManager.instance.IsNewsReloaded, 300));

			GUIBuildNewsPopup popup = OpenNews();
			game.Frames(3);

			Assert.True(popup.IsVisible);
			Assert.Empty(ShownButtons(popup));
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
