/*
 * Popup that shows either a chest image or a card after a claim. ShowChest, ShowCard and
 * ShowTutorialFreeChest each open the window and set the IsShownCard and
 * IsShownFreeChestInTutorial flags, which bound views can use to pick a layout. Chest sprites are
 * looked up by name in the GUIBuild asset list.
 */
using UnityEngine;
using Core.InitData;
using UIPro;

public class GUIBuildFTUEChestOpeningClaimChestPopup : GUIBasePopupWindow
{
	#region Inspector
	public RectTransform contentContainer;
	public ProImage chestImage;
	public GUICardBase cardBase;
	#endregion

	/// <summary>
	/// Chest Y for the tutorial layout, read by ShowTutorialFreeChest; ShowChest uses
	/// defaultChestImageY instead.
	/// </summary>
	private float centeredChestImageY;

	private float defaultChestImageY = 171f;

	private bool isShownFreeChestInTutorial;

	private bool isShownCard;

	/// <summary>
	/// Unlike the two flags, setting this sends no property notification.
	/// </summary>
	private Vector3 chestImagePosition;

	public bool IsShownFreeChestInTutorial
	{
		get
		{
			return isShownFreeChestInTutorial;
		}
		set
		{
			isShownFreeChestInTutorial = value;
			NotifyProperty("IsShownFreeChestInTutorial", IsShownFreeChestInTutorial);
		}
	}

	public bool IsShownCard
	{
		get
		{
			return isShownCard;
		}
		set
		{
			isShownCard = value;
			NotifyProperty("IsShownCard", IsShownCard);
		}
	}

	public Vector3 ChestImagePosition
	{
		get
		{
			return chestImagePosition;
		}
		set
		{
			chestImagePosition = value;
		}
	}

	public GUIBuildFTUEChestOpeningClaimChestPopup()
	{
	}

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		chestImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("ShopChestArena1_c");
	}

	public void ShowChest(string chestCodeName)
	{
		base.Show();
		IsShownCard = false;
		// The code name is appended to "ShopChest", so "Arena1_c" yields the same sprite that Init
		// and the tutorial mode load.
		chestImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("ShopChest" + chestCodeName);
		IsShownFreeChestInTutorial = false;
		ChestImagePosition = new Vector3(0f, defaultChestImageY);
	}

	public void ShowCard(string cardCodeName)
	{
		base.Show();
		IsShownCard = true;
		IsShownFreeChestInTutorial = false;
		// ShowCard leaves the chest sprite and position as the last mode set them and only
		// refreshes the card, with its experience bar hidden.
		cardBase.UpdateWithGameCard(PersistentSingleton<InitDataManager>.instance.FindGameCard(cardCodeName, true), false, true);
		cardBase.SetExpProgressVisibility(false);
	}

	public void ShowTutorialFreeChest()
	{
		base.Show();
		IsShownCard = false;
		chestImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("ShopChestArena1_c");
		IsShownFreeChestInTutorial = true;
		ChestImagePosition = new Vector3(0f, centeredChestImageY);
	}
}
