using System;
using System.Collections;
using Core;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until build mode has been enabled in the base (BuildManager active).
	/// </summary>
	[Serializable]
	public class WaitTillStartBuildMode : Task
	{
		public WaitTillStartBuildMode()
		{
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (DestroyableSingleton<BuildManager>.instance == null || !DestroyableSingleton<BuildManager>.instance.IsActive)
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
