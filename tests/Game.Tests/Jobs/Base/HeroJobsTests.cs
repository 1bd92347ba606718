// Choose the starting hero: the hero hall shows the heroes to choose from and the hero selection's Confirm sends
// the one in front to the server, at the player's base; the next start has its card and leads the attack with it (the
// other hero's card gone), and a campaign battle with it runs without a throw.
using System;
using System.Collections.Generic;
using Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class HeroJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void ConfirmingSendsTheHeroInFrontAndTellsTheHall()
		{
			BaseView.Reach(session);
			HeroGroup hall = ChestAndHeroHall.instance.heroGroup;
			string confirmed = null;
			hall.onHeroChoiceBackendConfirmed += hero => confirmed = hero;

			hall.Show();
			Assert.Equal("HeroDruid_l", hall.FrontSlot.HeroCodeName);
			GUICommon.instance.heroSelectionUI.OnConfirmButtonClicked();
			Assert.True(session.Start.RunUntil(() => confirmed != null, 30 * 10), "not confirmed");

			Assert.Equal("HeroDruid_lCard", session.Sent("AddUserStartHero").Attributes.GetString("heroCardCodeName"));
			Assert.Equal("HeroDruid_l", confirmed);
			Assert.Equal("HeroDruid_lCard", User.LocalUser.Cards["HeroDruid"].CodeName);

			// The next start has the chosen hero's card, not the other's, and attacks with it.
			session.Frames();
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal("HeroDruid_lCard", User.LocalUser.Cards["HeroDruid"].CodeName);
			Assert.False(User.LocalUser.Cards.ContainsKey("HeroLich"), "the other hero's card was kept");
			Assert.All(User.LocalUser.AttackSettings, attack => Assert.Equal("HeroDruid_l", attack.HeroId));

			List<string> thrown = new List<string>();
			Action<string, string, LogType> onLog = (message, stack, type) =>
			{
				if (type == LogType.Exception) thrown.Add(message);
			};
			StandIn.LogMessage += onLog;
			GameStart.StartCampaignMission(GameStart.FirstCampaignMission);
			bool finished = again.RunUntil(() => GameStart.IsBattleFinished, 30 * 60 * 3);
			StandIn.LogMessage -= onLog;
			Assert.True(finished, "battle not over, state " + GameStart.CurrentState);
			Assert.Equal("HeroDruid_l", GameManager.instance.PlayerAttackSettings.heroId);
			Assert.Empty(thrown);
		}
	}
}
