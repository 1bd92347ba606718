// What the meta part of the game reads in the scenes and in its prefabs: in the first scene, the performance analytics
// manager; in the common GUI, the bug reporter's window; in the base's GUI, the news popup's page dots
// and news buttons; the tutorial's canvases (the GUI and world decorators that register with TutorialDecorator, the
// tutor's dialog with its place holders).
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities.Tutorial2;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The news popup shows five news a page, with a dot for each page.
		/// </summary>
		const int NewsButtons = 5;
		const int NewsPageDots = 3;

		static partial void MetaParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				// The game's performance figures and events for Game Analytics.
				GameObject performance = SceneObjects.Root(nameof(PerformanceAnalyticsManager));
				SceneObjects.Add<PerformanceAnalyticsManager>(performance);
				SceneObjects.Wire(performance);
				roots.Add(performance);
			}
			else if (scene == GUICommonScene)
			{
				// The bug reporter, opened over any screen.
				SceneObjects.Wire(SceneObjects.ChildWith<BugReporterWindow>(roots[0], nameof(BugReporterWindow)).gameObject);
			}
			else if (scene == "MapDefend")
			{
				NewsPopup(roots.Find(root => root.GetComponent<GUIBuild>() != null).GetComponent<GUIBuild>().newsPopup);
			}
		}

		/// <summary>
		/// The news popup, shown over the base's GUI: the news panel (its animator turns the pages, its renderer group is
		/// refreshed as they turn) with its buttons, and the page dots, each with its animator.
		/// </summary>
		static void NewsPopup(GUIBuildNewsPopup popup)
		{
			SceneObjects.Set(popup, "popupTargetView", PopupTargetView.GUIBuild);
			GameObject panel = popup.newsPanel.gameObject;
			SceneObjects.Add<Animator>(panel);
			SceneObjects.Add<CanvasRendererGroup>(panel);
			for (int i = 0; i < NewsButtons; i++)
			{
				SceneObjects.Wire(SceneObjects.ChildWith<GUIBuildNewsPopupNewsPanelNewsButton>(panel, "NewsButton" + (i + 1)).gameObject);
			}
			for (int i = 0; i < NewsPageDots; i++)
			{
				GUIBuildNewsPopupDotIndicatorsPanelDotIndicator dot = SceneObjects.ChildWith<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator>(popup.dotIndicatorsPanel.gameObject, "Dot" + (i + 1));
				SceneObjects.Add<Animator>(dot.gameObject);
				SceneObjects.Wire(dot.gameObject);
			}
		}

		/// <summary>
		/// The tutorial's canvases: on the canvas, the GUI decorator (the blend, the pointers, the first-time hints' reward
		/// popup) and the world decorator; the tutor's dialog with a place holder for each of the tutor's positions, each
		/// with a slot for each of the dialog's positions.
		/// </summary>
		internal static void TutorialCanvases(GameObject template)
		{
			SceneObjects.Add<RectTransform>(template);
			SceneObjects.Add<Canvas>(template);
			UIDecoratorController gui = SceneObjects.Add<UIDecoratorController>(template);
			gui.finger = Pointer(template, "Finger");
			gui.arrow = Pointer(template, "Arrow");
			gui.circle = Pointer(template, "Circle");
			GUICirclePointerController circle = SceneObjects.Add<GUICirclePointerController>(gui.circle.gameObject);
			circle.circleImage = SceneObjects.ChildWith<UIPro.ProImage>(gui.circle.gameObject, "CircleImage");
			SceneObjects.Add<WorldDecoratorController>(template);

			gui.backgroundDarkBlend = SceneObjects.ChildWith<UnityEngine.UI.RawImage>(template, "BackgroundDarkBlend");
			// Hidden until the tutorial shows them: the blend, the pointers, the tutor's dialog and its arrow.
			gui.backgroundDarkBlend.gameObject.SetActive(false);
			gui.finger.gameObject.SetActive(false);
			gui.arrow.gameObject.SetActive(false);
			gui.circle.gameObject.SetActive(false);

			TutorialTutor3DController tutor = SceneObjects.Add<TutorialTutor3DController>(template);
			tutor.dialog = SceneObjects.ChildWith<RectTransform>(template, "Dialog");
			tutor.dialog.gameObject.SetActive(false);
			tutor.tutorialArrow = SceneObjects.Child(template, "TutorialArrow");
			tutor.tutorialArrow.SetActive(false);
			foreach (TutorPositionSet position in Enum.GetValues(typeof(TutorPositionSet)))
			{
				TutorUIPlaceHolder holder = SceneObjects.ChildWith<TutorUIPlaceHolder>(template, "TutorPlaceHolder" + position);
				holder.positionSet = position;
				Array dialogPositions = Enum.GetValues(typeof(TutorDialogPredefinedPos));
				holder.dialogSlots = new RectTransform[dialogPositions.Length];
				foreach (TutorDialogPredefinedPos dialogPosition in dialogPositions)
				{
					holder.dialogSlots[(int)dialogPosition] = SceneObjects.ChildWith<RectTransform>(holder.gameObject, dialogPosition.ToString());
				}
			}
		}

		static RectTransform Pointer(GameObject canvas, string name)
		{
			GameObject pointer = SceneObjects.Child(canvas, name);
			SceneObjects.Add<FollowTransformOnCanvas>(pointer);
			return pointer.GetComponent<RectTransform>();
		}
	}
}
