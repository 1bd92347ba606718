/*
 * Plain serializable counterpart of the defend-settings asset, carrying its name, balance group
 * and settings.
 */
using Core.Settings;
using Core.InGameModels;
using System;
using Core;
using ZenleRix;
using Object = System.Object;

[Serializable]
public class PlayerDefendSettingsContainerMirror
{
	public string settingName;
	public string balanceGroup;
	public PlayerDefendSettings defendSettings = new PlayerDefendSettings();

	public PlayerDefendSettingsContainerMirror()
	{
	}

	public PlayerDefendSettingsContainerMirror(PlayerDefendSettingsContainer container)
	{
		settingName = container.settingName;

		// Falls back to the asset's own name when no setting name is stored.
		if (settingName.IsNullOrEmpty())
			settingName = container.name;

		balanceGroup = container.balanceGroup;
		// Shares the settings object with the asset instead of copying it.
		defendSettings = container.defendSettings;
	}

	public override string ToString()
	{
		return settingName + " " + base.ToString();
	}
}
