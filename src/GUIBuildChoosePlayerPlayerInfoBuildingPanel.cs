/*
 * Binds one building row: Initialize fills the icon sprite string, localized name, count and level
 * from a building's init data, and always sets the classifier visibility.
 */
using System;
using System.Linq;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation.Databinding;
using UnityEngine;

public class GUIBuildChoosePlayerPlayerInfoBuildingPanel : ObservableBehaviour {
	
	private String iconName;
	public String IconName {
		get { return iconName; }
		set {
			iconName = value;
			NotifyProperty("IconName", IconName);
		}
	}

	private String buildingName;
	public String BuildingName {
		get { return buildingName; }
		set {
			buildingName = value;
			NotifyProperty("BuildingName", BuildingName);
		}
	}

	private String amount;
	public String Amount {
		get { return amount; }
		set {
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

	private bool isClassifierVisible;
	public bool IsClassifierVisible {
		get { return isClassifierVisible; }
		set {
			isClassifierVisible = value;
			NotifyProperty("IsClassifierVisible", IsClassifierVisible);
		}
	}

	/// <summary>
	/// When buildingData is null or in the Base category, the four text properties keep their
	/// previous values and only IsClassifierVisible changes.
	/// </summary>
	public void Initialize(EntityInitData buildingData, int count, bool showClassifier = true) {
		if (buildingData != null && !buildingData.entityCategories.Contains(Core.Enums.EntityCategory.Base)) {
			IconName = TMProSprites.GetSpriteStringByCodeName(Card.CardToBaseCodeName(buildingData.entityCodeName));
			// The localization key is "CARD_" plus the package name.
			BuildingName = Foundation.LocalizationService.Instance.Get("CARD_" + buildingData.packageName);
			Amount = count + "x";
			// Shows the rarity's enum value plus one, so a rarity of value 0 reads "1".
			Level = ((int)buildingData.rarity + 1).ToString();
		}
		IsClassifierVisible = showClassifier;
	}
}
