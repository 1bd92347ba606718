using System;
using System.Collections.Generic;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// A whole tutorial as data (downloaded as JSON for the app version minAppVersion): the order
	/// the stages run in and every stage with its tasks.
	/// </summary>
	[Serializable]
	public class TutorialData
	{
		public string name;
		public string minAppVersion;
		public List<TutorialStageType> flow = new List<TutorialStageType>();
		public List<TutorialStageData> stageData = new List<TutorialStageData>();
	}
}
