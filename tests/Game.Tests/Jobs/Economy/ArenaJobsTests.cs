// Arena and tier-spending rewards at the player's base, as the host's scenes hold them: the trophies that a PvP
// win against the locked opponent brings (as his matchmaking data names them) take the player to the next arena,
// whose window shows back at the base and claims the arena's triggered reward; a running tier-spending event's news
// opens its menu, a panel a tier, whose reached tier is claimed.
using System;
using System.Linq;
using Core;
using Core.InitData;
using Game.Tests.Jobs.Battle;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ArenaJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void APvPWinAddsTheTrophiesItNamedWhichUnlockTheNextArenaWhoseRewardIsClaimedInItsWindow()
		{
			// A trophy short of the second arena, the player wins against the opponent the choose-player menu locked.
			session = new JobSession(document =>
			{
				JObject answer = JObject.Parse(document);
				answer["scriptData"]["userData"]["Trophies"] = 99;
				answer["scriptData"]["userData"]["MaxTrophies"] = 99;
				return answer.ToString();
			});
			int trophies = User.LocalUser.Trophies;
			PvpBattle.GoAndFight(session);
			MatchmakingData opponent = BackendServices.instance.TryGetPvpLockCacheForUid(PvpBattle.Opponent);
			Assert.True(opponent.TrophiesToWin > 0);
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, PvpBattle.BattleFrames), "battle not over");
			Assert.Equal(3, GameplayManager.CalcStarsForDestructionProgress(GameplayManager.instance.FinalDestructionProgress));
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);
			Assert.Equal(new[] { trophies + opponent.TrophiesToWin, trophies + opponent.TrophiesToWin }, new[] { User.LocalUser.Trophies, User.LocalUser.MaxTrophies });

			GUIBuildArenaChangedWindow window = GUIBuild.instance.arenaChangedWindow;
			Assert.True(session.Start.RunUntil(() => window.IsVisible, 30 * 5), "no arena window");
			Assert.Equal("Arena2", User.LocalUser.GetCurrentArena().arenaCodeName);
			Assert.Equal("Mines", User.LocalUser.GetCurrentArena().mapRegionName);
			Assert.True(window.RewardGained);

			// The reward's chest goes into the first free slot after the free chest's.
			int slot = User.LocalUser.Chests.FindIndex(1, chest => chest == null);
			window.OnClaimButtonClick();
			session.Frames();

			Assert.Equal("Arena2_Unlock", session.Sent("TriggerReceiveReward").Attributes.GetString("triggeredRewardId"));
			Assert.Equal("Arena2_Star", User.LocalUser.TriggeredRewards["Arena2_Unlock"].chestRewardCodeName);
			Assert.Equal("Arena2_Star", User.LocalUser.Chests[slot].chestCodeName);
			Assert.False(window.IsVisible);
		}

		[Fact]
		public void ATierSpendingEventsNewsOpensItsMenuWhoseReachedTierIsClaimed()
		{
			// The player spent 120 gold in an event whose tiers give 100 gold at 100 and a star chest at 500; the news
			// tells of it.
			session = new JobSession(user =>
			{
				GSServerStandIn.SetAnswer("GetNews", "{\"scriptData\": {\"news\": [{\"newsType\": \"TierSpending\", \"codeName\": \"Spend\", "
					+ "\"startDateISO\": \"2020-01-01T00:00:00.000Z\", \"endDateISO\": \"2099-01-01T00:00:00.000Z\", \"inputs\": {\"TierSpendingId\": \"Spend1\"}}]}}");
				return user.Replace("\"TierSpendings\": []", "\"TierSpendings\": [{\"tierSpendingId\": \"Spend1\", \"endRoundDate\": \"2099-01-01T00:00:00.000Z\", "
					+ "\"endDate\": \"2099-01-01T00:00:00.000Z\", \"currencyType\": \"Gold\", \"exp\": 120, \"roundsLeft\": 1, \"currentRoundId\": \"1\", "
					+ "\"tiers\": [{\"trigger\": 100, \"reward\": \"Gold100\"}, {\"trigger\": 500, \"reward\": \"Arena1_Star\"}]}]");
			});
			Assert.True(session.Start.RunUntil(() => NewsManager.instance.IsNewsReloaded, 30 * 10), "no news");
			GUIBuild.instance.MainMenu.OnNewsButtonClick();
			session.Frames();
			GUIBuild.instance.newsPopup.newsPanel.GetComponentInChildren<GUIBuildNewsPopupNewsPanelNewsButton>().OnButtonClick();
			session.Frames();

			Assert.Equal((int)GUIBuildViewModelType.TierSpendingMenu, GUIBuild.instance.MainMenuController.CurrentType);
			GUIBuildTierSpendingMenu menu = GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildTierSpendingMenu>();
			GUIBuildTierSpendingMenuRewardPanel[] panels = menu.GetComponentsInChildren<GUIBuildTierSpendingMenuRewardPanel>();
			Assert.Equal(2, panels.Length);
			Assert.True(panels[0].claimButton.Interactable);
			Assert.False(panels[1].claimButton.Interactable);

			// The tier not reached is not claimed; the reached one is.
			panels[1].OnClaimButtonClick();
			session.Frames();
			Assert.Null(session.Sent("RedeemTier"));
			int gold = User.LocalUser.Gold;
			panels[0].OnClaimButtonClick();
			session.Frames();

			GSData redeem = session.Sent("RedeemTier").Attributes;
			Assert.Equal("Spend1", redeem.GetString("tierSpendingId"));
			Assert.Equal(0, redeem.GetInt("tierId"));
			Assert.True(User.LocalUser.TierSpendings.Single().tiers[0].isRedeemed);
			Assert.Equal(gold + InitDataManager.instance.ChestsDict["Gold100"].goldMin, User.LocalUser.Gold);
			Assert.True(menu.GetComponentsInChildren<GUIBuildTierSpendingMenuRewardPanel>()[0].claimedIndicator.gameObject.activeSelf);
		}
	}
}
