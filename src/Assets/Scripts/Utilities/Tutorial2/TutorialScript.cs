using System.Collections.Generic;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// A tutorial written in code: the order of its stages (BuildFlow) and the stages with their
	/// tasks (BuildStage). BuildData turns it into the TutorialData that TutorialManager loads and
	/// that is kept on the server as JSON.
	/// </summary>
	public abstract class TutorialScript
	{
		public string ScriptName { get; protected set; }

		public abstract TutorialStageType[] BuildFlow();

		public abstract List<TutorialStage> BuildStage();

		public TutorialData BuildData(string minAppVersion)
		{
			// BuildStage sets ScriptName, so it runs before the name is read.
			List<TutorialStage> stages = BuildStage();

			var data = new TutorialData();
			data.name = ScriptName;
			data.minAppVersion = minAppVersion;
			data.flow = new List<TutorialStageType>(BuildFlow());
			data.stageData = new List<TutorialStageData>(stages.Count);
			for (int i = 0; i < stages.Count; i++)
			{
				data.stageData.Add(new TutorialStageData(stages[i]));
			}

			return data;
		}
	}
}
