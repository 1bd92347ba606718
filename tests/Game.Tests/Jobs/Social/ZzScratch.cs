using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class ZzScratch
	{
		readonly ITestOutputHelper output;
		public ZzScratch(ITestOutputHelper o) { output = o; }

		[Fact]
		public void Explore()
		{
			using (var s = new JobSession())
			{
				var chat = Singleton<GUIBuild>.instance.inGameChat;
				output.WriteLine("chat " + (chat != null) + " active " + (chat != null && chat.isActiveAndEnabled));
				output.WriteLine("igcm " + (InGameChatManager.instance != null) + " pf " + (ProfanityFilter.instance != null) + " clan " + (ClanManager.instance != null) + " upm " + (UserProfileManager.instance != null)+ " fu " + (FileUploader.instance != null) + " friends " + (FriendsManager.instance != null) + " ucgm " + (UserChestGameplayManager.instance != null));
				output.WriteLine(string.Join(",", GSServerStandIn.Requests.Select(r => r.EventKey)));
			}
		}
	}
}
