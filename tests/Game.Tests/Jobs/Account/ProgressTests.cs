// A new player plays the tutorial through (the host's TutorialPlayer) to his base; the next start on the
// same data folder logs him in with what he had at its end: the name he chose, his level and exp, his cards (the chosen
// start hero's, leading his attack, the evolved elf archer's), the achievement stage the evolve reached and the tower he
// placed.
using System;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class ProgressTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "tprogress-" + Guid.NewGuid().ToString("N"));

		static void ToBase(GameStart start, int frames)
		{
			start.Launch();
			Assert.True(start.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialFinished && GameStart.IsAtBaseView, frames), "base view not reached, state " + GameStart.CurrentState);
			// The answers still waiting are handled.
			start.RunUntil(() => false, 5);
		}

		[Fact]
		public void TheNextStartAfterTheTutorialGivesBackWhatThePlayerHad()
		{
			StandIn.Quiet = true;
			ToBase(new GameStart(folder), BaseViewGame.FrameLimit * 8);
			string name = BaseViewGame.Sent("UpdateUserName").Single().GetString("username");
			User first = User.LocalUser;
			Assert.Equal(name, first.Name);
			Assert.Contains("HeroDruid", first.Cards.Keys);
			Assert.Equal(1, AchievementManager.instance.UserAchievements["Evolver"].tierStage);

			ToBase(new GameStart(folder), BaseViewGame.FrameLimit);
			User again = User.LocalUser;
			Assert.NotSame(first, again);
			Assert.Equal(name, again.Name);
			Assert.True(again.IsUserNameSet);
			Assert.Equal(first.Level, again.Level);
			Assert.Equal(first.Experience, again.Experience);
			// The chosen start hero leads his attack; the other hero's card, which the tutorial's versus battle lent him
			// again as its campaign hero, is gone.
			Assert.Equal(first.Cards.Keys.Where(card => card != "HeroLich").OrderBy(card => card), again.Cards.Keys.OrderBy(card => card));
			Assert.All(again.Cards.Values, card => Assert.Equal(first.Cards[card.BaseCodeName].CodeName, card.CodeName));
			Assert.Equal("HeroDruid_l", again.AttackSettings0.HeroId);
			Assert.Equal(first.Cards["ElfArcher"].Experience, again.Cards["ElfArcher"].Experience);
			Assert.Equal(first.Cards["HeroDruid"].Experience, again.Cards["HeroDruid"].Experience);
			Assert.Equal(first.DefendSettings.Entities.Select(e => e.CodeName + e.Position2D), again.DefendSettings.Entities.Select(e => e.CodeName + e.Position2D));
			Assert.Equal(1, AchievementManager.instance.UserAchievements["Evolver"].tierStage);
			Assert.Empty(BaseViewGame.Sent("SetTutorialStage"));
		}

		public void Dispose()
		{
			StandIn.Reset();
			GSServerStandIn.Reset();
			UIPro.InteractableElement.ignoreAnyInteraction = false;
			GUIGameplayHUDSkill.isDraggingBlocked = false;
			GUIGameplayHUDSkills.isUsingSkillsBlocked = false;
			StandIn.Quiet = false;
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
