using System;
using System.Collections.Generic;
using Core.Enums;

/// <summary>
/// Log of one balance test fight: which packs fought, who won, how long it took, and per team the
/// damage, healing, deck power and per-entity and per-skill counts.
/// </summary>
[Serializable]
public class BalanceBattleLog
{
	[Serializable]
	public class TeamData
	{
		public float summaryRcvDmg;
		public float summaryRcvHeal;
		public double startDeckPower;
		public double finalDeckPower;

		public Dictionary<string, float> dmgRcvPerEntity = new Dictionary<string, float>();
		public Dictionary<string, float> dmgDealPerEntity = new Dictionary<string, float>();
		public Dictionary<string, float> healRcvPerEntity = new Dictionary<string, float>();
		public Dictionary<string, int> countPerEntity = new Dictionary<string, int>();
		public Dictionary<string, int> powerPerEntity = new Dictionary<string, int>();
		public Dictionary<string, int> skillUses = new Dictionary<string, int>();
	}

	public string testPackId;
	public string fightPackId;
	public int fightNr;

	public string attackPackId;
	public string attackerId;
	public int attackerLvl;

	public string defencePackId;
	public string defenderId;
	public int defenderLvl;

	public Team winnerTeam;
	public string dateStr;
	public float playTime;
	public float pathLength;

	public TeamData eastTeamData = new TeamData();
	public TeamData westTeamData = new TeamData();
}
