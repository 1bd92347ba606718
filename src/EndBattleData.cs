using System;

/// <summary>
/// Result (or progress so far) of a battle as sent to the backend.
/// </summary>
[Serializable]
public class EndBattleData
{
	public float winProgress;
	public int[] triggeredTraps = new int[0];
	public double attackDeckPower;
	public double defendDeckPower;
	public bool willTakeChest;
}
