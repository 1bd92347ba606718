/*
 * Categories of files fetched over WWW, with Replay as zero.
 */
using UnityEngine;

public enum WWWFileCategory
{
	Replay,

	Bundles,
	QualityData,
	GameConfig,
	Images,
	Localization,
	InitData,
	CampaignData,
	TutorialData
}
