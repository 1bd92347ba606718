// J31 the in-game chat: InGameChatManager's login and history, and the chat panel's Send (GUIBuildInGameChat) with the
// spam filter and the profanity filter, on a logged-in game at the base.
using System;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class ChatTests : IDisposable
	{
		readonly JobSession session = new JobSession();
		readonly InGameChatManager chat;
		readonly GUIBuildInGameChat panel;

		public ChatTests()
		{
			chat = InGameChatManager.instance;
			SceneObjects.Set(chat, "messagesLimit", 50);
			panel = Singleton<GUIBuild>.instance.inGameChat;
			// What the panel's Global tab sets (its Start stops before: the host's chat panel lacks its tab group).
			chat.CurrentChannel = Core.Chat.MessageChannelType.Global;
			session.Frames(1);
		}

		public void Dispose()
		{
			session.Dispose();
		}

		static string Message(string id, string text, string extra = "")
		{
			return "{\"messageId\":\"" + id + "\",\"text\":\"" + text + "\",\"sender\":\"u2\",\"senderObject\":{\"Name\":\"Bob\"},\"sentAt\":\"2026-01-01T10:00:00Z\"" + extra + "}";
		}

		void Type(string text)
		{
			object input = typeof(GUIBuildInGameChat).GetField("inputText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
			input.GetType().GetProperty("text").SetValue(input, text);
			panel.OnSendButtonClick();
		}

		string[] SentTexts()
		{
			return GSServerStandIn.Requests.Where(r => r.EventKey == "SendRegionChatMessage").Select(r => r.Attributes.GetString("text")).ToArray();
		}

		[Fact]
		public void LoginLoadsTheHistoryOldestFirstAndSendPostsTheCensoredText()
		{
			GSServerStandIn.SetAnswer("LoginIntoChat", "{\"scriptData\":{\"messages\":[" + Message("m2", "newest") + ","
				+ Message("m1", "a[*split*]b") + "," + Message("m0", "gone", ",\"isRemoved\":true") + "]}}");
			int loaded = 0;

			chat.LoginIntoChat(() => loaded++, () => { });
			session.Frames();

			Assert.NotNull(session.Sent("LoginIntoChat"));
			Assert.Equal(1, loaded);
			Assert.Equal(new[] { "a", "b", "newest" }, chat.GlobalMessagesData.Select(m => m.MessageText).ToArray());

			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"scriptData\":{\"message\":" + Message("m3", "hi") + "}}");
			Type("  you idiot, see www.example.com ");
			session.Frames();

			Assert.Equal(new[] { "you ***** see *****" }, SentTexts());
			Assert.Equal("hi", chat.GlobalMessagesData.Last().MessageText);
		}

		[Fact]
		public void ReachingTheSpamLimitBansTheChatAndSendsEachMessageOnce()
		{
			Type("one");
			Type("two");
			Type("three");
			Type("four");
			Assert.Equal(new[] { "one" }, SentTexts());

			session.Wait(5.5f);
			Type("five");

			Assert.Equal(new[] { "one", "two[*split*]three[*split*]four[*split*]five[*split*]" }, SentTexts());
			Assert.True(panel.IsChatBanned);
			Assert.False(panel.SendButtonActive);
		}

		[Fact]
		public void TheClanChannelLoadsItsHistoryWithTheMembersCardRequestsAndPostsToTheClan()
		{
			ClanData clan = new ClanData { clanId = "clan1" };
			clan.clanMembers[User.LocalUser.UserId] = new ClanMemberData { role = Core.Enums.ClanRoleType.Member };
			clan.clanMembers["member1"] = new ClanMemberData { name = "Ann" };
			clan.cardRequests["member1"] = new ClanCardRequestData { cardCodeName = "Goblin_cCard", requiredCards = 10 };
			clan.cardRequests["left"] = new ClanCardRequestData { cardCodeName = "Goblin_cCard", requiredCards = 10 };
			User.LocalUser.HandleOnUserClanUpdate(clan);
			GSServerStandIn.SetAnswer("ReciveClanChatMessage", "{\"scriptData\":{\"messages\":[" + Message("c2", "later") + "," + Message("c1", "hello") + "]}}");
			int loaded = 0;

			chat.LoadClanChatHistory(() => loaded++, () => { });
			session.Frames();

			Assert.Equal(1, loaded);
			Assert.Equal(new[] { "hello", "later" }, chat.ClanMessagesData.Select(m => m.MessageText).ToArray());
			Assert.Equal(new[] { "member1" }, chat.CardRequests.Select(m => m.SenderId).ToArray());

			chat.CurrentChannel = Core.Chat.MessageChannelType.Clan;
			chat.SendChatMessage("gg", 0);
			Assert.Equal("gg", session.Sent("SendClanChatMessage").Attributes.GetString("text"));
			Assert.Empty(SentTexts());
		}

		[Fact]
		public void AServerBanIsKeptAtItsLatestAndRefusesMessagesUntilItEnds()
		{
			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"error\":{\"chatBanned\":{\"date\":\"" + DateTime.UtcNow.AddHours(2).ToString("o") + "\",\"reason\":\"spam\"}}}");
			Type("one");
			session.Frames();
			DateTime bannedTill = User.LocalUser.ChatBanned.date;

			GSServerStandIn.SetAnswer("SendRegionChatMessage", "{\"error\":{\"chatBanned\":{\"date\":\"" + DateTime.UtcNow.AddHours(1).ToString("o") + "\"}}}");
			chat.SendChatMessage("two", 0);
			session.Frames();
			Assert.Equal(bannedTill, User.LocalUser.ChatBanned.date);

			Type("three");
			Assert.Equal(new[] { "one", "two" }, SentTexts());
			Assert.True(panel.IsChatBanned);

			User.LocalUser.ChatBanned.date = DateTime.Now.AddMinutes(-1);
			session.Wait(6f);
			Type("four");
			Assert.Equal("four", SentTexts().Last());
		}
	}
}
