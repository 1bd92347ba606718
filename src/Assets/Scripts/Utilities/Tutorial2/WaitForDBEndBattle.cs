using System;
using System.Collections;
using Core;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the server has answered the end of the current battle. With waitForSuccess a
	/// failed answer does not end the wait (the battle end is sent again); without it any answer
	/// does.
	/// </summary>
	[Serializable]
	public class WaitForDBEndBattle : Task
	{
		public bool waitForSuccess;

		public WaitForDBEndBattle(bool waitForSuccess)
		{
			this.waitForSuccess = waitForSuccess;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (DestroyableSingleton<GameplayManager>.instance == null)
			{
				yield return null;
			}

			GameplayManager gameplayManager = DestroyableSingleton<GameplayManager>.instance;
			bool isEnded = false;
			Action<bool> onDBEndBattle = success =>
			{
				if (success || !waitForSuccess)
				{
					isEnded = true;
				}
			};

			gameplayManager.onDBEndBattle += onDBEndBattle;
			while (!isEnded)
			{
				yield return null;
			}
			gameplayManager.onDBEndBattle -= onDBEndBattle;

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
