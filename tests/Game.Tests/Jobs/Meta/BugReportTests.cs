// J43 Bug reporter: the common GUI's BugReporterWindow opens with a screenshot and an empty report; SendReport posts
// the report (title, description, screenshot, log) through ReportSender to the reports server, which keeps it, and the
// window closes and tells the server's answer: sent, or refused (a report without a title). A reports server that
// answers nothing is a failure.
using System;
using System.Text;
using Game.Tests.Jobs.Account;
using ReportServer;
using UnityEngine;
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

		[Fact]
		public void AReportIsSentFromItsWindowAndKeptByTheServer()
		{
			BugReporterWindow window = OpenReporter();
			window.Report.Tittle = "Shop freezes";
			window.Report.Descrption = "after buying gold";

			window.SendReport();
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

			window.SendReport();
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
