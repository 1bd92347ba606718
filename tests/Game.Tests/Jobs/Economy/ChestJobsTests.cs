// Chests at the player's base, as the host's scenes hold it: a chest the server gives lands in its slot, the chest
// window's buttons set the goblin to unlock it or open it early for gems, an unlocked chest opens into the chest hall,
// whose cards go to the deck on taps until the summary shows (a card found brings the player exp of its rarity with the
// chest's); the star chest and the free chest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.Enums;
using Core.InitData;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ChestJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static UserChestBaseView Base
		{
			get { return UserChestGameplayManager.instance.CurrentBaseView; }
		}

		static GUIBuildChestOpenWindow Window
		{
			get { return GUIBuild.instance.ChestOpenWindow; }
		}

		/// <summary>
		/// The player's document, as the server keeps it, holding in the slot a wooden chest won before, with its gold
		/// and exp.
		/// </summary>
		internal static string WithChest(string user, int slot, float openTime, int gold, int exp)
		{
			JObject document = JObject.Parse(user);
			document["scriptData"]["userData"]["Chests"][slot] = new JObject { ["chestCodeName"] = "WoodenChest", ["gold"] = gold, ["exp"] = exp,
				["openTime"] = openTime, ["createDate"] = "$now", ["startUnlockDate"] = null };
			return document.ToString();
		}

		/// <summary>
		/// The base shows the player's chest in its slot.
		/// </summary>
		internal static UserChestView ChestIn(JobSession session, int slot)
		{
			UserChestView chest = null;
			Assert.True(session.Start.RunUntil(() => (chest = Base.Chests.Find(c => c.SlotIndex == slot)) != null && chest.Skin != null, 60), "no chest in slot " + slot);
			return chest;
		}

		/// <summary>
		/// The cards a wooden chest gives, as the init data's chest names them: its first card of the rarity counted, by
		/// the least count.
		/// </summary>
		static KeyValuePair<string, int> WoodenChestCard
		{
			get
			{
				ChestInitData wooden = InitDataManager.instance.Chests.Find(c => c.chestCodeName == "WoodenChest");
				return new KeyValuePair<string, int>(Card.CardToBaseCodeName(wooden.cardWeights[0].cardCodeName), wooden.raritiesCounts[0].countMin);
			}
		}

		/// <summary>
		/// A tap on the chest opens the chest window on it.
		/// </summary>
		internal static void Tap(JobSession session, UserChestView chest)
		{
			Window.ShowChest(chest);
			session.Frames();
			Assert.True(Window.IsVisible);
		}

		/// <summary>
		/// The chest hall shows the opened chest: each tap sends its next card to the deck, then the summary shows,
		/// and a tap on it closes the hall.
		/// </summary>
		internal static void TapThroughTheChestHall(JobSession session)
		{
			ChestGroup hall = ChestAndHeroHall.instance.chestGroup;
			GUICommonChestOpeningSummary summary = GUICommon.instance.chestOpeningSummary;
			Assert.True(session.Start.RunUntil(() => hall.IsVisible && hall.Initialized, 60), "the chest hall is not shown");
			Assert.True(session.Start.RunUntil(() =>
			{
				hall.OnScreenClicked();
				return summary.IsVisible;
			}, 600), "no summary");
			Assert.True(session.Start.RunUntil(() =>
			{
				summary.OnScreenClicked();
				return !summary.IsVisible;
			}, 300), "the summary stays");
			Assert.False(hall.IsVisible);
		}

		[Fact]
		public void TheGoblinUnlocksAChestWhichFinishesAndOpensToItsGoldExpAndCards()
		{
			session = new JobSession(user => WithChest(user, 1, 1f, 30, 5));
			UserChestView chest = ChestIn(session, 1);
			UserChestWorkerView goblin = Base.Workers[0];
			KeyValuePair<string, int> card = WoodenChestCard;
			int gold = User.LocalUser.Gold, exp = User.LocalUser.Experience, cardExp = (int)User.LocalUser.Cards[card.Key].Experience;

			Tap(session, chest);
			Assert.True(Window.IsOpenButtonAvailable);
			Window.OpenOnClick();
			session.Frames();
			Assert.Equal(1, session.Sent("StartChestUnlocking").Attributes.GetInt("chestId"));
			Assert.True(goblin.IsWorking);
			Assert.Same(goblin, chest.CurrentWorker);
			Assert.Equal(1, User.LocalUser.ChestGoblins[0].workingAtChest);

			// Once its open time has passed the base finishes the unlock on its own.
			Assert.True(session.Start.RunUntil(() => chest.IsUnlocked, 30 * 60 * 30), "not unlocked");
			Assert.Equal(1, session.Sent("FinishChestUnlocking").Attributes.GetInt("chestId"));
			Assert.False(goblin.IsWorking);
			Assert.Equal(-1, User.LocalUser.ChestGoblins[0].workingAtChest);

			// A tap on an unlocked chest opens it: its own gold and exp, and the wooden chest's cards. Its card, in which
			// the player had no experience yet, is found and brings him the player exp of its rarity, which the game counts
			// in the chest's exp.
			Assert.Equal(0, cardExp);
			Rarity rarity = InitDataManager.instance.GameCards.Find(c => c.BaseCodeName == card.Key).rarity;
			int found = InitDataManager.instance.XpCardCosts.Where(c => c.rarity <= rarity).Sum(c => c.expRewardForPlayer);
			chest.TryOpen(false);
			TapThroughTheChestHall(session);
			Assert.False(session.Sent("OpenChest").Attributes.GetBoolean("forceOpenByGems").Value);
			Assert.Equal(gold + 30, User.LocalUser.Gold);
			Assert.Equal(exp + 5 + found, User.LocalUser.Experience);
			Assert.Equal(cardExp + card.Value, User.LocalUser.Cards[card.Key].Experience);
			Assert.Null(User.LocalUser.Chests[1]);
			Assert.True(session.Start.RunUntil(() => !Base.Chests.Contains(chest), 60), "the opened chest stays on its slot");
		}

		/// <summary>
		/// A level reached at the base (here by the experience of an opened chest, while the main menu is the
		/// current menu) shows the level-up window once the chest hall closes.
		/// </summary>
		[Fact]
		public void ALevelReachedAtTheBaseShowsTheLevelUpWindow()
		{
			session = new JobSession(user => WithChest(user, 1, 0f, 0, 100));
			Assert.Equal(InitDataManager.instance.PlayerLevels.Find(l => l.level == 2).expRequired, User.LocalUser.Experience + 100);
			Assert.Equal((int)GUIBuildViewModelType.MainMenu, GUIBuild.instance.MainMenuController.CurrentType);
			UserChestView chest = ChestIn(session, 1);
			Tap(session, chest);
			Window.OpenOnClick();
			Assert.True(session.Start.RunUntil(() => chest.IsUnlocked, 30 * 60), "not unlocked");

			chest.TryOpen(false);
			TapThroughTheChestHall(session);
			session.Frames();

			Assert.Equal(2, User.LocalUser.Level);
			Assert.True(GUIBuild.instance.levelUpWindow.IsVisible);
		}

		[Fact]
		public void AnUnlockingChestOpensAtOnceForItsGemsAndNotForWantOfThem()
		{
			session = new JobSession(user => WithChest(WithChest(user, 1, 3600f, 20, 5), 2, 3600f, 20, 5));
			UserChestView chest = ChestIn(session, 1);
			Tap(session, chest);
			Window.OpenOnClick();
			session.Frames();

			// The window on an unlocking chest offers the speed-up: about 36 gems for an hour at 0.01 gem a second
			// (the server's clock and the game's may be a second apart).
			Tap(session, chest);
			Assert.True(Window.IsSpeedUpButtonAvailable);
			Assert.False(Window.IsOpenButtonAvailable);
			int cost = int.Parse(Window.SpeedUpCostText.Substring(0, Window.SpeedUpCostText.IndexOf('<')));
			Assert.InRange(cost, 36, 37);
			int gems = User.LocalUser.Gems;
			List<RequestAndGlobalResponse> records = new List<RequestAndGlobalResponse>();
			RequestsAndGlobalResponsesManager.instance.onNewRGR += r => records.Add(r);
			Window.SpeedUpOnClick();
			session.Frames();
			Assert.True(session.Sent("OpenChest").Attributes.GetBoolean("forceOpenByGems").Value);
			Assert.True(chest.IsOpened);
			Assert.False(Base.Workers[0].IsWorking);
			Assert.InRange(records.Find(r => r.Request == RequestType.FakeForceOpenChest).globalResponses[0].valueDiff, -cost, 1 - cost);
			Assert.InRange(User.LocalUser.Gems, gems - cost, gems - cost + 1);
			TapThroughTheChestHall(session);

			// With too few gems the missing resources window shows and nothing is sent.
			UserChestView second = ChestIn(session, 2);
			Tap(session, second);
			Window.OpenOnClick();
			session.Frames();
			Tap(session, second);
			Assert.True(Window.IsSpeedUpButtonAvailable);
			gems = User.LocalUser.Gems;
			GSServerStandIn.Requests.Clear();
			Window.SpeedUpOnClick();
			session.Frames();
			Assert.Equal("NOT ENOUGH GEMS!", GUIBuild.instance.paymentPopups.missingResourcesWindow.TitleText);
			Assert.Null(session.Sent("OpenChest"));

			// Nor does the server open it for gems the player no longer has (as when the game still counts gems spent
			// elsewhere): the chest stays.
			GUIBuild.instance.paymentPopups.missingResourcesWindow.Hide();
			User.LocalUser.Gems = 100;
			Tap(session, second);
			Window.SpeedUpOnClick();
			session.Frames();
			Assert.NotNull(session.Sent("OpenChest"));
			Assert.False(second.IsOpened);
			Assert.NotNull(User.LocalUser.Chests[2]);
			Assert.Equal(100, User.LocalUser.Gems);
		}

		[Fact]
		public void TheStarChestIsOfferedWithTenStarsAndOpensOnceToTheArenasStarChest()
		{
			session = new JobSession(user => user.Replace("\"StarsForChest\": 0", "\"StarsForChest\": 10")
				.Replace("\"LastStarChestOpenDate\": \"$now\"", "\"LastStarChestOpenDate\": \"2000-01-01T00:00:00.000Z\""));
			GUIBuildStarChestWindow window = GUIBuild.instance.StarChestWindow;
			GameObject panel = window.transform.Find("panel").gameObject;
			Assert.True(panel.activeSelf);
			ChestInitData star = InitDataManager.instance.Chests.Find(c => c.chestCodeName == User.LocalUser.GetCurrentArena().starPointsChestCodeName);
			int gold = User.LocalUser.Gold;

			window.OpenNowOnClick();
			Assert.True(session.Start.RunUntil(() => !panel.activeSelf, 30 * 10), "the star chest panel stays");
			Assert.NotNull(session.Sent("OpenStarChest"));
			Assert.Equal(gold + star.goldMin, User.LocalUser.Gold);
			TapThroughTheChestHall(session);

			// The next start finds the stars spent and the chest opened today: it is not offered again.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, 30 * 60 * 5), "base view not reached on the next start");
			Assert.Equal(0, User.LocalUser.StarsForChest);
			Assert.Equal(gold + star.goldMin, User.LocalUser.Gold);
			Assert.False(GUIBuild.instance.StarChestWindow.transform.Find("panel").gameObject.activeSelf);
		}

		[Fact]
		public void TheStarChestIsNotOfferedWithFewerStarsOrWithinADayOfTheLast()
		{
			session = new JobSession(user => user.Replace("\"StarsForChest\": 0", "\"StarsForChest\": 9")
				.Replace("\"LastStarChestOpenDate\": \"$now\"", "\"LastStarChestOpenDate\": \"2000-01-01T00:00:00.000Z\""));
			Assert.False(GUIBuild.instance.StarChestWindow.transform.Find("panel").gameObject.activeSelf);
			session.Dispose();

			session = new JobSession(user => user.Replace("\"StarsForChest\": 0", "\"StarsForChest\": 10"));
			Assert.False(GUIBuild.instance.StarChestWindow.transform.Find("panel").gameObject.activeSelf);
		}

		[Fact]
		public void AFreeChestComesIntoTheFirstSlotOnceItsTimeHasPassedAndOpens()
		{
			session = new JobSession(user => user.Replace("\"LastFreeChestOpenDate\": \"$now\"", "\"LastFreeChestOpenDate\": \"2000-01-01T00:00:00.000Z\""));

			// The base asks the server a minute into the game.
			Assert.True(session.Start.RunUntil(() => session.Sent("CheckIfShouldGetFreeChest") != null, 30 * 70), "not asked");
			UserChestView chest = null;
			Assert.True(session.Start.RunUntil(() => (chest = Base.Chests.Find(c => c.SlotIndex == 0)) != null && chest.IsUnlocked, 30 * 60 * 10), "no free chest");
			Assert.True(chest.UserChestSlot.freeChestSlot);
			Assert.Single(Base.Chests);

			int gold = User.LocalUser.Gold;
			chest.TryOpen(false);
			TapThroughTheChestHall(session);
			Assert.Null(User.LocalUser.Chests[0]);
			Assert.Equal(gold + chest.UserChest.gold, User.LocalUser.Gold);

			// Asked again a minute later, the server gives none: the free chest was opened now.
			Assert.True(session.Start.RunUntil(() => GSServerStandIn.Requests.FindAll(r => r.EventKey == "CheckIfShouldGetFreeChest").Count == 2, 30 * 70), "not asked again");
			session.Frames();
			Assert.Null(User.LocalUser.Chests[0]);
		}

		[Fact]
		public void AFreeChestTheServerPushesLandsAloneInTheEmptyFirstSlot()
		{
			session = new JobSession();
			GSServerStandIn.Push("UserAddFreeChest", "{\"UserAddFreeChest\": {\"chest\": {\"chestCodeName\": \"WoodenChest\", \"chestRarity\": 0, \"gold\": 20, "
				+ "\"exp\": 5, \"openTime\": 0, \"createDate\": \"" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "\"}}}");
			Assert.True(session.Start.RunUntil(() => Base.Chests.Count > 0 && Base.Chests[0].Skin != null, 60), "no free chest");

			Assert.Single(Base.Chests);
			Assert.Equal(0, Base.Chests[0].SlotIndex);
			Assert.Equal("WoodenChest", User.LocalUser.Chests[0].chestCodeName);
		}
	}
}
