using TMPro;
using UIPro;
using UnityEngine;

/// <summary>
/// One reward of a campaign mission in a reward list: the card, the amount (x3 for cards, the plain
/// number for currencies) and a mark when it is earned.
/// </summary>
public class GUIBuildCampaignMissionRewardCard : ProListElement
{
	public TextMeshProUGUI amountLabel;
	public GameObject earnedIndicator;

	private GUICardBase cardBase;
	private GUIBuildCampaignMissionRewardCardDataModel dataModel;

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		if (cardBase == null)
		{
			cardBase = GetComponentInChildren<GUICardBase>(true);
		}
	}

	/// <summary>
	/// dataModel must be a GUIBuildCampaignMissionRewardCardDataModel.
	/// </summary>
	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		this.dataModel = (GUIBuildCampaignMissionRewardCardDataModel)dataModel;
	}

	public override void UpdateView()
	{
		base.UpdateView();

		if (dataModel == null)
		{
			return;
		}

		if (cardBase != null && dataModel.GameCard != null)
		{
			cardBase.UpdateWithGameCard(dataModel.GameCard, false, true);
			cardBase.SetExpProgressVisibility(false);
			if (dataModel.IsCurrency)
			{
				cardBase.SetManaVisiblity(false);
			}
		}

		if (amountLabel != null)
		{
			amountLabel.text = dataModel.IsCurrency ? dataModel.Amount.ToString() : "x" + dataModel.Amount;
		}
		if (earnedIndicator != null)
		{
			earnedIndicator.SetActive(dataModel.IsEarned);
		}
	}

	public override void Dispose()
	{
		base.Dispose();
		dataModel = null;
	}
}
