// What the meta part of the game reads in the scenes and in its prefabs: the tutorial's canvases (the GUI and world
// decorators that register with TutorialDecorator, the tutor's dialog with its place holders) and the 3D tutor.
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities.Tutorial2;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void MetaParts(string scene, List<GameObject> roots)
		{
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
			circle.circleImage.material = new Material(Shader.Find("UI/Default"));
			SceneObjects.Add<WorldDecoratorController>(template);

			TutorialTutor3DController tutor = SceneObjects.Add<TutorialTutor3DController>(template);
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
