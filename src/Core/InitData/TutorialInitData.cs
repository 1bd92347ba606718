using System;
using System.Collections.Generic;

namespace Core.InitData
{
	/// <summary>
	/// Tutorial settings of the init data: the hero the player attacks with at each campaign
	/// stage, indexed by stage.
	/// </summary>
	[Serializable]
	public class TutorialInitData
	{
		public List<string> campaignHeroes = new List<string>();
	}
}
