// Bug reporter: the common GUI's BugReporterWindow opens with a screenshot and an empty report, whose title and
// description are typed into the window's fields; its send button (SendReport) posts the report (title, description,
// screenshot, log) through ReportSender to the reports server, which keeps it, and the window closes and tells the
// server's answer: sent, or refused (a report without a title). A reports server that answers nothing is a failure.
using System;
using System.Text;
using Game.Tests.Jobs.Account;
using ReportServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class BugReportTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		BugReporterWindow OpenReporter()
		{
			game.ToBase();
			BugReporterWindow window = BugReporterWindow.instance;
			window.Show();
			game.Frames(3);
			Assert.NotNull(window.Report);
			return window;
		}

		static void Press(BugReporterWindow window, string button)
		{
			ExecuteEvents.Execute(window.transform.Find(button).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		[Fact]
		public void AReportIsTypedIntoItsWindowSentWithItsButtonAndKeptByTheServer()
		{
			BugReporterWindow window = OpenReporter();
			window.transform.Find("Panel/Title").GetComponent<TMPro.TMP_InputField>().text = "Shop freezes";
			window.transform.Find("Panel/Description").GetComponent<TMPro.TMP_InputField>().text = "after buying gold";

			Press(window, "Panel/SendButton");
			game.Frames(3);

			var report = Assert.Single(ReportServerStandIn.Reports);
			Assert.Equal("Shop freezes", ReportServerStandIn.Field(report, "title"));
			Assert.EndsWith("after buying gold", ReportServerStandIn.Field(report, "description"));
			Assert.Contains("Enter game state: PlayingGameplayState", ReportServerStandIn.Field(report, "file_log"));
			Assert.NotEmpty(report["file_screen"]);
			Assert.False(window.IsVisible);
			Assert.Null(window.Report);
			Assert.Equal(PopupCase.BugReportSendSucceded, PopupWindow.instance.CurrentPopupMessage.popupCase);
		}

		[Fact]
		public void AReportWithoutATitleIsRefused()
		{
			BugReporterWindow window = OpenReporter();

			Press(window, "Panel/SendButton");
			game.Frames(3);

			Assert.Empty(ReportServerStandIn.Reports);
			Assert.Equal(PopupCase.BugReportSendFailed, PopupWindow.instance.CurrentPopupMessage.popupCase);
		}

		[Fact]
		public void AServerThatAnswersNothingIsAFailure()
		{
			game.ToBase();
			StandIn.FormServers.Remove(ReportServerStandIn.Url);
			Tuple<bool, string> result = null;

			ReportSender.SendReport("Shop freezes", "after buying gold", "log", null, null, (ok, errors) => result = Tuple.Create(ok, errors));
			game.Frames(3);

			Assert.False(result.Item1);
			Assert.Null(GameObject.Find("Report sender"));
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
