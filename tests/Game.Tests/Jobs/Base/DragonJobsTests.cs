// Dragon (guardian) care at the player's base: taps on the egg or the guardian and its toys carried to it go
// through the pointer, DragonManager and the guardian's marks over the base (GUIBuildDragon3D) to BackendServices'
// requests, whose answers (the server stand-in's, from the player's guardian and the init data's dragonLevels) move
// the guardian's points and level; renaming through DragonManager as the dragon's windows call it, kept for the next
// start.
using System;
using System.Linq;
using System.Threading;
using Core.Enums;
using Core.InitData;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DragonJobsTests : IDisposable
	{
		// A player past the tutorial who has not yet been shown how to feed the egg.
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void TheReadyEggIsFedByATapAsTheHatchHintShowsAndTakesItsNextLevel()
		{
			BaseView.Reach(session);
			UserDragon egg = User.LocalUser.GetCurrentDragon();
			int level = egg.level, gems = User.LocalUser.Gems;
			Assert.True(session.Start.RunUntil(() => FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch) == FTUEEventStageType.Started, 30 * 10), "no hatch hint");
			session.Wait(3f);
			Assert.Null(session.Sent("FeedDragon"));

			BaseView.Tap(session.Start, BaseView.GuardianTop);
			session.Frames();
			Assert.NotNull(session.Sent("FeedDragon"));
			Assert.Equal(FTUEEventStageType.MilestoneAchieved, FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch));
			// Fed full, it gets the level's gems and takes the init data's next level, an egg still.
			Assert.NotNull(session.Sent("LevelUpDragon"));
			Assert.Equal(gems + InitDataManager.instance.DragonLevels[level - 1].gemsForFeed, User.LocalUser.Gems);
			Assert.Equal(level + 1, egg.level);
			Assert.Equal(1, egg.stage);
			// The hearts come up over the guardian.
			session.Wait(2f);
			Assert.True(GUIBuildDragon3D.instance.hearths.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
		}

		[Fact]
		public void TheGuardiansNewNameIsKeptForTheNextStart()
		{
			string heard = null;
			bool done = false;
			DragonManager.instance.onDragonNameChange += name => heard = name;

			DragonManager.instance.ChangeGuardianName("Smaug", () => done = true, () => Assert.Fail("failed"));
			session.Frames();

			Assert.True(done);
			Assert.Equal("Smaug", session.Sent("RenameDragon").Attributes.GetString("nickName"));
			Assert.Equal("Smaug", heard);
			Assert.Equal("Smaug", User.LocalUser.GetCurrentDragon().nickName);

			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal("Smaug", User.LocalUser.GetCurrentDragon().nickName);
		}
	}

	/// <summary>
	/// A player whose guardian has just hatched (the first level of stage 2 in the init data, no need met yet): its toys
	/// are on the base and it wants to be fed, trained and played with, in that order.
	/// </summary>
	[Collection("Unity stand-in")]
	public class GrownDragonJobsTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		public void Dispose()
		{
			StandIn.MouseButton = false;
			game.Dispose();
		}

		static JObject Hatched(bool stunned = false)
		{
			return new JObject
			{
				["codeName"] = "DragonRed_2", ["dragonCategory"] = 0, ["nickName"] = "Smaug", ["level"] = 3, ["stage"] = 2,
				["feedPoints"] = 0, ["trainingPoints"] = 0, ["happinessPoints"] = 0, ["createDate"] = "2026-01-01T00:00:00.000Z", ["isStunned"] = stunned,
			};
		}

		void ReachTheBaseWith(JObject dragon)
		{
			JObject answer = JObject.Parse(BaseViewGame.PlayerPastTheTutorial);
			answer["scriptData"]["userData"]["Dragons"]["Red"] = dragon;
			GSServerStandIn.SetAnswer("AddUser", answer.ToString());
			game.ToBase();
			Assert.True(game.RunUntil(() => DragonManager.instance.InteractiveEntities.Count(e => e.Type != GuardianInteractionEntityView.IType.Feed) == 2, 30 * 10), "the guardian's toys are not on the base");
			// The start's splash goes first.
			Assert.True(game.RunUntil(() => !GUICommon.instance.splashesController.IsAnySplashVisible), "the splash stayed");
		}

		static GuardianInteractionEntityView Toy(GuardianInteractionEntityView.IType type)
		{
			return DragonManager.instance.InteractiveEntities.First(e => e.Type == type);
		}

		/// <summary>
		/// A point of the body that the player sees, nothing in front of it; null while it is hidden.
		/// </summary>
		static Vector3? InSight(Collider body)
		{
			Bounds box = body.bounds;
			for (int i = 0; i < 25; i++)
			{
				// Over the top and the front of the body.
				Vector3 point = box.center + Vector3.Scale(box.extents * 0.9f, new Vector3(i % 5 / 2f - 1f, i < 15 ? 1f : 0f, i < 15 ? i / 5 - 1f : -1f));
				RaycastHit hit;
				Ray ray = CameraController.instance.Cam.ScreenPointToRay(BaseView.Screen(point));
				if (Physics.Raycast(ray, out hit, float.PositiveInfinity, DragonManager.instance.interactiveEntityLayer | DragonManager.instance.eggCastLayer) && hit.collider == body)
				{
					return point;
				}
			}
			return null;
		}

		/// <summary>
		/// The player waits until the body is in sight (the guardian and its toys walk about).
		/// </summary>
		Vector3 Seen(Collider body)
		{
			Assert.True(game.RunUntil(() => InSight(body) != null, 30 * 20), body.transform.parent.name + " stays out of sight");
			return InSight(body).Value;
		}

		/// <summary>
		/// The finger takes the toy, carries it beside the guardian, holds it there a while and lets it go.
		/// </summary>
		void Carry(GuardianInteractionEntityView toy, Vector3 offset)
		{
			Vector3 from = BaseView.Screen(Seen(toy.colliderRef));
			Vector3 to = BaseView.Screen(DragonView.lastDragonView.Position + offset);
			BaseView.Finger(game.Start, from, true);
			BaseView.Finger(game.Start, from, true);
			for (int tries = 0; tries < 3 && DragonManager.instance.CurrentPickedUpInteractiveEntity != toy; tries++)
			{
				// A sheep walked in front of the toy as the finger went down: the player lets it go and takes the toy.
				BaseView.Finger(game.Start, from, false);
				from = BaseView.Screen(Seen(toy.colliderRef));
				BaseView.Finger(game.Start, from, true);
				BaseView.Finger(game.Start, from, true);
			}
			Assert.Same(toy, DragonManager.instance.CurrentPickedUpInteractiveEntity);
			for (int i = 1; i <= 10; i++)
			{
				BaseView.Finger(game.Start, Vector3.Lerp(from, to, i / 10f), true);
			}
			game.RunUntil(() => false, 60);
			BaseView.Finger(game.Start, to, false);
			// The guardian takes it.
			game.Seconds(3f);
		}

		/// <summary>
		/// The guardian rests between two needs met (on the real clock, as the game counts it).
		/// </summary>
		static void Rest()
		{
			Thread.Sleep(TimeSpan.FromSeconds(User.LocalUser.GetCurrentDragon().DragonPlaysCooldownLeft + 0.5f));
		}

		/// <summary>
		/// Hungry, it eats a sheep and a second one no more; fed, it is trained with the dummy; trained, it plays with the
		/// ball. Each need met fills its points and gives the level's gems, and with all three past the trigger the
		/// guardian takes the init data's next level.
		/// </summary>
		[Fact]
		public void FedTrainedAndPlayedWithTheGuardianTakesItsNextLevel()
		{
			ReachTheBaseWith(Hatched());
			UserDragon guardian = User.LocalUser.GetCurrentDragon();
			DragonLevelInitData level = guardian.GetCurrentLevelInitData();
			int levelBefore = guardian.level, gems = User.LocalUser.Gems;

			GuardianInteractionEntityView sheep = Toy(GuardianInteractionEntityView.IType.Feed);
			Carry(sheep, new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent("FeedDragon"));
			Assert.Equal(level.maxFeedPoints, guardian.feedPoints);
			Assert.Equal(gems + level.gemsForFeed, User.LocalUser.Gems);
			Rest();
			Carry(DragonManager.instance.InteractiveEntities.First(e => e.Type == GuardianInteractionEntityView.IType.Feed && e != sheep), new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent("FeedDragon"));

			Carry(Toy(GuardianInteractionEntityView.IType.Fitness), new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent("TrainingDragon"));
			Assert.Equal(level.maxTrainingPoints, guardian.trainingPoints);
			Assert.Empty(BaseViewGame.Sent("LevelUpDragon"));
			Rest();
			Carry(Toy(GuardianInteractionEntityView.IType.Happiness), new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent("HappinessDragon"));

			Assert.Single(BaseViewGame.Sent("LevelUpDragon"));
			Assert.Equal(levelBefore + 1, guardian.level);
			Assert.Equal(InitDataManager.instance.DragonLevels[levelBefore].stage, guardian.stage);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { guardian.feedPoints, guardian.trainingPoints, guardian.happinessPoints });
			Assert.Equal(gems + level.gemsForFeed + level.gemsForTraining + level.gemsForHappiness, User.LocalUser.Gems);
		}

		[Fact]
		public void AToyTheGuardianDoesNotWantYetIsJustPutDown()
		{
			ReachTheBaseWith(Hatched());
			// Hungry, it is not trained.
			Carry(Toy(GuardianInteractionEntityView.IType.Fitness), new Vector3(1f, 0f, 2f));
			Assert.Empty(BaseViewGame.Sent("TrainingDragon"));
			Assert.Null(DragonManager.instance.CurrentPickedUpInteractiveEntity);
		}

		[Fact]
		public void AStunnedGuardianIsBroughtBackByATap()
		{
			ReachTheBaseWith(Hatched(true));
			BaseView.Tap(game.Start, Seen(DragonView.lastDragonView.DragonSkin.GetComponentInChildren<BoxCollider>()));
			game.Frames(3);
			Assert.Single(BaseViewGame.Sent("RespawnDragon"));
			Assert.False(DragonView.lastDragonView.GetComponentInChildren<Animator>().GetBool("isStunned"));
			Assert.False(User.LocalUser.GetCurrentDragon().isStunned);
		}
	}
}
