using System;
using System.Collections;
using Newtonsoft.Json;
using UIPro;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until an active interactable element that ButtonSelector accepts exists and hands it
	/// to the callback given at construction.
	/// </summary>
	[Serializable]
	public abstract class AbsSearchForButton : Task
	{
		[JsonIgnore]
		public Action<InteractableElement> onButtonFound;

		protected AbsSearchForButton(Action<InteractableElement> onButtonFound)
		{
			this.onButtonFound = onButtonFound;
		}

		public virtual IEnumerator Run(Action onTaskDone = null)
		{
			InteractableElement button = TaskHelpClass.GetActiveInteractableElement(ButtonSelector);
			while (button == null)
			{
				yield return null;
				button = TaskHelpClass.GetActiveInteractableElement(ButtonSelector);
			}

			onButtonFound?.Invoke(button);
			onTaskDone?.Invoke();
		}

		public abstract string ToJson();

		protected abstract bool ButtonSelector(InteractableElement element);
	}
}
