using System;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class ScratchTests
	{
		readonly ITestOutputHelper output;
		public ScratchTests(ITestOutputHelper o) { output = o; }

		[Fact]
		public void Explore()
		{
			StandIn.Quiet = true;
			string folder = Path.Combine(Path.GetTempPath(), "tj-" + Guid.NewGuid().ToString("N"));
			var start = new GameStart(folder);
			start.Launch();
			start.RunUntil(() => false, 3000);
			output.WriteLine("state " + GameStart.CurrentState + " user " + (User.LocalUser != null ? User.LocalUser.UserId : "null"));
			output.WriteLine(string.Join("\n", GSServerStandIn.Requests.Select(r => r.EventKey)));
			StandIn.Reset();
		}
	}
}
