using System;
using Core.InitData;
using Foundation.Databinding;

/// <summary>
/// One building of the base info window: icon, name, level, how many the base may hold now, and how
/// many more the next base level allows.
/// </summary>
public class GUIBuildBaseInfoWindowBuildingPanel : ObservableBehaviour
{
	private String iconName;
	public String IconName
	{
		get { return iconName; }
		set
		{
			iconName = value;
			NotifyProperty("IconName", IconName);
		}
	}

	private String buildingName;
	public String BuildingName
	{
		get { return buildingName; }
		set
		{
			buildingName = value;
			NotifyProperty("BuildingName", BuildingName);
		}
	}

	private String amount;
	public String Amount
	{
		get { return amount; }
		set
		{
			amount = value;
			NotifyProperty("Amount", Amount);
		}
	}

	private String level;
	public String Level
	{
		get { return level; }
		set
		{
			level = value;
			NotifyProperty("Level", Level);
		}
	}

	private String nextLevelGain;
	public String NextLevelGain
	{
		get { return nextLevelGain; }
		set
		{
			nextLevelGain = value;
			NotifyProperty("NextLevelGain", NextLevelGain);
		}
	}

	private bool isNextLevelGainVisible;
	public bool IsNextLevelGainVisible
	{
		get { return isNextLevelGainVisible; }
		set
		{
			isNextLevelGainVisible = value;
			NotifyProperty("IsNextLevelGainVisible", IsNextLevelGainVisible);
		}
	}

	private bool isClassifierVisible;
	public bool IsClassifierVisible
	{
		get { return isClassifierVisible; }
		set
		{
			isClassifierVisible = value;
			NotifyProperty("IsClassifierVisible", IsClassifierVisible);
		}
	}

	/// <summary>
	/// Fills the panel for a building; the gain shows only when the next base level allows more
	/// (e.g. "+2"). Base buildings are not listed.
	/// </summary>
	public void Initialize(EntityInitData buildingData, int count, int nextLevelGain, bool showClassifier = true)
	{
		if (buildingData != null && !buildingData.entityCategories.Contains(Core.Enums.EntityCategory.Base))
		{
			IconName = TMProSprites.GetSpriteStringByCodeName(Card.CardToBaseCodeName(buildingData.entityCodeName));
			BuildingName = Foundation.LocalizationService.Instance.Get("CARD_" + buildingData.packageName);
			Amount = count + "x";
			Level = ((int)buildingData.rarity + 1).ToString();
			NextLevelGain = nextLevelGain > 0 ? "+" + nextLevelGain : string.Empty;
			IsNextLevelGainVisible = nextLevelGain > 0;
		}
		IsClassifierVisible = showClassifier;
	}
}
