/*
 * Unity asset that wraps defend settings together with a setting name and a balance group, and
 * converts to and from the plain serializable mirror type. Init copies a mirror's fields and also
 * renames the asset; conversion to a mirror goes through the mirror's constructor.
 */
using Core.Settings;
using Core.InGameModels;
using Core.InitData;
using UnityEngine;
using System;
using ZenleRix;
using Object = System.Object;

public class PlayerDefendSettingsContainer : ScriptableObject
{
	public string settingName;
	public string balanceGroup;
	public PlayerDefendSettings defendSettings = new PlayerDefendSettings();

	public void Init(PlayerDefendSettingsContainerMirror setting)
	{
		this.settingName = setting.settingName;
		this.name = setting.settingName;
		this.balanceGroup = setting.balanceGroup;
		// Assigns the same settings object rather than a copy, so later edits through either side
		// affect both.
		this.defendSettings = setting.defendSettings;
	}

	public override string ToString()
	{
		return this.settingName + " " + base.ToString();
	}

	public static explicit operator PlayerDefendSettingsContainerMirror(PlayerDefendSettingsContainer container)
	{
		return new PlayerDefendSettingsContainerMirror(container);
	}

	public static PlayerDefendSettingsContainerMirror[] ToMirrors(PlayerDefendSettingsContainer[] containers)
	{
		var mirrors = new PlayerDefendSettingsContainerMirror[containers.Length];

		for (int i = 0; i < containers.Length; i++)
			mirrors[i] = (PlayerDefendSettingsContainerMirror)containers[i];

		return mirrors;
	}
}
