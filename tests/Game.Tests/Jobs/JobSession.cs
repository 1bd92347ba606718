// A logged-in game for the job tests: the program's start (Host.GameStart) with a returning player who has finished
// the tutorial (the server stand-in gives the user document back on "GetUser"), run to the base view. Scene objects
// that a job opens and the host's scenes do not hold are added as MainScene adds its managers.
using System;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	public sealed class JobSession : IDisposable
	{
		const int StartFrames = 30 * 60 * 5;

		readonly string folder = Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N"));

		public GameStart Start { get; private set; }

		/// <param name="user">Changes the player's document as the server keeps it (its JSON text).</param>
		public JobSession(Func<string, string> user = null)
		{
			StandIn.Quiet = true;
			Start = new GameStart(folder);
			string document = File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json"))
				.Replace("\"TutorialFinished\": false", "\"TutorialFinished\": true");
			GSServerStandIn.SetAnswer("GetUser", user != null ? user(document) : document);
			Start.Launch();
			Assert.True(Start.RunUntil(() => GameStart.IsAtBaseView, StartFrames), "base view not reached, state " + GameStart.CurrentState);
		}

		public T Add<T>() where T : Component
		{
			GameObject root = SceneObjects.Root(typeof(T).Name);
			T component = SceneObjects.Add<T>(root);
			SceneObjects.Wire(root);
			SceneObjects.Activate(root);
			return component;
		}

		/// <summary>
		/// Frames until the server's answers to what was sent have been handled.
		/// </summary>
		public void Frames(int count = 3)
		{
			Start.RunUntil(() => false, count);
		}

		/// <summary>
		/// Lets simulated seconds pass in the longest frames game time takes.
		/// </summary>
		public void Wait(float seconds)
		{
			float frameTime = StandIn.FrameTime;
			StandIn.FrameTime = Time.maximumDeltaTime;
			Frames((int)Math.Ceiling(seconds / StandIn.FrameTime));
			StandIn.FrameTime = frameTime;
		}

		public GSServerStandIn.ReceivedRequest Sent(string eventKey)
		{
			return GSServerStandIn.Requests.LastOrDefault(r => r.EventKey == eventKey);
		}

		public void Dispose()
		{
			StandIn.Reset();
			GSServerStandIn.Reset();
			// A hint left part-way (the guardian's hatch hint) keeps the input it blocked blocked; the next start is a new program.
			UIPro.InteractableElement.ignoreAnyInteraction = false;
			StandIn.Quiet = false;
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
