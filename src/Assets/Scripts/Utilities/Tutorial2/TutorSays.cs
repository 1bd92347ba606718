using System;
using System.Collections;
using Foundation;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// The tutor speaks: the 3D tutor appears at tutorPositionSet playing animationState, and its
	/// dialog cloud (at dialogPosTag, moved by dialogPosOffset, spike at dialogSpikeSlot) types out
	/// the text, which is a localization key or plain text. The task waits for the text to be
	/// written when waitForEndOfText is set, and then for a tap when requestClickToProcess is set.
	/// The tutor stays on screen afterwards; TutorDisappear hides it.
	/// </summary>
	[Serializable]
	public class TutorSays : Task
	{
		public string text;
		public Tutor3DAnimation animationState;
		public TutorPositionSet tutorPositionSet;
		public TutorDialogPredefinedPos dialogPosTag;
		public Vector2 dialogPosOffset;
		public DialogSpikeSlot dialogSpikeSlot;

		/// <summary>
		/// Seconds of real time waited before the tutor appears.
		/// </summary>
		public float delayBeforeShow;

		/// <summary>
		/// Seconds of real time the task keeps going after the tutor has appeared, at least.
		/// </summary>
		public float minimumShowTime;

		public bool requestClickToProcess;
		public bool waitForEndOfText;
		public bool isTutorialArrowVisible;

		/// <summary>
		/// Without the bubble only the 3D tutor is shown and there is no text to wait for.
		/// </summary>
		public bool showBubble;

		public TutorSays(string text,
			Tutor3DAnimation idle = Tutor3DAnimation.Idle,
			TutorPositionSet tutorPositionSet = TutorPositionSet.BottomLeft,
			TutorDialogPredefinedPos dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
			Vector2 dialogPosOffset = default(Vector2),
			float delayBeforeShow = 0f,
			float minimumShowTime = 0f,
			bool requestClickToProcess = false,
			bool waitForEndOfText = true,
			DialogSpikeSlot dialogSpikeSlot = DialogSpikeSlot.None,
			bool isTutorialArrowVisible = true,
			bool showBubble = true)
		{
			this.text = text;
			this.animationState = idle;
			this.tutorPositionSet = tutorPositionSet;
			this.dialogPosTag = dialogPosTag;
			this.dialogPosOffset = dialogPosOffset;
			this.delayBeforeShow = delayBeforeShow;
			this.minimumShowTime = minimumShowTime;
			this.requestClickToProcess = requestClickToProcess;
			this.waitForEndOfText = waitForEndOfText;
			this.dialogSpikeSlot = dialogSpikeSlot;
			this.isTutorialArrowVisible = isTutorialArrowVisible;
			this.showBubble = showBubble;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			// Frames are counted rather than time, so this also goes on while the game is paused.
			while (!TutorialDecorator.IsReady || TutorialDecorator.instance.Tutor3D == null)
			{
				yield return null;
			}

			if (delayBeforeShow > 0f)
			{
				yield return new WaitForSecondsRealtime(delayBeforeShow);
			}

			float shownAt = Time.realtimeSinceStartup;
			bool isTextWritten = false;

			if (showBubble)
			{
				string localizedText = LocalizationService.Instance.Get(text, text);
				TutorialDecorator.instance.Tutor3DDialog(localizedText, tutorPositionSet, animationState, dialogPosTag,
					dialogPosOffset, dialogSpikeSlot, isTutorialArrowVisible, () => isTextWritten = true);
			}
			else
			{
				PersistentSingleton<GUICommon>.instance.Tutor3DObject.Show(tutorPositionSet, animationState);
				isTextWritten = true;
			}

			if (waitForEndOfText)
			{
				while (!isTextWritten)
				{
					yield return null;
				}
			}

			if (requestClickToProcess)
			{
				// Subscribed only now, so the tap that ended the typing does not count as this one.
				bool isTapped = false;
				PointerController.PointerEvent onTap = (int pointerId, Vector2 screenPos) => isTapped = true;
				Singleton<PointerController>.instance.eventMainPointerUp += onTap;
				while (!isTapped)
				{
					yield return null;
				}
				Singleton<PointerController>.instance.eventMainPointerUp -= onTap;
			}

			while (Time.realtimeSinceStartup - shownAt < minimumShowTime)
			{
				yield return null;
			}

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
