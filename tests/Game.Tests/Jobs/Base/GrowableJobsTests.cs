// Clear obstacles: the bush that grows on a new player's base is tapped, and the growable edit panel's remove
// button clears it through GrowableSpawnManager, down to BackendServices' request: the server charges the removal
// cost the init data names, and the next start has the bush gone; the panel sends a player short of the gold to get
// it first.
using System;
using System.Linq;
using Core.InitData;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class GrowableJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		/// <summary>
		/// The player's bush, tapped: its edit panel is shown.
		/// </summary>
		GUIBuildEditGrowablePanel TapTheBush(out Growable bush)
		{
			BaseView.PastTheHatchHint(session);
			bush = UnityEngine.Object.FindObjectsOfType<Growable>().Single();
			Assert.Equal("Bush", bush.CodeName);
			BaseView.Tap(session.Start, bush.Position + Vector3.up * 1.5f);
			Assert.True(bush.IsEditing);
			return GUIBuild.instance.editGrowablePanel;
		}

		static int RemoveCost
		{
			get { return InitDataManager.instance.GrowableDict["Bush"].removeCostInGold; }
		}

		[Fact]
		public void ABushIsClearedForItsRemovalCostAndStaysClearedOnTheNextStart()
		{
			session = new JobSession();
			GUIBuildEditGrowablePanel panel = TapTheBush(out Growable bush);
			Vector2Int field = bush.MapGridPosition;
			Assert.Same(bush, MapGrid.instance.Fields[field.x][field.y]);
			Assert.StartsWith(RemoveCost + "<", panel.RemoveCostText);
			int gold = User.LocalUser.Gold;

			panel.OnRemoveGrowableClick();
			session.Frames();
			Assert.Equal(0, session.Sent("RemoveGrowable").Attributes.GetInt("growableListId"));
			Assert.Equal(gold - RemoveCost, User.LocalUser.Gold);
			Assert.Empty(User.LocalUser.DefendSettings.Growables);
			Assert.True(bush == null);
			Assert.True(MapGrid.instance.IsFieldFree(field));

			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal(gold - RemoveCost, User.LocalUser.Gold);
			Assert.Empty(User.LocalUser.DefendSettings.Growables);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Growable>());
		}

		[Fact]
		public void APlayerShortOfTheRemovalCostIsAskedForTheMissingGold()
		{
			// The player holds 50 gold.
			session = new JobSession(user =>
			{
				JObject document = JObject.Parse(user);
				document["scriptData"]["userData"]["Gold"] = 50;
				return document.ToString();
			});
			GUIBuildEditGrowablePanel panel = TapTheBush(out Growable bush);

			panel.OnRemoveGrowableClick();
			int gemsToGold = InitDataManager.instance.GameSettings.gemsToGoldMultiplier;
			Assert.StartsWith((RemoveCost - 50) / gemsToGold + "<", GUIBuild.instance.paymentPopups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("RemoveGrowable"));
			Assert.True(bush != null);
		}
	}
}
