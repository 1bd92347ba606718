/*
 * Bundles a spin's won reward, pre-spin user values, chest statuses, multiplier and close
 * callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Core.InitData;

public class GUIBuildDailyRewardsReward
{
	public DailyRewardsData dailyRewardsData;
	public User userBackup;
	public List<ChestStatus> chestStatuses;
	public Action onCloseCallback;
	public int multiplier;
}
