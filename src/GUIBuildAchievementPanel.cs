using System;
using System.Collections.Generic;
using Core.Delegates;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement in the achievements window: name and description of the tracked tier, the
/// player's progress towards it, the tiers unlocked, and the claim button, which works while the
/// tracked tier's reward waits.
/// </summary>
public class GUIBuildAchievementPanel : ProListElement
{
	private const string CLAIM_BUTTON_KEY = "FT_GUIBuildAchievementPanel_ClaimButton";
	private const string CLAIM_REWARD_ALL_CLAIMED_KEY = "FT_ACHIEVEMENT_REWARD_CLAIMED";
	private const string CLAIM_REWARD_PROGRESS_TO_LOW = "FT_ACHIEVEMENT_REWARD_PROGRESS_TO_LOW";

	public TextMeshProUGUI nameLabel;
	public TextMeshProUGUI descriptionLabel;
	public TextMeshProUGUI progressLabel;
	public Image progressFill;
	public ProButton claimButton;

	/// <summary>
	/// One mark per tier, switched on for the unlocked ones.
	/// </summary>
	public GameObject[] tierMarks = new GameObject[0];

	private GUIBuildAchievementMenu parent;
	private GUIBuildAchievementPanelDataModel achiDataModel;

	public GUIBuildAchievementPanelDataModel AchiDataModel
	{
		get { return achiDataModel; }
	}

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		this.parent = parent as GUIBuildAchievementMenu;
	}

	/// <summary>
	/// dataModel must be a GUIBuildAchievementPanelDataModel.
	/// </summary>
	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		achiDataModel = (GUIBuildAchievementPanelDataModel)dataModel;
	}

	public override void UpdateView()
	{
		base.UpdateView();

		if (achiDataModel == null || achiDataModel.TiersAmount == 0)
		{
			return;
		}

		int tierIndex = Mathf.Clamp(achiDataModel.CurrentTrackedTierNo - 1, 0, achiDataModel.TiersAmount - 1);
		AchievementTier tier = achiDataModel.achiInitData.tiers[tierIndex];

		int current = 0;
		int required = 0;
		string achiName = string.Empty;
		string description = string.Empty;
		CheckAchievementProgress checker = AchievementManager.GetProgressChecker(achiDataModel.achiInitData.achievementType);
		if (checker != null)
		{
			checker(achiDataModel.AchiID, tier, ref current, ref required, ref achiName, ref description);
		}

		// A tier already unlocked counts as complete, whatever the player's value is now.
		if (achiDataModel.CurrentTrackedTierNo <= achiDataModel.AchiTier)
		{
			current = Mathf.Max(current, required);
		}

		if (nameLabel != null)
		{
			nameLabel.text = achiName;
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.text = description;
		}
		if (progressLabel != null)
		{
			progressLabel.text = Mathf.Min(current, required) + "/" + required;
		}
		if (progressFill != null)
		{
			progressFill.fillAmount = required > 0 ? Mathf.Clamp01((float)current / required) : 1f;
		}
		for (int i = 0; i < tierMarks.Length; i++)
		{
			if (tierMarks[i] != null)
			{
				tierMarks[i].SetActive(i < achiDataModel.AchiTier);
			}
		}
		if (claimButton != null)
		{
			claimButton.interactable = achiDataModel.CanClaimTrackedTier;
		}
	}

	public override void SetupKeyGenerators()
	{
		base.SetupKeyGenerators();
		InactiveClickKeyGenerators.Add(CLAIM_BUTTON_KEY, OnClaimInactiveClick);
	}

	public override void Dispose()
	{
		base.Dispose();
		achiDataModel = null;
	}

	/// <summary>
	/// Claim button.
	/// </summary>
	public void OnClaimClick()
	{
		if (parent != null && achiDataModel != null && achiDataModel.CanClaimTrackedTier)
		{
			parent.ClaimAchievementReward(this);
		}
	}

	private string OnClaimInactiveClick()
	{
		if (achiDataModel != null && achiDataModel.AllRewardsClaimed)
		{
			return CLAIM_REWARD_ALL_CLAIMED_KEY;
		}
		return CLAIM_REWARD_PROGRESS_TO_LOW;
	}
}
