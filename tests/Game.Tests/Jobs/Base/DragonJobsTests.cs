// J14 dragon (guardian) care at the player's base: taps on the egg or the guardian and its toys carried to it go
// through the pointer, DragonManager and the guardian's marks over the base (GUIBuildDragon3D) to BackendServices'
// requests; renaming through DragonManager as the dragon's windows call it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Core.Enums;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DragonJobsTests : IDisposable
	{
		// A player who has not yet been shown how to feed the egg.
		readonly JobSession session = new JobSession(user => user.Replace("\"GuardianHatch\": {\"eventStageType\": \"Finished\"}", string.Empty));

		public void Dispose()
		{
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void TheReadyEggIsFedByATapAsTheHatchHintShows()
		{
			BaseView.Reach(session);
			Assert.True(session.Start.RunUntil(() => FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch) == FTUEEventStageType.Started, 30 * 10), "no hatch hint");
			session.Wait(3f);
			Assert.Null(session.Sent("FeedDragon"));

			BaseView.Tap(session.Start, BaseView.GuardianTop);
			session.Frames();
			Assert.NotNull(session.Sent("FeedDragon"));
			Assert.Equal(FTUEEventStageType.MilestoneAchieved, FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch));
			// The hearts come up over the guardian.
			session.Wait(2f);
			Assert.True(GUIBuildDragon3D.instance.hearths.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
		}

		[Fact]
		public void RenamingTheGuardianSendsTheNameAndGivesItToTheDragon()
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
		}
	}

	/// <summary>
	/// A new player whose guardian has hatched (stage 2): its toys are on the base and it wants to be fed, trained and
	/// played with, in that order.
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

		static string Ago(int minutes)
		{
			return DateTime.UtcNow.AddMinutes(-minutes).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		static JObject Guardian(int feed, int training, int happiness, bool stunned = false)
		{
			JObject dragon = new JObject
			{
				["codeName"] = "DragonRed_2", ["dragonCategory"] = 0, ["nickName"] = "Smaug", ["level"] = 2, ["stage"] = 2,
				["feedPoints"] = feed, ["trainingPoints"] = training, ["happinessPoints"] = happiness, ["createDate"] = Ago(600), ["isStunned"] = stunned,
			};
			// A need met ten minutes ago is not wanted again yet.
			if (feed > 0) dragon["lastFeedDate"] = Ago(10);
			if (training > 0) dragon["lastTrainingDate"] = Ago(10);
			if (happiness > 0) dragon["lastHappinessDate"] = Ago(10);
			return dragon;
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
		/// Hungry, it is fed a sheep; fed, it is trained with the dummy; fed and trained, it plays with the ball.
		/// </summary>
		[Theory]
		[InlineData(0, 0, GuardianInteractionEntityView.IType.Feed, "FeedDragon")]
		[InlineData(10, 0, GuardianInteractionEntityView.IType.Fitness, "TrainingDragon")]
		[InlineData(10, 10, GuardianInteractionEntityView.IType.Happiness, "HappinessDragon")]
		public void TheGuardianTakesTheToyOfWhatItWantsFirst(int feed, int training, GuardianInteractionEntityView.IType toy, string request)
		{
			ReachTheBaseWith(Guardian(feed, training, 0));
			Carry(Toy(toy), new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent(request));
			Assert.Null(DragonManager.instance.CurrentPickedUpInteractiveEntity);
		}

		[Fact]
		public void AToyTheGuardianDoesNotWantYetIsJustPutDown()
		{
			ReachTheBaseWith(Guardian(0, 0, 0));
			// Hungry, it is not trained.
			Carry(Toy(GuardianInteractionEntityView.IType.Fitness), new Vector3(1f, 0f, 2f));
			Assert.Empty(BaseViewGame.Sent("TrainingDragon"));
			Assert.Null(DragonManager.instance.CurrentPickedUpInteractiveEntity);
		}

		/// <summary>
		/// Fed and trained full, and played with up to 9 of 10 an hour ago: past the level-up trigger (0.8 of each),
		/// so the play it wants now brings the level-up.
		/// </summary>
		[Fact]
		public void AGuardianCaredForPastTheTriggerLevelsUpAtItsNextPlay()
		{
			JObject guardian = Guardian(10, 10, 9);
			guardian["lastHappinessDate"] = Ago(61);
			ReachTheBaseWith(guardian);
			Carry(Toy(GuardianInteractionEntityView.IType.Happiness), new Vector3(1f, 0f, 2f));
			Assert.Single(BaseViewGame.Sent("HappinessDragon"));
			Assert.Single(BaseViewGame.Sent("LevelUpDragon"));
		}

		[Fact]
		public void AStunnedGuardianIsBroughtBackByATap()
		{
			ReachTheBaseWith(Guardian(0, 0, 0, true));
			BaseView.Tap(game.Start, Seen(DragonView.lastDragonView.DragonSkin.GetComponentInChildren<BoxCollider>()));
			game.Frames(3);
			Assert.Single(BaseViewGame.Sent("RespawnDragon"));
			Assert.False(DragonView.lastDragonView.GetComponentInChildren<Animator>().GetBool("isStunned"));
		}
	}
}
