// J8 clear obstacles: a growable on the base, removed through the growable edit panel and GrowableSpawnManager, down
// to BackendServices' request; the panel sends the player to buy gold first when the removal costs more than held.
using System;
using Core.InitData;
using Core.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class GrowableJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void RemovingAGrowablePaysForItOrAsksForTheMissingGold()
		{
			BaseView.Reach(session);
			// A bush grows on the base: saved in the player's defence and placed on the grid as the defender places it.
			GrowableInitData data = new GrowableInitData { codeName = "Bush", xGridSize = 1, yGridSize = 1, removeCostInGold = 150 };
			InitDataManager.instance.initData.growables.Add(data);
			Vector3 spot = new Vector3(-18f, 0f, -6f);
			User.LocalUser.DefendSettings.Growables.Add(new BuildableEnvironmentInstance("Bush", new Vector2(spot.x, spot.z), 0f));
			Vector2Int field = (Vector2Int)MapGrid.instance.FindClosestField(spot);
			Growable bush = GrowableSpawnManager.instance.SpawnGrowableOnMap(data, field, spot, 0f, 1);
			Assert.Same(bush, MapGrid.instance.Fields[field.x][field.y]);
			GUIBuildEditGrowablePanel panel = GUIBuild.instance.editGrowablePanel;
			panel.SetTarget(bush);
			panel.Show();

			User.LocalUser.Gold = 100;
			panel.OnRemoveGrowableClick();
			Assert.StartsWith("5<", GUIBuild.instance.paymentPopups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("RemoveGrowable"));

			User.LocalUser.Gold = 200;
			panel.OnRemoveGrowableClick();
			session.Frames();
			Assert.Equal(0, session.Sent("RemoveGrowable").Attributes.GetInt("growableListId"));
			Assert.Empty(User.LocalUser.DefendSettings.Growables);
			Assert.True(bush == null);
			Assert.NotSame(bush, MapGrid.instance.Fields[field.x][field.y]);
		}
	}
}
