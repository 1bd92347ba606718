// J15 the campaign mission and J16 its battle: from the base's main menu (War, then Play campaign in the battle menu)
// the campaign map's mission button opens the mission window with the mission's rewards, and its Attack starts the
// battle against the mission's level, which the player's cards win (its HUD shows the hero's and the guardian's
// icons); the server's end of the battle gives the reward, the victory shows it and the claim opens its chest (a
// card new to the player shows as new, once, however the player taps) and goes back to the base. A retreat ends a
// battle with no stars. On a logged-in game at the base.
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.InitData;
using DranoVia.Framework.MenuUI;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class CampaignTests : IDisposable
	{
		const int BattleFrames = 30 * 60 * 3;

		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void TheMissionIsChosenOnTheMapWonAndItsRewardReceivedAndShown()
		{
			CampaignInitData mission = GameStart.FirstCampaignMission;
			User user = User.LocalUser;
			int gold = user.Gold, exp = user.Experience;
			double cardExp = user.Cards["Goblin"].Experience;
			// Nothing of the battle, its HUD (the hero's and the guardian's icons) or its chest throws.
			List<string> thrown = new List<string>();
			Action<string, string, LogType> onLog = (message, stack, type) =>
			{
				if (type == LogType.Exception) thrown.Add(message);
			};
			StandIn.LogMessage += onLog;
			GameStart.StartCampaignMission(mission);
			GUIBuildCampaignMissionWindow window = GUIBuild.instance.Campaign.missionWindow;
			Assert.True(session.Start.RunUntil(() => window.IsVisible, BattleFrames), "no mission window");

			// Gold, exp, then the card with its count.
			Assert.Equal(new[] { "50", "10", "x2" }, window.GetComponentsInChildren<GUIBuildCampaignMissionRewardCard>().Select(c => c.amountLabel.text));
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, BattleFrames), "battle not over, state " + GameStart.CurrentState);
			Assert.Equal(mission.levelCodeName, session.Sent("InitBattle").Attributes.GetString("enemyOrCampaignId"));
			Assert.True(session.Start.Player.CardsPlayed > 0);
			Assert.Equal(1f, session.Sent("EndBattle").Attributes.GetGSData("endBattleData").GetGSData("json").GetFloat("winProgress"));

			GUIGameplayVictoryCampaignParameters shown = GUIGameplay.instance.victoryPanel.VictoryCampaignParameters;
			Assert.True(session.Start.RunUntil(() => shown.IsSet, 30 * 10), "no score");
			Assert.Equal(new[] { 3, 50, 10 }, new[] { shown.Stars, shown.GoldAmountToDisplay, shown.ExpAmountToDisplay });
			Assert.Equal("Goblin_cCard", Assert.Single(shown.CardsToDisplay).GameCardFromChest.codeName);
			Assert.Equal(new[] { gold + 50, exp + 10, 1 }, new[] { user.Gold, user.Experience, user.CampaignStage });
			Assert.Equal(cardExp + 2, user.Cards["Goblin"].Experience);

			// The claim opens the chest, whose card the player had no experience in yet.
			Assert.Equal(0d, cardExp);
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, BattleFrames), "base not reached, state " + GameStart.CurrentState);
			StandIn.LogMessage -= onLog;
			Assert.Empty(thrown);
			Assert.Equal("Goblin_cCard", GUICommon.instance.chestOpeningCardInfo.DataModel.CardCodeName);
		}

		[Fact]
		public void ARetreatEndsTheBattleWithNoStarsAndNoReward()
		{
			int gold = User.LocalUser.Gold;
			GameStart.StartCampaignMission(GameStart.FirstCampaignMission);
			// Once the hero is out of the portal and the battle's time runs.
			Assert.True(session.Start.RunUntil(() => session.Sent("StartBattle") != null, BattleFrames), "no battle, state " + GameStart.CurrentState);

			GUIGameplay.instance.HUD.OnRetreatClicked();
			GUICommon.instance.PopupWindow.genericPopup.OnAcceptClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, 30 * 10), "battle not over");
			GUIGameplayVictoryCampaignParameters shown = GUIGameplay.instance.victoryPanel.VictoryCampaignParameters;
			session.Frames(10);

			Assert.True(session.Sent("EndBattle").Attributes.GetGSData("endBattleData").GetGSData("json").GetFloat("winProgress") <= 0.5f);
			Assert.Equal(0, shown.Stars);
			Assert.Equal(new[] { gold, 0 }, new[] { User.LocalUser.Gold, User.LocalUser.CampaignStage });
		}

		[Fact]
		public void ACampaignBattleAfterAPvPBattleInTheSameRunPlaysItsCards()
		{
			PvpBattle.GoAndFight(session);
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, BattleFrames), "base not reached, state " + GameStart.CurrentState);
			int played = session.Start.Player.CardsPlayed;

			GameStart.StartCampaignMission(GameStart.FirstCampaignMission);
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, BattleFrames), "battle not over, state " + GameStart.CurrentState);

			Assert.True(session.Start.Player.CardsPlayed > played);
			Assert.Equal(3, GameplayManager.CalcStarsForDestructionProgress(GameplayManager.instance.FinalDestructionProgress));
		}
	}
}
