using System;
using Newtonsoft.Json;

namespace Core
{
	/// <summary>
	/// A reward of the init data (a chest) that the server gives once, when the user first meets
	/// its trigger condition (e.g. reaching an arena).
	/// </summary>
	[Serializable]
	public class TriggeredRewardData
	{
		private static TriggerConditionInterpreter interpreter;

		public bool isEnabled;
		public string rewardId;
		public string chestReward;
		/// <summary>
		/// Condition in the trigger expression form, e.g. "ArenaLevel >= 3"; empty means always.
		/// </summary>
		public string triggerConditionString;

		[NonSerialized]
		private TriggerCondition triggerCondition;

		[JsonIgnore]
		public TriggerCondition TriggerCondition
		{
			get
			{
				if (triggerCondition == null && !string.IsNullOrEmpty(triggerConditionString))
				{
					if (interpreter == null)
					{
						interpreter = new TriggerConditionInterpreter();
					}
					triggerCondition = interpreter.ParseTriggerCondition(triggerConditionString);
				}
				return triggerCondition;
			}
		}

		/// <summary>
		/// True when the reward is enabled, the user has not got it yet and meets its condition.
		/// </summary>
		public bool CheckIfRewardCanBeTriggered(User user)
		{
			if (!isEnabled || user == null)
			{
				return false;
			}
			if (user.TriggeredRewards != null && user.TriggeredRewards.ContainsKey(rewardId))
			{
				return false;
			}
			TriggerCondition condition = TriggerCondition;
			return condition == null || condition.IsTriggerConditionValid(user);
		}
	}
}
