using System;
using System.Collections;
using System.Collections.Generic;
using Core.InitData;
using UnityEngine;

/// <summary>
/// The campaign map: one button per mission, spread over the map parts in order, with the stars
/// won and whether the mission can be played (missions up to the player's campaign stage). A
/// selected mission opens in the mission window; coming back from the deck builder reopens it.
/// </summary>
public class GUIBuildCampaignMenu : GUIBuildViewModel
{
	/// <summary>
	/// Opening options: showSelectedMission reopens the mission selected last.
	/// </summary>
	public class CampaignWindowModeParameters : WindowModeParameters
	{
		public bool showSelectedMission;

		public CampaignWindowModeParameters(bool showSelectedMission)
		{
			this.showSelectedMission = showSelectedMission;
		}
	}

	public GUIBuildCampaignMissionWindow missionWindow;

	/// <summary>
	/// The map parts in map order; each takes as many missions as it has button slots.
	/// </summary>
	public GUIBuildCampaignMapPart[] mapParts = new GUIBuildCampaignMapPart[0];

	public GUIBuildCampaignMission missionButtonPrefab;

	public UICamScroll2 mapScroll;

	private readonly List<GUIBuildCampaignMission> missionButtonsList = new List<GUIBuildCampaignMission>();
	private GUIBuildCampaignMission selectedMission;
	private bool disabledScroll;

	/// <summary>
	/// The mission buttons by mission stage.
	/// </summary>
	public List<GUIBuildCampaignMission> MissionButtonsList
	{
		get { return missionButtonsList; }
	}

	/// <summary>
	/// Locks the map in place (tutorial).
	/// </summary>
	public bool DisabledScroll
	{
		get { return disabledScroll; }
		set
		{
			disabledScroll = value;
			if (mapScroll != null)
			{
				mapScroll.enabled = !value;
			}
		}
	}

	/// <summary>
	/// Makes sure the campaign's defending bases (which the mission window lists) and the campaign
	/// scores are loaded and the map is built from them, then calls back (to open the menu) once its
	/// buttons hold their missions.
	/// </summary>
	public void PreShow(Action callback = null)
	{
		BackendServices backend = PersistentSingleton<BackendServices>.instance;
		backend.GetAllCampaignDefendSettings(PersistentSingleton<InitDataManager>.instance.initData.gameSettings.balanceGroup, containers =>
		{
			Core.GameManager.ReplaceCachedPlayerDefendSettings(containers);
			backend.CacheCampaignScores(scores =>
			{
				BuildMissions();
				if (callback != null)
				{
					// A new mission button takes its mission at the end of the frame it is made in.
					Singleton<GUIBuild>.instance.StartCoroutine(CallAtEndOfFrame(callback));
				}
			}, false, true);
		});
	}

	private static IEnumerator CallAtEndOfFrame(Action callback)
	{
		yield return new WaitForEndOfFrame();
		callback();
	}

	public override void Show()
	{
		base.Show();

		if (missionButtonsList.Count == 0 && PersistentSingleton<BackendServices>.instance.CampaignScores != null)
		{
			BuildMissions();
		}

		var parameters = windowModeParameters as CampaignWindowModeParameters;
		if (parameters != null && parameters.showSelectedMission && selectedMission != null)
		{
			SelectMission(selectedMission);
		}
		else if (missionWindow != null && missionWindow.IsVisible)
		{
			missionWindow.Hide();
		}

		ScrollToCurrentMission();
	}

	public override void Hide()
	{
		if (missionWindow != null && missionWindow.IsVisible)
		{
			missionWindow.Hide();
		}
		base.Hide();
	}

	/// <summary>
	/// Opens the mission in the mission window and remembers it, so it can be reopened.
	/// </summary>
	public void SelectMission(GUIBuildCampaignMission mission)
	{
		if (mission == null || mission.initData == null)
		{
			return;
		}

		selectedMission = mission;

		CampaignScore score = GetScore(mission.initData.stage);
		bool isRewardClaimed = score != null && score.IsFinished;

		missionWindow.Initialize(mission.initData, isRewardClaimed, mission.IsAvailable);
		missionWindow.Show();
	}

	/// <summary>
	/// Places a button for every mission of the campaign settings and fills in stars and
	/// availability.
	/// </summary>
	private void BuildMissions()
	{
		List<CampaignInitData> campaigns = PersistentSingleton<InitDataManager>.instance.CampaignSettings;
		int campaignStage = User.LocalUser != null ? User.LocalUser.CampaignStage : 0;

		missionButtonsList.Clear();

		int partIndex = 0;
		int firstMissionOfPart = 0;
		for (int i = 0; i < campaigns.Count; i++)
		{
			if (mapParts.Length == 0)
			{
				break;
			}

			// Moves on to the next part when this one's slots are used up; the last part takes
			// the rest (its slots are reused).
			while (partIndex < mapParts.Length - 1 && i - firstMissionOfPart >= mapParts[partIndex].missionButtonDatas.Length)
			{
				firstMissionOfPart += mapParts[partIndex].missionButtonDatas.Length;
				partIndex++;
			}

			GUIBuildCampaignMapPart part = mapParts[partIndex];
			if (part.missionButtonDatas.Length == 0)
			{
				continue;
			}

			CampaignInitData campaign = campaigns[i];
			CampaignScore score = GetScore(campaign.stage);
			int stars = score != null ? score.stars : 0;
			bool enabled = campaign.stage <= campaignStage;
			int slot = i - firstMissionOfPart;

			part.AddMission(campaign, missionButtonPrefab, i + 1, slot, stars, enabled);

			GUIBuildCampaignMission button = part.missionButtonDatas[slot % part.missionButtonDatas.Length].button;
			if (button != null)
			{
				missionButtonsList.Add(button);
			}
		}
	}

	private void ScrollToCurrentMission()
	{
		if (mapScroll == null || User.LocalUser == null)
		{
			return;
		}

		int stage = User.LocalUser.CampaignStage;
		if (stage >= 0 && stage < missionButtonsList.Count && missionButtonsList[stage] != null
			&& missionButtonsList[stage].transform.parent is RectTransform)
		{
			mapScroll.SetPositionToCampaignMission(missionButtonsList[stage]);
		}
	}

	/// <summary>
	/// The score kept for the stage (the scores are ordered by stage); null when there is none.
	/// </summary>
	private static CampaignScore GetScore(int stage)
	{
		List<CampaignScore> scores = PersistentSingleton<BackendServices>.instance.CampaignScores;
		if (scores == null || stage < 0 || stage >= scores.Count)
		{
			return null;
		}
		return scores[stage];
	}
}
