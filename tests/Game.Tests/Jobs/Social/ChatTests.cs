// The in-game chat: the chat panel's show button, tabs and Send (GUIBuildInGameChat) with the spam filter and the
// profanity filter, and InGameChatManager's history, on a logged-in game at the base.
using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class ChatTests : IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so the logged-in session at the base
		/// exists before the constructor reads the chat singletons below.
		/// </summary>
		readonly JobSession session = new JobSession();
		readonly InGameChatManager chat;
		readonly GUIBuildInGameChat panel;

		public ChatTests()
		{
			chat = InGameChatManager.instance;
			panel = Singleton<GUIBuild>.instance.inGameChat;
		}

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// The text goes in unescaped, so it must hold no quotes. Any extra fields are pasted
		/// inside the object as they are, so they must start with a comma, as in
		/// ",\"isRemoved\":true".
		/// </summary>
		static string Message(string id, string text, string extra = "")
		{
			return "{\"messageId\":\"" + id + "\",\"text\":\"" + text + "\",\"sender\":\"u2\",\"senderObject\":{\"Name\":\"Bob\"},\"sentAt\":\"2026-01-01T10:00:00Z\"" + extra + "}";
		}

		/// <summary>
		/// Types into the input field and presses Send as a player would. No frames run here, so a
		/// server answer arrives only after the caller's session.Frames().
		/// </summary>
		void Type(string text)
		{
			Screens.Type(panel, "inputText", text);
			panel.OnSendButtonClick();
		}

		string[] Shown()
		{
			// Passing true also counts message panels that are inactive.
			return panel.GetComponentsInChildren<GUIMessagePanel>(true).Select(p => p.Message.MessageText).ToArray();
		}

		[Fact]
		public void TheChatButtonShowsTheRegionsHistoryAndASentMessageComesBackIntoIt()
		{
			// The first open logs into chat. The default answer's history holds the single "Hello
			// everyone" message.
			panel.OnShowHideButtonClick();
			session.Frames();
			Assert.NotNull(session.Sent("LoginIntoChat"));
			Assert.True(panel.IsVisible);
			Assert.Equal(Core.Chat.MessageChannelType.Global, chat.CurrentChannel);
			Assert.Equal(new[] { "Hello everyone" }, Shown());

			// The profanity filter runs before sending, so both the request and the history hold
			// the censored text.
			Type("hello idiot");
			session.Frames();
			Assert.Equal(new[] { "hello *****" }, SentTexts());
			Assert.Equal(new[] { "Hello everyone", "hello *****" }, Shown());
		}

		string[] SentTexts()
		{
			// Only region chat posts are counted. Clan posts go out as "SendClanChatMessage",
			// which is why the clan test expects this list to be empty.
			return GSServerStandIn.Requests.Where(r => r.EventKey == "SendRegionChatMessage").Select(r => r.Attributes.GetString("text")).ToArray();
		}

		[Fact]
		public void LoginLoadsTheHistoryOldestFirstAndSendPostsTheCensoredText()
		{
			// The server lists messages newest first. m0 is marked removed and dropped, and m1 is
			// cut at "[*split*]" into "a" and "b", so the reversed history reads a, b, newest.
			GSServerStandIn.SetAnswer("LoginIntoChat", "{\"scriptData\":{\"messages\":[" + Message("m2", "newest") + ","
				+ Message("m1", "a[*split*]b") + "," + Message("m0", "gone", ",\"isRemoved\":true") + "]}}");
			int loaded = 0;

			chat.LoginIntoChat(() => loaded++, () => { });
			session.Frames();

			Assert.NotNull(session.Sent("LoginIntoChat"));
			Assert.Equal(1, loaded);
			Assert.Equal(new[] { "a", "b", "newest" }, chat.GlobalMessagesData.Select(m => m.MessageText).ToArray());

			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"scriptData\":{\"message\":" + Message("m3", "hi") + "}}");
			// The outer spaces are trimmed. The word with its comma and the link each become
			// "*****".
			Type("  you idiot, see www.example.com ");
			session.Frames();

			Assert.Equal(new[] { "you ***** see *****" }, SentTexts());
			Assert.Equal("hi", chat.GlobalMessagesData.Last().MessageText);
		}

		[Fact]
		public void ReachingTheSpamLimitBansTheChatAndSendsEachMessageOnce()
		{
			// The first message goes out at once, and "two" to "four" are held back.
			Type("one");
			Type("two");
			Type("three");
			Type("four");
			Assert.Equal(new[] { "one" }, SentTexts());

			// After the wait, "five" sends all the held messages as one request, each followed by
			// "[*split*]", and bans the chat.
			session.Wait(5.5f);
			Type("five");

			Assert.Equal(new[] { "one", "two[*split*]three[*split*]four[*split*]five[*split*]" }, SentTexts());
			Assert.True(panel.IsChatBanned);
			Assert.False(panel.SendButtonActive);
		}

		[Fact]
		public void AMessageFlushedAtTheSpamLimitHasItsLinksCensored()
		{
			// The held link is censored even though it goes out inside the flushed batch.
			Type("one");
			Type("two");
			Type("see www.example.com");
			Type("four");
			Type("five");

			Assert.Equal(2, SentTexts().Length);
			Assert.DoesNotContain("www.example.com", SentTexts().Last());
		}

		[Fact]
		public void AFailedChatLoginIsTriedAgainOnTheNextOpen()
		{
			GSServerStandIn.SetAnswer("LoginIntoChat", "{\"error\": {\"error\": \"busy\"}}");
			// The login fails. The second click closes the panel, and the third reopens it and
			// logs in again.
			panel.OnShowHideButtonClick();
			session.Frames();
			panel.OnShowHideButtonClick();

			GSServerStandIn.SetAnswer("LoginIntoChat", "{\"scriptData\":{\"messages\":[" + Message("m1", "hi") + "]}}");
			panel.OnShowHideButtonClick();
			session.Frames();
			Assert.Equal(2, GSServerStandIn.Requests.Count(r => r.EventKey == "LoginIntoChat"));
			Assert.Equal(new[] { "hi" }, Shown());
		}

		[Fact]
		public void InAClanTheClanTabShowsItsHistoryWithTheMembersCardRequestsAndPostsToTheClan()
		{
			// The "left" request's sender is not among the members, so only member1's request is
			// kept. clanMaxSize becomes the clan history's limitMessages.
			ClanData clan = new ClanData { clanId = "clan1", clanMaxSize = 50, avatar = "1#1#1#3#1#4#1" };
			clan.clanMembers[User.LocalUser.UserId] = new ClanMemberData { role = Core.Enums.ClanRoleType.Member };
			clan.clanMembers["member1"] = new ClanMemberData { name = "Ann" };
			clan.cardRequests["member1"] = new ClanCardRequestData { cardCodeName = "Goblin_cCard", requiredCards = 10, requestStartDate = DateTime.UtcNow };
			clan.cardRequests["left"] = new ClanCardRequestData { cardCodeName = "Goblin_cCard", requiredCards = 10 };
			User.LocalUser.HandleOnUserClanUpdate(clan);
			panel.OnShowHideButtonClick();
			session.Frames();

			panel.OnClanButtonClick();
			session.Frames();
			Assert.Equal(50, session.Sent("ReciveClanChatMessage").Attributes.GetInt("limitMessages"));
			Assert.Equal(Core.Chat.MessageChannelType.Clan, chat.CurrentChannel);
			Assert.Equal(new[] { "member1" }, chat.CardRequests.Select(m => m.SenderId).ToArray());
			Assert.Single(panel.GetComponentsInChildren<GUIMessageContentDataHelpRequest>(true));
			Assert.Contains("Welcome to the clan", Shown());

			Type("gg");
			session.Frames();
			Assert.Equal("gg", session.Sent("SendClanChatMessage").Attributes.GetString("text"));
			Assert.Empty(SentTexts());
			Assert.Equal("gg", Shown().Last());
		}

		[Fact]
		public void AServerBanIsKeptAtItsLatestAndRefusesMessagesUntilItEnds()
		{
			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"error\":{\"chatBanned\":{\"date\":\"" + DateTime.UtcNow.AddHours(2).ToString("o") + "\",\"reason\":\"spam\"}}}");
			Type("one");
			session.Frames();
			DateTime bannedTill = User.LocalUser.ChatBanned.date;

			// This ban ends an hour earlier than the one kept, so the stored date stays at the
			// later end.
			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"error\":{\"chatBanned\":{\"date\":\"" + DateTime.UtcNow.AddHours(1).ToString("o") + "\"}}}");
			// Calling the manager directly skips the panel's ban check, so "two" is still posted.
			// "three" below is refused by the panel.
			chat.SendChatMessage("two", 0);
			session.Frames();
			Assert.Equal(bannedTill, User.LocalUser.ChatBanned.date);

			Type("three");
			Assert.Equal(new[] { "one", "two" }, SentTexts());
			Assert.True(panel.IsChatBanned);

			// Moving the ban into the past and waiting past the spam window lets the panel send
			// again.
			User.LocalUser.ChatBanned.date = DateTime.Now.AddMinutes(-1);
			session.Wait(6f);
			Type("four");
			Assert.Equal("four", SentTexts().Last());
		}
	}
}
