// Customer support ticket: the settings menu's support button opens the account SDK's support plate
// (CustomerSupportManager) with the player's details; the menu's ticket form, SupportPanel.OnSendClicked, checks the
// fields, posts the ticket to the support page (a web POST), then clears the ticket and keeps the player's e-mail.
using System;
using System.Collections.Generic;
using Game.Tests.Jobs.Account;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	/// <summary>
	/// Opens the support panel from the settings menu and checks that the player's id reached the
	/// account SDK. The tests then drive SupportPanel's handlers and judge whether a ticket was
	/// sent from the log lines captured through StandIn.LogMessage. OpenPanel clears the log after
	/// one frame, so only lines produced by the send count.
	/// </summary>
	[Collection("Unity stand-in")]
	public class SupportTicketTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		readonly List<string> log = new List<string>();
		/// <summary>
		/// Kept in a field so Dispose can remove the same delegate it added.
		/// </summary>
		readonly Action<string, string, LogType> onLog;
		SupportPanel panel;

		public SupportTicketTests()
		{
			onLog = (message, stack, type) => log.Add(message);
			StandIn.LogMessage += onLog;
		}

		void OpenPanel()
		{
			game.ToBase();
			GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true).OnSettingsButtonClick();
			GUIBuildSettingsMenu menu = GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildSettingsMenu>(true);
			menu.OnSupportButtonClicked();
			Assert.Equal(User.LocalUser.UserId, NPA.NPAccount.Instance.LastCSInfo["UserId"]);
			panel = menu.GetComponentInChildren<SupportPanel>(true);
			// One frame runs before the log is cleared, so lines from opening the panel don't
			// count as a post.
			game.Frames(1);
			log.Clear();
		}

		bool Posted
		{
			// True when any captured line starts with a WWW POST to reportTicket.php under the
			// dynamic URL.
			get { return log.Exists(line => line.StartsWith("WWW POST " + URLMappings.DynamicURL + "reportTicket.php")); }
		}

		[Fact]
		public void AFilledTicketIsPostedAndCleared()
		{
			OpenPanel();
			panel.OnCategoryChanged((int)SupportCategory.Payment);
			panel.OnEmailChanged("player@example.com");
			panel.descriptionField.text = "My gems are gone";
			// The field's text is set and its change handler is called with that same text, as
			// typing would do both.
			panel.OnDescriptionChanged(panel.descriptionField.text);

			panel.OnSendClicked();
			game.Frames(3);

			Assert.True(Posted);
			Assert.Equal("Your ticket was successfully reported!", FloatingText.instance.FloatingTextContent);
			Assert.Equal("player@example.com", PlayerPrefsManager.GetString("userEmailAddress"));
			Assert.Equal(string.Empty, panel.descriptionField.text);
		}

		[Fact]
		public void AnIncompleteTicketShowsEachMissingFieldAndIsNotSent()
		{
			OpenPanel();
			// No category, no description and an e-mail without an address's form, so all three
			// error markers must show and nothing is posted.
			panel.OnEmailChanged("not an address");

			panel.OnSendClicked();
			game.Frames(3);

			Assert.True(panel.IsCategoryErrorVisible);
			Assert.True(panel.IsEmailErrorVisible);
			Assert.True(panel.IsReportErrorVisible);
			Assert.Equal("Please fill in all fields!", FloatingText.instance.FloatingTextContent);
			Assert.False(Posted);
		}

		public void Dispose()
		{
			StandIn.LogMessage -= onLog;
			game.Dispose();
		}
	}
}
