// Build and edit the base on the grid, from the player's base: the storage's cards, taps and drags of the finger
// on the buildings (the pointer, the camera, BuildManager, the entities' build views and the grid) and the build view
// buttons, down to BackendServices' settings batch, which the server keeps for the next start.
using System;
using System.Linq;
using Core;
using GameSparks.Core;
using Host;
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
			BaseView.PastTheHatchHint(session);
		}

		public void Dispose()
		{
			// The mouse button is let up so that a finger left down by a failing drag is not still
			// held when the next test of the collection starts.
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		static GUIBuildViewButtons Buttons
		{
			get { return GUIBuild.instance.BuildViewButtons; }
		}

		static EntityBuildView ViewOf(string packageName)
		{
			// First throws if no build view on the base has that package name, so a missing
			// building fails the test at this lookup.
			return BuildManager.instance.BuildViewList.First(v => v.Entity.PackageName == packageName);
		}

		static Vector3 Screen(Vector3 world)
		{
			return BaseView.Screen(world);
		}

		void Finger(Vector3 screen, bool down)
		{
			BaseView.Finger(session.Start, screen, down);
		}

		/// <summary>
		/// The top of the building as the player sees it.
		/// </summary>
		static Vector3 Top(EntityBuildView view)
		{
			// With no box collider the point stays on the entity's position; otherwise the height
			// of the body's top is added: a tower at (3, 0, 5) whose box reaches y 2.4 is tapped
			// at (3, 2.4, 5).
			BoxCollider body = view.GetComponentInChildren<BoxCollider>();
			return body != null ? view.Entity.Position + Vector3.up * body.bounds.max.y : view.Entity.Position;
		}

		void Tap(EntityBuildView view)
		{
			BaseView.Tap(session.Start, Top(view));
		}

		/// <summary>
		/// The finger takes the building by its top and slides over the ground to the field.
		/// </summary>
		void Drag(EntityBuildView view, Vector2 field)
		{
			Vector3 from = Screen(Top(view));
			Vector3 to = Screen(MapGrid.instance.FieldCoordinatesToPos(field));
			// The press, then a 20-pixel move to the right while still held, come before the slide
			// itself.
			Finger(from, true);
			Finger(from + new Vector3(20f, 0f, 0f), true);
			for (int i = 1; i <= 5; i++)
			{
				// The slide takes five even steps: from (100, 200) to (300, 200) the finger passes
				// x 140, 180, 220, 260 and 300.
				Finger(Vector3.Lerp(from, to, i / 5f), true);
			}
			// The last held step is already at the target, so the finger lets go without moving.
			Finger(to, false);
		}

		Vector2 SavedPosition(EntityBuildView view)
		{
			// This is the position kept in the user's defend settings under the entity's instance
			// id, not the view's place on the grid.
			return User.LocalUser.DefendSettings.Entities[view.Entity.DefendSettingsInstanceId].Position2D;
		}

		GSData Batch()
		{
			// The batch can come after the edit, so the run waits up to 30 * 70 = 2100 frames (the
			// 70 s of the message, at 30 frames a second) and fails if none was sent.
			Assert.True(session.Start.RunUntil(() => session.Sent("UpdateSettingsBatch") != null, 30 * 70), "no batch within 70 s");
			return session.Sent("UpdateSettingsBatch").Attributes.GetGSData("settingsBatch").GetGSData("json");
		}

		[Fact]
		public void ABuildingDraggedToAFreeFieldIsMovedThereAndSaved()
		{
			EntityBuildView tower = ViewOf("UndeadTower");
			Vector2 start = tower.TakenFieldCoordinates;
			// The free field is the one closest to a point 4 units toward -z of the tower; the
			// assertion fails the test at once if that field is taken.
			Vector2 free = MapGrid.instance.FindClosestField(tower.Entity.Position + new Vector3(0f, 0f, -4f));
			Assert.True(MapGrid.instance.IsFieldFree(free));

			// A tap on a placed building starts editing; the tap after the drag ends it and takes
			// the new field.
			Tap(tower);
			Assert.True(tower.IsEditing);
			Drag(tower, free);
			Assert.Equal(free, tower.CurrentFieldCoordinates);
			Assert.True(tower.CanBuild);
			Tap(tower);

			Assert.False(tower.IsEditing);
			Assert.Equal(free, tower.TakenFieldCoordinates);
			Assert.Same(tower, MapGrid.instance.Fields[(int)free.x][(int)free.y]);
			Assert.True(MapGrid.instance.IsFieldFree(start));
			Vector3 moved = tower.Entity.Position;
			// The saved 2D position is the world position's x and z; the height is not kept.
			Assert.Equal(new Vector2(moved.x, moved.z), SavedPosition(tower));
			int id = tower.Entity.DefendSettingsInstanceId;
			GSData sent = Batch().GetGSData("entityInstancesUpdates").GetGSData("Instance" + id);
			Assert.Equal(moved.x, sent.GetGSData("Position2D").GetFloat("x").Value, 3);

			// The next start has the tower where it was moved.
			session.Frames();
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal(moved.x, User.LocalUser.DefendSettings.Entities[id].Position2D.x, 3);
			Assert.Equal(moved.z, User.LocalUser.DefendSettings.Entities[id].Position2D.y, 3);
			// The new start builds new views, so the tower's view is looked up again by its
			// package name.
			Assert.Equal(free, ViewOf("UndeadTower").TakenFieldCoordinates);
		}

		[Fact]
		public void ABuildingDraggedOntoATakenFieldIsRefusedAndGoesBack()
		{
			EntityBuildView tower = ViewOf("UndeadTower");
			EntityBuildView mainBase = ViewOf("MainBase");
			Vector3 start = tower.Entity.Position;
			Vector2 saved = SavedPosition(tower);

			Tap(tower);
			Drag(tower, mainBase.TakenFieldCoordinates);
			Assert.False(tower.CanBuild);
			// A tap while the building cannot be built ends the editing without a move: position,
			// grid field and saved position stay as they were.
			Tap(tower);
			session.Frames();

			Assert.False(tower.IsEditing);
			Assert.Equal(start, tower.Entity.Position);
			Assert.Same(mainBase, MapGrid.instance.Fields[(int)mainBase.TakenFieldCoordinates.x][(int)mainBase.TakenFieldCoordinates.y]);
			Assert.Equal(saved, SavedPosition(tower));

			// The main base itself is not taken up by a tap.
			Tap(mainBase);
			Assert.False(mainBase.IsEditing);
		}

		[Fact]
		public void ABuildingPlacedFromTheStorageIsTurnedStoredAndBatchedToTheServer()
		{
			// The new building's instance id is this count, the index just past the entities
			// already placed.
			int placed = User.LocalUser.DefendSettings.Entities.Count;
			GUIBuild.instance.MainMenu.StorageButtonOnClick();
			session.Frames();
			// Cards with no linked card are passed over; First throws if the storage shows no
			// SniperTower_cCard.
			CollectionCard card = GUIBuild.instance.cardList.GetComponentsInChildren<CollectionCard>().First(c => c.linkedCard != null && c.linkedCard.Card.codeName == "SniperTower_cCard");
			card.PlaceOnClick();
			// The menus go away and the building stands where the camera looks.
			session.Wait(1.5f);
			Assert.False(GUIBuild.instance.IsAnyMenuVisible);
			EntityBuildView tower = BuildManager.instance.CurrentEditedBuildView;
			Assert.Equal("SniperTower_c", tower.Entity.CodeName);
			Assert.True(tower.IsEditing);
			Assert.True(tower.CanBuild);

			Buttons.OnConfirm();
			Assert.False(tower.IsEditing);
			Assert.Same(tower, MapGrid.instance.Fields[(int)tower.TakenFieldCoordinates.x][(int)tower.TakenFieldCoordinates.y]);
			Assert.Equal(placed + 1, User.LocalUser.DefendSettings.Entities.Count);
			Assert.Equal(placed, tower.Entity.DefendSettingsInstanceId);
			Assert.Equal("SniperTower_c", User.LocalUser.DefendSettings.Entities[placed].CodeName);

			Tap(tower);
			Assert.True(tower.IsEditing);
			// One right turn adds 60 degrees, and the comparison wraps at 360: from 330 the
			// expected rotation is 390 % 360 = 30.
			float turned = tower.Entity.Trans.rotation.eulerAngles.y + 60f;
			Buttons.OnRotateRight();
			Buttons.OnConfirm();
			Assert.Equal(turned % 360f, User.LocalUser.DefendSettings.Entities[placed].Rotation, 2);

			Tap(tower);
			Buttons.OnToStorage();
			// Sent back to storage, the building leaves the defend settings and the build view
			// list.
			Assert.Equal(placed, User.LocalUser.DefendSettings.Entities.Count);
			Assert.DoesNotContain(tower, BuildManager.instance.BuildViewList);

			// The batch lists the same code names, in the same order, as the user's settings after
			// the return.
			Assert.Equal(User.LocalUser.DefendSettings.Entities.Select(e => e.CodeName), Batch().GetGSDataList("defendSettingsEntities").Select(e => e.GetString("CodeName")));
		}

		[Fact]
		public void ARefusedDropLeavesTheCameraWhereItWasAndTheNextTapSelectsABuilding()
		{
			EntityBuildView tower = ViewOf("UndeadTower");
			EntityBuildView mainBase = ViewOf("MainBase");
			Transform camera = CameraController.instance.Cam.transform;
			Vector3 seen = camera.position;

			Tap(tower);
			Drag(tower, mainBase.TakenFieldCoordinates);
			Assert.False(tower.CanBuild);
			// The finger puts it down with a tap on it where it stands before one of the base's chests.
			Vector3 put = UnityEngine.Object.FindObjectsOfType<UserChestSlot>().Select(slot => Screen(slot.collider.GetComponent<Collider>().bounds.center))
				.First(point => Physics.Raycast(CameraController.instance.Cam.ScreenPointToRay(point), out RaycastHit hit, 100f, BuildManager.instance.EditRaycastMask)
					&& hit.collider.GetComponentInParent<EntityBuildView>() == tower);
			// The finger goes down on the first chest slot centre whose ray, within 100 units on
			// the edit mask, hits the tower; First throws if there is none.
			Finger(put, true);
			Finger(put, false);
			session.Wait(3f);

			Assert.False(tower.IsEditing);
			// The camera's position must equal the one it had before the tap exactly.
			Assert.Equal(seen, camera.position);
			Tap(tower);
			Assert.True(tower.IsEditing);
		}
	}
}
