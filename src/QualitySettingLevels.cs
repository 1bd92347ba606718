/*
 * Quality levels from Low (0) up to VeryHigh (3).
 */
using UnityEngine;

public enum QualitySettingLevels
{
	Low = 0,
	Medium,
	High,
	VeryHigh
}
