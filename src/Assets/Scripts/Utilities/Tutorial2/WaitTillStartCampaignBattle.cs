using System;
using System.Collections;
using Core;
using Core.Enums;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until a campaign battle has started; with waitForDBBattleStart also until the server
	/// has registered the battle start (after the portal has opened).
	/// </summary>
	[Serializable]
	public class WaitTillStartCampaignBattle : Task
	{
		public bool waitForDBBattleStart;

		public WaitTillStartCampaignBattle(bool waitForDBBattleStart = false)
		{
			this.waitForDBBattleStart = waitForDBBattleStart;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!IsStarted())
			{
				yield return null;
			}

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		private bool IsStarted()
		{
			GameplayManager gameplayManager = DestroyableSingleton<GameplayManager>.instance;
			if (gameplayManager == null || gameplayManager.GameSetup == null || !gameplayManager.IsGameStarted)
			{
				return false;
			}

			if (gameplayManager.GameSetup.gameMode != GameMode.Campaign)
			{
				return false;
			}

			return !waitForDBBattleStart || gameplayManager.IsDbBattleStarted;
		}
	}
}
