using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the chests window (the chest group of the chest and hero hall) is shown, or
	/// hidden when isVisible is false. missionId is the zero-based campaign mission whose chest
	/// the window is for; it is reported in the log.
	/// </summary>
	[Serializable]
	public class WaitForChestsWindow : Task
	{
		public bool isVisible;
		public int missionId;

		public WaitForChestsWindow(bool isVisible, int missionId)
		{
			this.isVisible = isVisible;
			this.missionId = missionId;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!IsInState())
			{
				yield return null;
			}

			TutorialManager.Log(string.Format("Chests window {0} for mission {1}", isVisible ? "shown" : "hidden", missionId));
			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		private bool IsInState()
		{
			ChestAndHeroHall hall = DestroyableSingleton<ChestAndHeroHall>.instance;
			if (hall == null || hall.chestGroup == null)
			{
				return !isVisible;
			}

			return hall.chestGroup.IsVisible == isVisible;
		}
	}
}
