using System;
using Core.Enums;

/// <summary>
/// The highest rarity of a card whose upgrade the player has already been shown.
/// </summary>
[Serializable]
public class LastSeenCardUpgrade
{
	public string baseCardCodeName;
	public Rarity lastSennUpgradeRarity;

	public LastSeenCardUpgrade()
	{
	}
}
