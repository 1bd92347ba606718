// The player's hands in the tutorial, as the program's start stands in for them: a player reads what the tutor says and
// taps the screen to go on, and taps what the tutorial points at (the element it lifts above its blend). Only taps and
// presses: what they do is the game's.
using System;
using Assets.Scripts.Utilities.Tutorial2;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public sealed class TutorialPlayer
	{
		// How long a player reads before tapping.
		const float ReadTime = 1f;

		float nextTap;
		bool fingerDown;
		GameObject pressed;

		/// <summary>
		/// The tutorial's dialogs tapped through and the elements pressed.
		/// </summary>
		public int Taps { get; private set; }

		/// <summary>
		/// The tutorial shows the cards of the battle one by one: the player plays only those it points at.
		/// </summary>
		public bool IsShowingCards
		{
			get { return TutorialManager.instance != null && TutorialManager.instance.IsShowingHowCardsInBattleWorks; }
		}

		/// <summary>
		/// What the player does in the tutorial before the next frame; false when the tutorial asks for nothing.
		/// </summary>
		public bool Step()
		{
			TutorialManager tutorial = TutorialManager.instance;
			if (tutorial == null || User.LocalUser == null || User.LocalUser.TutorialFinished || !TutorialDecorator.IsReady)
			{
				return false;
			}
			if (fingerDown)
			{
				// The finger comes up the frame after it went down.
				StandIn.MouseButton = false;
				fingerDown = false;
				return true;
			}

			TutorialStage stage = tutorial.CurrentTutorialStage;
			GameObject focused = stage != null ? stage.CurrentFocusedUIElement : null;
			if (focused != null && focused != pressed && focused.activeInHierarchy)
			{
				// The element the tutorial points at.
				pressed = focused;
				Taps++;
				Console.WriteLine("host: tutorial " + stage.stageType + ": pressing " + focused.name);
				GameStart.Press(() => ExecuteEvents.Execute(focused, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
				return true;
			}

			TutorialTutor3DController tutor = TutorialDecorator.instance.Tutor3D;
			if (tutor != null && tutor.IsDialogVisible && Time.realtimeSinceStartup >= nextTap)
			{
				// The tutor has spoken: a tap on the screen goes on.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				Console.WriteLine("host: tutorial " + (stage != null ? stage.stageType.ToString() : "") + ": tap on \"" + tutor.dialogProText.text + "\"");
				StandIn.MousePosition = Vector3.zero;
				StandIn.MouseButton = true;
				fingerDown = true;
				return true;
			}
			return false;
		}
	}
}
