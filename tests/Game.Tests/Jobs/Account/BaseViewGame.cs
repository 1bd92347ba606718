// The game as Host.GameStart runs it: launched on a fresh data folder and run to the
// player's base. Scene objects that a job opens and that the host's scenes do not hold yet are added the way
// host/MainScene.cs adds its managers: a bare root object with the script, given the loaded-scene defaults, then
// activated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	public sealed class BaseViewGame : IDisposable
	{
		public const int FrameLimit = 30 * 60 * 5;

		readonly string folder = Path.Combine(Path.GetTempPath(), "tjobsaf-" + Guid.NewGuid().ToString("N"));
		readonly RuntimePlatform platform = StandIn.Platform;
		bool launched;

		public GameStart Start { get; private set; }

		/// <summary>
		/// The stand-ins set up for a start; nothing runs until Launch.
		/// </summary>
		public BaseViewGame()
		{
			StandIn.Quiet = true;
			Start = new GameStart(folder);
			GSServerStandIn.SetAnswer("AddUser", PlayerPastTheTutorial);
		}

		/// <summary>
		/// The document of a player who is past the tutorial, as the server registers him (a new player starts it).
		/// </summary>
		public static string PlayerPastTheTutorial
		{
			get
			{
				return File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json"))
					.Replace("\"TutorialStage\": 0,", "\"TutorialStage\": " + (int)Core.Enums.TutorialStageType.Finish + ",")
					.Replace("\"TutorialFinished\": false", "\"TutorialFinished\": true");
			}
		}

		public void Launch()
		{
			Start.Launch();
			launched = true;
		}

		/// <summary>
		/// Launches and runs to the base view.
		/// </summary>
		public BaseViewGame ToBase()
		{
			Launch();
			Assert.True(RunUntil(() => GameStart.IsAtBaseView), "base view not reached, state " + GameStart.CurrentState);
			return this;
		}

		public bool RunUntil(Func<bool> done, int maxFrames = FrameLimit)
		{
			return Start.RunUntil(done, maxFrames);
		}

		public void Frames(int count)
		{
			Start.RunUntil(() => false, count);
		}

		/// <summary>
		/// Runs simulated seconds of frames.
		/// </summary>
		public void Seconds(float seconds)
		{
			Frames((int)Math.Ceiling(seconds / StandIn.FrameTime));
		}

		public static List<GSData> Sent(string eventKey)
		{
			return GSServerStandIn.Requests.Where(r => r.EventKey == eventKey).Select(r => r.Attributes).ToList();
		}

		/// <summary>
		/// A scene object the host's scenes lack (the one present if they have it), added as MainScene adds one: it
		/// wakes now and starts next frame.
		/// </summary>
		public static T AddSceneObject<T>() where T : Component
		{
			T present = UnityEngine.Object.FindObjectOfType<T>();
			if (present != null)
			{
				return present;
			}
			GameObject root = SceneObjects.Root(typeof(T).Name);
			T component = SceneObjects.Add<T>(root);
			SceneObjects.Wire(root);
			SceneObjects.Activate(root);
			return component;
		}

		public void Dispose()
		{
			if (launched)
			{
				// Answers still waiting are delivered, so that no request is left blocking the next test's requests.
				Frames(3);
			}
			StandIn.Reset();
			GSServerStandIn.Reset();
			// A hint left part-way keeps the input it blocked blocked; the next start is a new program.
			UIPro.InteractableElement.ignoreAnyInteraction = false;
			StandIn.Platform = platform;
			StandIn.Quiet = false;
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
