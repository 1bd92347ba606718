using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the first hand of cards has been drawn in battle and no card of the hand is
	/// still in its draw animation.
	/// </summary>
	[Serializable]
	public class WaitForFirstCardsDraw : Task
	{
		public WaitForFirstCardsDraw()
		{
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!IsHandDrawn())
			{
				yield return null;
			}

			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		private static bool IsHandDrawn()
		{
			GUIGameplay guiGameplay = Singleton<GUIGameplay>.instance;
			if (guiGameplay == null || guiGameplay.HUD == null || guiGameplay.HUD.HUDSkills == null)
			{
				return false;
			}

			var hudSkills = guiGameplay.HUD.HUDSkills;
			if (!hudSkills.IsFirstCardsDrawn)
			{
				return false;
			}

			var handSkillCards = hudSkills.handSkillCards;
			for (int i = 0; i < handSkillCards.Count; i++)
			{
				if (handSkillCards[i].IsDrawAnimationInProgress)
				{
					return false;
				}
			}

			return true;
		}
	}
}
