/*
 * Shows one reward chest slot. Initialize sets the icon from the chest's code name, sets the name
 * label material by rarity, and sets localized name text. Clicking the slot opens the chest
 * preview for the matching init-data chest.
 */
using System;
using Core;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildChoosePlayerPlayerPanelRewardsChest : ObservableBehaviour
{
	public TextMeshProUGUI chestName;

	private UserChest userChest;

	public Sprite IconSprite
	{
		get { return iconSprite; }
		set { iconSprite = value;NotifyProperty("IconSprite", IconSprite); }
	}

	private Sprite iconSprite;

	public void Initialize(UserChest chest, bool isBaseProtected)
	{
		userChest = chest;
		IconSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("ShopChest" + chest.chestCodeName);
		// rarityMaterials is indexed by the chest's rarity.
		chestName.fontMaterial = PersistentSingleton<GUIManager>.instance.rarityMaterials[chest.chestRarity];
		chestName.SetMaterialDirty();
		// The localization key is built from the upper-cased chest code name.
		chestName.text = LocalizationService.Instance.Get("SHOP_ITEM_SHOPCHEST" + chest.chestCodeName.ToUpper());
	}
    public void OnChestClick(){
		// Uses the chest stored by Initialize, so it must run after Initialize.
		Singleton< GUIBuild >.instance.chestPreviewPopup.ShowPreview(PersistentSingleton< InitDataManager >.instance.FindChest(userChest.chestCodeName));
    }
}
