using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the base is up with its menus (whichever is open) and the loading screen gone; where every menu was
	/// hidden (a building placed from the storage leaves them so), the main menu is shown again.
	/// </summary>
	[Serializable]
	public class WaitForMainMenuLoad : Task
	{
		public WaitForMainMenuLoad()
		{
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!IsMainMenuLoaded())
			{
				yield return null;
			}

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		private static bool IsMainMenuLoaded()
		{
			GUIBuild guiBuild = Singleton<GUIBuild>.instance;
			if (guiBuild == null || guiBuild.MainMenuController == null)
			{
				return false;
			}

			if (LoadingScreen.instance != null && LoadingScreen.instance.IsVisible)
			{
				return false;
			}
			if (!guiBuild.IsAnyMenuVisible)
			{
				// Refused while a menu's hide animation runs: tried again on the next frame.
				guiBuild.ShowMainMenu();
				return false;
			}
			return true;
		}
	}
}
