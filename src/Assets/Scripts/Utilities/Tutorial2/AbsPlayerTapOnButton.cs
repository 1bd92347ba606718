using System;
using System.Collections;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// The player must tap a button: waits until an active interactable element that
	/// ButtonSelector accepts exists, then focuses it (with the optional pointer) and waits for the
	/// tap, as PlayerTapOnInteractable does. Subclasses say which button.
	/// </summary>
	[Serializable]
	public abstract class AbsPlayerTapOnButton : Task
	{
		public GUIPointer guiPointer;

		[JsonIgnore]
		public Action actionBeforeSpotlightOn;

		[JsonIgnore]
		public Action actionAfterSpotlightOff;

		/// <summary>
		/// Ends the wait without a tap when it returns true.
		/// </summary>
		[JsonIgnore]
		public Func<bool> alternativeConditionToContinue;

		protected AbsPlayerTapOnButton(GUIPointer guiPointer = null, Action actionBeforeSpotlightOn = null,
			Action actionAfterSpotlightOff = null, Func<bool> alternativeConditionToContinue = null)
		{
			this.guiPointer = guiPointer;
			this.actionBeforeSpotlightOn = actionBeforeSpotlightOn;
			this.actionAfterSpotlightOff = actionAfterSpotlightOff;
			this.alternativeConditionToContinue = alternativeConditionToContinue;
		}

		public virtual IEnumerator Run(Action onTaskDone = null)
		{
			// Checked every frame, which also goes on while the game is paused.
			InteractableElement button = TaskHelpClass.GetActiveInteractableElement(ButtonSelector);
			while (button == null)
			{
				yield return null;
				button = TaskHelpClass.GetActiveInteractableElement(ButtonSelector);
			}

			TargetButtonReady(button);

			yield return new PlayerTapOnInteractable(button, guiPointer, actionBeforeSpotlightOn, actionAfterSpotlightOff,
				alternativeConditionToContinue).Run(onTaskDone);
		}

		public abstract string ToJson();

		protected abstract bool ButtonSelector(InteractableElement element);

		/// <summary>
		/// Called once the button is found, before it is focused.
		/// </summary>
		protected virtual void TargetButtonReady(InteractableElement element)
		{
		}
	}
}
