using System;
using Core.Settings;

/// <summary>
/// One fight of a balance test: which attack deck fights which defence, and how many times.
/// </summary>
[Serializable]
public class BalanceFightSettings
{
	public string name;
	public PlayerAttackSettingsContainer attackSettings;
	public PlayerDefendSettingsContainer defendSettings;
	public int playCount = 1;
}
