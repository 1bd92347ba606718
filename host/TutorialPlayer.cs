// The player's hands in the tutorial, as the program's start stands in for them: a player reads what the tutor says and
// taps the screen to go on, taps what the tutorial points at (the element it lifts above its blend), taps an opened chest, when asked for
// a name (his own or the hatched guardian's) has one made up and accepts it, when shown the heroes takes the one in
// front, and carries the guardian's toy that the tutorial points at to the guardian. Only taps, presses and that drag:
// what they do is the game's.
using System;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public sealed class TutorialPlayer
	{
		// How long a player reads before tapping, and takes to press again what stays shown.
		const float ReadTime = 1f;
		const float PressTime = 0.25f;

		// How far a finger carries a guardian's toy each second, in pixels.
		const float DragSpeed = 400f;

		float nextTap;
		bool fingerDown;
		bool holding;
		GameObject pointedAt;

		/// <summary>
		/// The tutorial's dialogs tapped through and the elements pressed.
		/// </summary>
		public int Taps { get; private set; }

		/// <summary>
		/// The player has a tutorial to play.
		/// </summary>
		public bool IsRunning
		{
			get { return User.LocalUser != null && !User.LocalUser.TutorialFinished; }
		}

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
			string stageName = stage != null ? stage.stageType.ToString() : string.Empty;
			if (holding)
			{
				// The finger holds a guardian's toy: it carries the toy to the guardian and lets go there.
				GuardianInteractionEntityView toy = DragonManager.instance.CurrentPickedUpInteractiveEntity;
				if (toy == null && Time.realtimeSinceStartup < nextTap)
				{
					// The toy is taken up a moment after the finger lands on it.
					return true;
				}
				if (toy == null || DragonManager.instance.IsSheepCloseToDragon)
				{
					Console.WriteLine("host: tutorial " + stageName + ": letting go" + (toy != null ? " of " + toy.name + " by the guardian" : string.Empty));
					StandIn.MouseButton = false;
					holding = false;
					return true;
				}
				Vector3 guardian = DragonView.lastDragonView.Position;
				Vector3 target = CameraController.instance.Cam.WorldToScreenPoint(new Vector3(guardian.x, toy.fingerKeepPoint.position.y, guardian.z));
				StandIn.MousePosition = Vector3.MoveTowards(StandIn.MousePosition, target, DragSpeed * Time.deltaTime);
				return true;
			}
			GameObject focused = Lifted();
			if (focused != null)
			{
				// The element the tutorial points at, lifted above its blend until it is pressed: the player looks at it
				// first (the menus it comes with finish showing), then presses it.
				if (focused != pointedAt)
				{
					pointedAt = focused;
					nextTap = Time.realtimeSinceStartup + ReadTime;
				}
				if (Time.realtimeSinceStartup >= nextTap)
				{
					nextTap = Time.realtimeSinceStartup + ReadTime;
					Taps++;
					Console.WriteLine("host: tutorial " + stageName + ": pressing " + focused.name);
					GameStart.Press(() => ExecuteEvents.Execute(focused, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
				}
				return true;
			}

			Transform pointed = PointedInWorld();
			if (pointed != null && CameraController.instance != null && Time.realtimeSinceStartup >= nextTap)
			{
				// The tutorial's circle or finger follows something in the world: the player taps on it.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				Console.WriteLine("host: tutorial " + stageName + ": tap on " + pointed.name);
				StandIn.MousePosition = CameraController.instance.Cam.WorldToScreenPoint(pointed.position);
				StandIn.MouseButton = true;
				// A guardian's toy is held, to be carried; anything else is tapped.
				holding = pointed.GetComponentInParent<GuardianInteractionEntityView>() != null;
				fingerDown = !holding;
				return true;
			}

			ChestAndHeroHall hall = ChestAndHeroHall.instance;
			GUICommonChestOpeningSummary summary = GUICommon.instance != null ? GUICommon.instance.chestOpeningSummary : null;
			bool isSummaryShown = summary != null && summary.IsVisible;
			if ((isSummaryShown || hall != null && hall.chestGroup.chest.IsVisible) && Time.realtimeSinceStartup >= nextTap)
			{
				// A chest is opened for the player: a tap opens it, shows each card and puts it away; a tap on the summary
				// of what it gave closes it.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				Console.WriteLine("host: tutorial " + stageName + ": tap on the chest" + (isSummaryShown ? "'s summary" : string.Empty));
				GameStart.Press(isSummaryShown ? (Action)summary.OnScreenClicked : hall.chestGroup.OnScreenClicked);
				return true;
			}

			GUICommonChooseYourNamePopup namePopup = GUICommon.instance != null ? GUICommon.instance.chooseYourNamePopup : null;
			if (namePopup != null && namePopup.IsVisible && Time.realtimeSinceStartup >= nextTap)
			{
				// The tutorial asks for a name: the player has one made up and accepts it (again while it is shown).
				nextTap = Time.realtimeSinceStartup + PressTime;
				Taps++;
				GameStart.Press(namePopup.OnGenerateClicked);
				Console.WriteLine("host: tutorial " + stageName + ": accepting the name " + namePopup.GetComponentInChildren<TMPro.TMP_InputField>(true).text);
				GameStart.Press(namePopup.OnAcceptClicked);
				return true;
			}

			GUICommonHeroSelection heroes = GUICommon.instance != null ? GUICommon.instance.heroSelectionUI : null;
			if (heroes != null && heroes.IsVisible && !heroes.IsBlockingInput && hall != null && Time.realtimeSinceStartup >= nextTap)
			{
				// The tutorial shows the heroes to choose from: the player takes the one in front.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				Console.WriteLine("host: tutorial " + stageName + ": choosing the hero " + hall.heroGroup.FrontSlot.HeroCodeName);
				GameStart.Press(heroes.OnConfirmButtonClicked);
				return true;
			}

			GUIBuildChangeDragonNamePopup guardianNamePopup = GUIBuild.instance != null ? GUIBuild.instance.changeDragonNamePopup : null;
			if (guardianNamePopup != null && guardianNamePopup.IsVisible && Time.realtimeSinceStartup >= nextTap)
			{
				// The hatched guardian asks for a name: the player has one made up and accepts it.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				GameStart.Press(guardianNamePopup.OnGenerateClicked);
				Console.WriteLine("host: tutorial " + stageName + ": naming the guardian " + guardianNamePopup.GetComponentInChildren<TMPro.TMP_InputField>(true).text);
				GameStart.Press(guardianNamePopup.OnAcceptClicked);
				return true;
			}

			TutorialTutor3DController tutor = TutorialDecorator.instance.Tutor3D;
			if (tutor != null && tutor.IsDialogVisible && tutor.tutorialArrow.activeSelf && Time.realtimeSinceStartup >= nextTap)
			{
				// The tutor has spoken and its arrow asks for a tap on the screen to go on.
				nextTap = Time.realtimeSinceStartup + ReadTime;
				Taps++;
				Console.WriteLine("host: tutorial " + stageName + ": tap on \"" + tutor.dialogProText.text + "\"");
				StandIn.MousePosition = Vector3.zero;
				StandIn.MouseButton = true;
				fingerDown = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The element of the GUI that the tutorial lifts above its blend to be pressed, if one is.
		/// </summary>
		static GameObject Lifted()
		{
			UIDecoratorController gui = UnityEngine.Object.FindObjectOfType<UIDecoratorController>();
			if (gui == null) return null;
			foreach (Transform element in gui.uiRoot)
			{
				if (element.gameObject.activeInHierarchy && element.GetComponent<UIPro.InteractableElement>() != null)
				{
					return element.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// What the tutorial's circle or finger shows in the world (not on the GUI), if one is shown.
		/// </summary>
		static Transform PointedInWorld()
		{
			UIDecoratorController gui = UnityEngine.Object.FindObjectOfType<UIDecoratorController>();
			if (gui == null) return null;
			foreach (RectTransform pointer in new[] { gui.circle, gui.finger })
			{
				FollowTransformOnCanvas follower = pointer.GetComponent<FollowTransformOnCanvas>();
				if (pointer.gameObject.activeInHierarchy && follower.enabled && follower.target != null && !(follower.target is RectTransform))
				{
					return follower.target;
				}
			}
			return null;
		}
	}
}
