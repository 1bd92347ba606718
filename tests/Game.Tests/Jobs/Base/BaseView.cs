// The player's base as the program's start shows it (Host.GameStart.IsAtBaseView), for the jobs that start there, and
// the player's finger on it.
using Core;
using Core.Enums;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	public static class BaseView
	{
		public static void Reach(JobSession session)
		{
			Reach(session.Start);
		}

		public static void Reach(GameStart start)
		{
			Assert.True(start.RunUntil(() => GameStart.IsAtBaseView, 30 * 60 * 5), "base view not reached, state " + GameStart.CurrentState);
		}

		/// <summary>
		/// The finger down (or up) on the screen for a frame.
		/// </summary>
		public static void Finger(GameStart start, Vector3 screen, bool down)
		{
			StandIn.MousePosition = screen;
			StandIn.MouseButton = down;
			start.RunUntil(() => false, 1);
		}

		public static Vector3 Screen(Vector3 world)
		{
			return CameraController.instance.Cam.WorldToScreenPoint(world);
		}

		public static void Tap(GameStart start, Vector3 world)
		{
			Finger(start, Screen(world), true);
			Finger(start, Screen(world), false);
		}

		/// <summary>
		/// A point on top of the guardian, where a tap takes it.
		/// </summary>
		public static Vector3 GuardianTop
		{
			get { return DragonView.lastDragonView.DragonSkin.GetComponentInChildren<BoxCollider>().bounds.center + Vector3.up * 0.4f; }
		}

		/// <summary>
		/// A player whose guardian's egg is ready is first shown how to feed it (the hatch hint, which holds the base
		/// until then): the egg is tapped, then the screen once more to go on.
		/// </summary>
		public static void PastTheHatchHint(JobSession session)
		{
			Reach(session);
			Assert.True(session.Start.RunUntil(() => BuildManager.instance.IsBuildModeBlockedByTutorial, 30 * 10), "the hatch hint did not start");
			session.Wait(3f);
			Tap(session.Start, GuardianTop);
			Assert.True(session.Start.RunUntil(() => FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch) == FTUEEventStageType.MilestoneAchieved, 30 * 5), "the egg was not fed");
			session.Wait(3f);
			Tap(session.Start, MapGrid.instance.FieldCoordinatesToPos(new Vector2(2f, 2f)));
			Assert.True(session.Start.RunUntil(() => !BuildManager.instance.IsBuildModeBlockedByTutorial, 30 * 5), "the hatch hint did not end");
		}
	}
}
