// The campaign mission and its battle: from the base's main menu (War, then Play campaign in the battle menu)
// the campaign map's mission button opens the mission window with the mission's rewards, and its Attack starts the
// battle against the mission's level, which the player's cards win (its HUD shows the hero's and the guardian's
// icons); the server's end of the battle gives the reward, the victory shows it and the claim opens its chest (a
// card new to the player shows as new, once, however the player taps, and brings him the player exp of its rarity)
// and goes back to the base. A player back after the tutorial (its three missions won) wins the next mission's
// reward. A retreat ends a battle with no stars. On a logged-in game at the base.
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.InitData;
using DranoVia.Framework.MenuUI;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class CampaignTests : IDisposable
	{
		const int BattleFrames = 30 * 60 * 3;

		JobSession session;

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void TheMissionIsChosenOnTheMapWonAndItsRewardReceivedAndShown()
		{
			session = new JobSession();
			CampaignInitData mission = GameStart.FirstCampaignMission;
			int missionGold = (int)mission.goldToEarn, missionExp = (int)mission.expToEarn;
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
			Assert.Equal(new[] { missionGold + "", missionExp + "", "x" + mission.cardsToEarnCounts[0] }, window.GetComponentsInChildren<GUIBuildCampaignMissionRewardCard>().Select(c => c.amountLabel.text));
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, BattleFrames), "battle not over, state " + GameStart.CurrentState);
			Assert.Equal(mission.levelCodeName, session.Sent("InitBattle").Attributes.GetString("enemyOrCampaignId"));
			Assert.True(session.Start.Player.CardsPlayed > 0);
			Assert.Equal(1f, session.Sent("EndBattle").Attributes.GetGSData("endBattleData").GetGSData("json").GetFloat("winProgress"));

			// The victory shows the mission's reward; the card found (the player had no exp in it) brings the player
			// the exp of its rarity besides.
			GUIGameplayVictoryCampaignParameters shown = GUIGameplay.instance.victoryPanel.VictoryCampaignParameters;
			Assert.True(session.Start.RunUntil(() => GUIGameplay.instance.victoryPanel.campaignPanel.IsVisible, 30 * 10), "no victory");
			Assert.Equal(new[] { 3, missionGold, missionExp }, new[] { shown.Stars, shown.GoldAmountToDisplay, shown.ExpAmountToDisplay });
			Assert.Equal(mission.cardsToEarn[0], Assert.Single(shown.CardsToDisplay).GameCardFromChest.codeName);
			int found = InitDataManager.instance.XpCardCosts.Find(c => c.rarity == Core.Enums.Rarity.Common).expRewardForPlayer;
			Assert.Equal(new[] { gold + missionGold, exp + missionExp + found, 1 }, new[] { user.Gold, user.Experience, user.CampaignStage });
			Assert.Equal(cardExp + mission.cardsToEarnCounts[0], user.Cards["Goblin"].Experience);

			// The claim opens the chest, whose card the player had no experience in yet.
			Assert.Equal(0d, cardExp);
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, BattleFrames), "base not reached, state " + GameStart.CurrentState);
			StandIn.LogMessage -= onLog;
			Assert.Empty(thrown);
			Assert.Equal("Goblin_cCard", GUICommon.instance.chestOpeningCardInfo.DataModel.CardCodeName);
		}

		[Fact]
		public void APlayerBackAfterTheTutorialWinsTheNextMissionsReward()
		{
			// The tutorial won the first three missions (a chest gave him exp in the archer's card); the mission's exp takes
			// him to the next level.
			session = new JobSession(document =>
			{
				JObject answer = JObject.Parse(document);
				answer["scriptData"]["userData"]["CampaignStage"] = 3;
				answer["scriptData"]["userData"]["Experience"] = 90;
				answer["scriptData"]["userData"]["Cards"]["UndeadArcher"]["Experience"] = 2;
				return answer.ToString();
			});
			User user = User.LocalUser;
			CampaignInitData mission = InitDataManager.instance.CampaignSettings[user.CampaignStage];
			int missionGold = (int)mission.goldToEarn, missionExp = (int)mission.expToEarn;
			int gold = user.Gold, exp = user.Experience, level = user.Level;
			double cardExp = user.Cards["UndeadArcher"].Experience;
			Assert.Equal(2d, cardExp);

			GameStart.StartCampaignMission(mission);
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, BattleFrames), "battle not over, state " + GameStart.CurrentState);
			Assert.True(session.Start.RunUntil(() => GUIGameplay.instance.victoryPanel.campaignPanel.IsVisible, 30 * 10), "no victory");

			Assert.Equal(mission.levelCodeName, session.Sent("InitBattle").Attributes.GetString("enemyOrCampaignId"));
			GUIGameplayVictoryCampaignParameters shown = GUIGameplay.instance.victoryPanel.VictoryCampaignParameters;
			Assert.Equal(new[] { missionGold, missionExp }, new[] { shown.GoldAmountToDisplay, shown.ExpAmountToDisplay });
			Assert.Equal(new[] { gold + missionGold, exp + missionExp, mission.stage + 1 }, new[] { user.Gold, user.Experience, user.CampaignStage });
			Assert.Equal(cardExp + mission.cardsToEarnCounts[0], user.Cards[Card.CardToBaseCodeName(mission.cardsToEarn[0])].Experience);
			Assert.Equal(InitDataManager.instance.PlayerLevels.Where(l => l.expRequired <= user.Experience).Max(l => l.level), user.Level);
			Assert.True(user.Level > level);
		}

		[Fact]
		public void ARetreatEndsTheBattleWithNoStarsAndNoReward()
		{
			session = new JobSession();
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
		public void AMissionButtonOnAScaledMapCanvasHasItsOwnScale()
		{
			session = new JobSession();
			GUIBuild.instance.middleOfMidAndFrontCanvas.campaignMap.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			GameStart.StartCampaignMission(GameStart.FirstCampaignMission);
			Assert.True(session.Start.RunUntil(() => GUIBuild.instance.Campaign.missionWindow.IsVisible, BattleFrames), "no mission window");

			Assert.Equal(Vector3.one, GUIBuild.instance.Campaign.mapParts[0].missionButtonDatas[0].button.RectTransform.localScale);
		}

		[Fact]
		public void ACampaignBattleAfterAPvPBattleInTheSameRunPlaysItsCards()
		{
			session = new JobSession();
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
