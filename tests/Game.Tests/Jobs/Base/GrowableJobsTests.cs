// J8 clear obstacles: the bush that grows on a new player's base is tapped, and the growable edit panel's remove
// button clears it through GrowableSpawnManager, down to BackendServices' request; the panel sends the player to get
// the gold first when the removal costs more than held.
using System;
using System.Linq;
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
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void ATappedBushIsRemovedWhenItsPriceIsPaidElseTheMissingGoldIsAskedFor()
		{
			BaseView.PastTheHatchHint(session);
			Growable bush = UnityEngine.Object.FindObjectsOfType<Growable>().Single();
			Assert.Equal("Bush", bush.CodeName);
			Vector2Int field = bush.MapGridPosition;
			Assert.Same(bush, MapGrid.instance.Fields[field.x][field.y]);

			BaseView.Tap(session.Start, bush.Position + Vector3.up * 1.5f);
			Assert.True(bush.IsEditing);
			GUIBuildEditGrowablePanel panel = GUIBuild.instance.editGrowablePanel;
			Assert.StartsWith("100<", panel.RemoveCostText);

			// 50 gold of the 100: the 50 missing are offered for 5 gems.
			User.LocalUser.Gold = 50;
			panel.OnRemoveGrowableClick();
			Assert.StartsWith("5<", GUIBuild.instance.paymentPopups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("RemoveGrowable"));

			User.LocalUser.Gold = 200;
			panel.OnRemoveGrowableClick();
			session.Frames();
			Assert.Equal(0, session.Sent("RemoveGrowable").Attributes.GetInt("growableListId"));
			Assert.Empty(User.LocalUser.DefendSettings.Growables);
			Assert.True(bush == null);
			Assert.True(MapGrid.instance.IsFieldFree(field));
		}
	}
}
