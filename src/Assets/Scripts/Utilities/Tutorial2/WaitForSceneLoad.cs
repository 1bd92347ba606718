using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the given scene is loaded: the base (Build), the battle (Gameplay), the common
	/// GUI (Common) and the chest and hero hall are known by their scene objects, Any by either of
	/// the first two, and the other scenes by their scene name.
	/// </summary>
	[Serializable]
	public class WaitForSceneLoad : Task
	{
		public SceneName sceneName;

		public WaitForSceneLoad(SceneName sceneName)
		{
			this.sceneName = sceneName;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!IsLoaded(sceneName))
			{
				yield return null;
			}

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		private static bool IsLoaded(SceneName sceneName)
		{
			switch (sceneName)
			{
				case SceneName.Build:
					return Singleton<GUIBuild>.instance != null;
				case SceneName.Gameplay:
					return Singleton<GUIGameplay>.instance != null;
				case SceneName.Common:
					return PersistentSingleton<GUICommon>.instance != null;
				case SceneName.GUIChestAndHeroHall:
					return DestroyableSingleton<ChestAndHeroHall>.instance != null;
				case SceneName.Any:
					return Singleton<GUIBuild>.instance != null || Singleton<GUIGameplay>.instance != null;
				default:
					return SceneManager.GetSceneByName(sceneName.ToString()).isLoaded;
			}
		}
	}
}
