using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until an active RectTransform that RectTransformSelector accepts exists and hands it
	/// to the callback given at construction.
	/// </summary>
	[Serializable]
	public abstract class AbsSearchForRectTransform : Task
	{
		[JsonIgnore]
		public Action<RectTransform> onRectTransformFound;

		protected AbsSearchForRectTransform(Action<RectTransform> onRectTransformFound)
		{
			this.onRectTransformFound = onRectTransformFound;
		}

		public virtual IEnumerator Run(Action onTaskDone = null)
		{
			RectTransform rectTransform = TaskHelpClass.GetActiveRectTransform(RectTransformSelector);
			while (rectTransform == null)
			{
				yield return null;
				rectTransform = TaskHelpClass.GetActiveRectTransform(RectTransformSelector);
			}

			onRectTransformFound?.Invoke(rectTransform);
			onTaskDone?.Invoke();
		}

		public abstract string ToJson();

		protected abstract bool RectTransformSelector(RectTransform rectTransform);
	}
}
