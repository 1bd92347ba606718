// J43 Bug reporter: ReportSender.SendReport posts the report (title, description, log) to the reports server and
// hands its reply to the caller: success only when the server answers with result true.
using System;
using System.Collections.Generic;
using System.IO;
using Game.Tests.Jobs.Account;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class BugReportTests : IDisposable
	{
		const string Url = "http://reports.example/api/issue/add";

		readonly BaseViewGame game = new BaseViewGame();
		readonly string web = Path.Combine(Path.GetTempPath(), "tjobsaf-web-" + Guid.NewGuid().ToString("N"));
		readonly List<string> log = new List<string>();
		readonly Action<string, string, LogType> onLog;

		public BugReportTests()
		{
			StandIn.WebFolder = web;
			onLog = (message, stack, type) => log.Add(message);
			StandIn.LogMessage += onLog;
		}

		void ServerReplies(string json)
		{
			string file = Path.Combine(web, "reports.example", "api", "issue", "add");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, json);
		}

		Tuple<bool, string> Send()
		{
			Tuple<bool, string> result = null;
			ReportSender.SendReport("Shop freezes", "after buying gold", "log line 1\nlog line 2", null, null, (ok, errors) => result = Tuple.Create(ok, errors));
			game.Frames(3);
			return result;
		}

		[Fact]
		public void AReportIsPostedAndTheServersAcceptanceReported()
		{
			ServerReplies("{\"result\": true, \"errors\": \"\"}");

			Tuple<bool, string> result = Send();

			Assert.Contains(log, line => line.StartsWith("WWW POST " + Url));
			Assert.True(result.Item1);
			Assert.Null(GameObject.Find("Report sender"));
		}

		[Fact]
		public void ARefusalOrAnEmptyReplyIsReportedAsAFailure()
		{
			ServerReplies("{\"result\": false, \"errors\": \"no title\"}");
			Assert.Equal(Tuple.Create(false, "no title"), Send());

			Directory.Delete(web, true);
			Assert.False(Send().Item1);
		}

		public void Dispose()
		{
			StandIn.LogMessage -= onLog;
			game.Dispose();
			if (Directory.Exists(web))
			{
				Directory.Delete(web, true);
			}
		}
	}
}
