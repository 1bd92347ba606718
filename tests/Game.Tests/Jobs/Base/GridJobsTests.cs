// J7 build and edit the base on the grid, through BuildManager, the entities' build views, the grid and the build
// view buttons, at the player's base, down to BackendServices' settings batch.
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class GridJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public GridJobsTests()
		{
			BaseView.Reach(session);
		}

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUIBuildViewButtons Buttons
		{
			get { return GUIBuild.instance.BuildViewButtons; }
		}

		static EntityBuildView ViewOf(string packageName)
		{
			return BuildManager.instance.BuildViewList.First(v => v.Entity.PackageName == packageName);
		}

		[Fact]
		public void PlacingTurningAndStoringABuildingIsBatchedToTheServer()
		{
			int placed = User.LocalUser.DefendSettings.Entities.Count;
			Vector2 field = MapGrid.instance.FindClosestField(new Vector3(-16f, 0f, -6f));

			EntityBuildView tower = BuildManager.instance.SpawnEntityFromStorage("SniperTower_c", MapGrid.instance.FieldCoordinatesToPos(field));
			Assert.True(session.Start.RunUntil(() => tower.IsEditing, 60), "not editing");
			Buttons.OnConfirm();
			Assert.False(tower.IsEditing);
			Assert.Same(tower, MapGrid.instance.Fields[(int)tower.TakenFieldCoordinates.x][(int)tower.TakenFieldCoordinates.y]);
			Assert.Equal(placed + 1, User.LocalUser.DefendSettings.Entities.Count);
			Assert.Equal(placed, tower.Entity.DefendSettingsInstanceId);
			Assert.Equal("SniperTower_c", User.LocalUser.DefendSettings.Entities[placed].CodeName);

			Assert.True(tower.StartEditing());
			float turned = tower.Entity.Trans.rotation.eulerAngles.y + 60f;
			Buttons.OnRotateRight();
			Buttons.OnConfirm();
			Assert.Equal(turned % 360f, User.LocalUser.DefendSettings.Entities[placed].Rotation, 2);

			Assert.True(tower.StartEditing());
			Buttons.OnToStorage();
			Assert.Equal(placed, User.LocalUser.DefendSettings.Entities.Count);
			Assert.DoesNotContain(tower, BuildManager.instance.BuildViewList);

			Assert.True(session.Start.RunUntil(() => session.Sent("UpdateSettingsBatch") != null, 30 * 70), "no batch within 70 s");
			List<GSData> entities = session.Sent("UpdateSettingsBatch").Attributes.GetGSData("settingsBatch").GetGSData("json").GetGSDataList("defendSettingsEntities");
			Assert.Equal(User.LocalUser.DefendSettings.Entities.Select(e => e.CodeName), entities.Select(e => e.GetString("CodeName")));
		}

		[Fact]
		public void ABuildingCannotBeMovedOntoAFieldAnotherHolds()
		{
			EntityBuildView tower = ViewOf("UndeadTower");
			EntityBuildView mainBase = ViewOf("MainBase");
			Vector3 start = tower.Entity.Position;
			float x = User.LocalUser.DefendSettings.Entities[tower.Entity.DefendSettingsInstanceId].Position2D.x;

			Assert.True(tower.StartEditing());
			tower.Entity.Position = mainBase.Entity.Position;
			tower.ManualMoveTo(mainBase.TakenFieldCoordinates);
			Assert.False(tower.CanBuild);
			Buttons.OnConfirm();
			session.Frames();

			Assert.False(tower.IsEditing);
			Assert.Equal(start, tower.Entity.Position);
			Assert.Same(mainBase, MapGrid.instance.Fields[(int)mainBase.TakenFieldCoordinates.x][(int)mainBase.TakenFieldCoordinates.y]);
			Assert.Equal(x, User.LocalUser.DefendSettings.Entities[tower.Entity.DefendSettingsInstanceId].Position2D.x);

			// Back on its own field it may stay.
			Assert.True(tower.StartEditing());
			Assert.True(tower.CanBuild);
		}
	}
}
