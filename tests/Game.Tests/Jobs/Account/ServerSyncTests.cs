// Server push and response sync: a pushed script message applied to User by GlobalMessage and raised as an event;
// a request's answer applied by GlobalResponse, raised as events and kept by RequestsAndGlobalResponsesManager
// with the request that brought it.
using System;
using System.Linq;
using Core.Enums;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, which these need because they share
	/// static state such as User.LocalUser and the static events.
	/// </summary>
	[Collection("Unity stand-in")]
	public class ServerSyncTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		/// <summary>
		/// The handler is kept in a field so Dispose can detach this same delegate from the static
		/// event; a new lambda there would not match and would stay attached.
		/// </summary>
		Core.Delegates.OnUserAddChest onFreeChest;
		Action<int, int> onGold;
		Action<RequestAndGlobalResponse> onRecord;

		[Fact]
		public void PushedFreeChestGoesToTheFirstSlotAndIsAnnounced()
		{
			game.ToBase();
			UserChest announced = null;
			onFreeChest = (chest, slot) => announced = chest;
			GlobalMessage.onUserFreeChestReceived += onFreeChest;

			// The pushed JSON nests the chest under the same key as the message's name.
			GSServerStandIn.Push("UserAddFreeChest", "{\"UserAddFreeChest\": {\"chest\": {\"chestCodeName\": \"WoodenChest\", \"gold\": 30}}}");
			// Two frames give the pushed message time to be handled and applied to the user.
			game.Frames(2);

			Assert.NotNull(announced);
			// Same, not Equal: the announced chest must be the very object put into slot 0.
			Assert.Same(announced, User.LocalUser.Chests[0]);
			Assert.Equal("WoodenChest", User.LocalUser.Chests[0].chestCodeName);
			Assert.Equal(30, User.LocalUser.Chests[0].gold);
		}

		[Fact]
		public void AnsweredGoldAndGemsReachTheUserTheEventsAndTheRequestsRecord()
		{
			game.ToBase();
			int gemsBefore = User.LocalUser.Gems;
			int goldBefore = User.LocalUser.Gold;
			int[] goldEvent = null;
			onGold = (newGold, oldGold) => goldEvent = new[] { newGold, oldGold };
			GlobalResponse.onUserGoldChange += onGold;
			RequestAndGlobalResponse record = null;
			// The ?? keeps only the first record raised, so a later request's record cannot
			// replace the one from BuyGold.
			onRecord = r => record = record ?? r;
			RequestsAndGlobalResponsesManager.instance.onNewRGR += onRecord;
			// The answer's values are absolute, not differences: with 500 gold and 40 gems before,
			// it answers 600 gold and 30 gems.
			GSServerStandIn.SetAnswer("BuyGold", "{\"scriptData\": {\"usergold\": " + (goldBefore + 100) + ", \"UserGems\": " + (gemsBefore - 10) + "}}");

			BackendServices.instance.BuyGold(10, 100, null);
			game.Frames(2);

			Assert.Equal(goldBefore + 100, User.LocalUser.Gold);
			Assert.Equal(gemsBefore - 10, User.LocalUser.Gems);
			// The event carries the new value first and the old one second, so 500 gold before
			// gives {600, 500}.
			Assert.Equal(new[] { goldBefore + 100, goldBefore }, goldEvent);
			Assert.Equal(RequestType.BuyGold, record.Request);
			// valueDiff is the new value minus the old: 600 − 500 gives +100 here, and 30 − 40
			// gives −10 for the gems below.
			Assert.Equal(100, record.globalResponses.Single(g => g.globalResponseType == GlobalResponseType.UserGold).valueDiff);
			Assert.Equal(-10, record.globalResponses.Single(g => g.globalResponseType == GlobalResponseType.UserGems).valueDiff);
		}

		[Fact]
		public void TheHUDBarsCountToTheAnsweredValues()
		{
			game.ToBase();
			User user = User.LocalUser;
			// Each target is the user's value now plus or minus a change, so the answer moves all
			// four bars away from what they show.
			int gold = user.Gold + 100, gems = user.Gems - 10, exp = user.Experience + 20, trophies = user.Trophies + 30;
			GSServerStandIn.SetAnswer("BuyGold", "{\"scriptData\": {\"UserGold\": " + gold + ", \"UserGems\": " + gems
				+ ", \"UserExp\": " + exp + ", \"OnUserTrophiesChange\": " + trophies + "}}");

			BackendServices.instance.BuyGold(10, 100, null);
			game.Frames(2);
			// Two frames after the answer the gold bar is still counting, not yet at the new
			// value.
			Assert.NotEqual(gold, PlayerHUD.instance.GoldDisplayed);
			// Three seconds give the bars time to finish counting.
			game.Seconds(3);

			PlayerHUD hud = PlayerHUD.instance;
			Assert.Equal(new[] { gold, gems, exp, trophies }, new[] { hud.GoldDisplayed, hud.GemsDisplayed, hud.ExperienceDisplayed, hud.TrophiesDisplayed });
			// The bar's added text shows the difference (+100), followed by the gold sprite.
			Assert.Equal("+100" + TMProSprites.GetSpriteString(TMProSprites.Gold), hud.goldHUDBarAnimate.addedValueText.text);
		}

		[Fact]
		public void AMalformedValueIsSkippedAndTheOtherChangesOfTheAnswerStillApply()
		{
			game.ToBase();
			int goldBefore = User.LocalUser.Gold;
			// "lots" is not a number and "NotAChange" is not a change the test expects to see
			// applied.
			GSServerStandIn.SetAnswer("BuyGold", "{\"scriptData\": {\"UserGold\": \"lots\", \"UserGems\": 7, \"NotAChange\": 1}}");

			BackendServices.instance.BuyGold(10, 100, null);
			game.Frames(2);

			// The gold that could not be read leaves the user's gold as it was.
			Assert.Equal(goldBefore, User.LocalUser.Gold);
			Assert.Equal(7, User.LocalUser.Gems);
		}

		public void Dispose()
		{
			// Only handlers that a test attached are non-null; removing a null handler leaves the
			// event as it was.
			GlobalMessage.onUserFreeChestReceived -= onFreeChest;
			GlobalResponse.onUserGoldChange -= onGold;
			game.Dispose();
		}
	}
}
