// J15 the campaign mission: from the base's main menu (War, then Play campaign in the battle menu) the campaign map's
// mission button opens the mission window with the mission's rewards, and its Attack starts the battle against the
// mission's level. On a logged-in game at the base.
using System;
using System.Linq;
using Core;
using Core.InitData;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class CampaignTests : IDisposable
	{
		const int BattleFrames = 30 * 60;

		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void TheMissionIsChosenOnTheMapShowsItsRewardsAndIsAttacked()
		{
			CampaignInitData mission = GameStart.FirstCampaignMission;
			GameStart.StartCampaignMission(mission);
			GUIBuildCampaignMissionWindow window = GUIBuild.instance.Campaign.missionWindow;
			Assert.True(session.Start.RunUntil(() => window.IsVisible, BattleFrames), "no mission window");

			// Gold, exp, then the card with its count.
			Assert.Equal(new[] { "50", "10", "x2" }, window.GetComponentsInChildren<GUIBuildCampaignMissionRewardCard>().Select(c => c.amountLabel.text));
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);
			Assert.Equal(mission.levelCodeName, session.Sent("InitBattle").Attributes.GetString("enemyOrCampaignId"));
			Assert.Equal(mission.levelCodeName, GameplayManager.instance.DefendSettings.playerName);
		}
	}
}
