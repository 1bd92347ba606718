using System;
using System.Collections.Generic;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// One tutorial stage as data; TutorialStage.LoadFrom makes the stage and its tasks from it.
	/// </summary>
	[Serializable]
	public class TutorialStageData
	{
		public TutorialStageType stageType;
		public bool isSkipable;
		public List<TaskRawData> taskData = new List<TaskRawData>();

		public TutorialStageData()
		{
		}

		public TutorialStageData(TutorialStage stage)
		{
			stageType = stage.stageType;
			isSkipable = stage.IsSkipable;
			for (int i = 0; i < stage.taskList.Count; i++)
			{
				taskData.Add(new TaskRawData(stage.taskList[i]));
			}
		}
	}
}
