/*
 * Shows the player's active dragon in the deck builder with its nickname, level and a
 * stage-specific sprite, and opens the guardian menu on click. Prepare reads the dragon from the
 * local user, so it must run before Show, which calls UpdateView.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIPro;

public class GUIBuildDeckBuilderGuardianInfoPanel : GUIBuildViewModel
{
	public GUIBuildDeckBuilderGuardianInfoPanel()
	{
	}

	public override void Show()
	{
		base.Show();
		UpdateView();
	}

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		this.parent = (GUIBuildDeckBuilderMenu)parent;
	}

	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		userDragon = User.LocalUser.Dragons[User.LocalUser.UsedDragon];
	}

	public override void UpdateView()
	{
		base.UpdateView();
		guardianNameLabel.text = userDragon.nickName;
		guardianLevelLabel.text = userDragon.level.ToString();
		// Stages 1 to 4 map to egg, baby, young and adult sprites; any other stage is logged and
		// keeps the previous sprite.
		int stage = userDragon.stage;
		if (stage == 1)
		{
			guardianImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("EggDragon");
		}
		else if (stage == 2)
		{
			guardianImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("BabyDragon");
		}
		else if (stage == 3)
		{
			guardianImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("YoungDragon");
		}
		else if (stage != 4)
		{
			Debug.LogError("Invalid dragon stage in GUIBuildDeckBuilderGuardianInfoPanel!", this);
		}
		else
		{
			guardianImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("AdultDragon");
		}
		// The horizontal offset comes from the per-stage table at index stage - 1; the level and
		// the info button are off at stage 1.
		guardianImage.rectTransform.anchoredPosition = new Vector3(PersistentSingleton<DragonManager>.instance.RedDragonsSpritesXPositions[userDragon.stage - 1], guardianImage.rectTransform.anchoredPosition.y, 0f);
		guardianImage.SetNativeSize();
		guardianLevelObject.SetActive(userDragon.stage > 1);
		guardianInfoIE.Interactable = (userDragon.stage > 1);
	}

	public void OnGuardianInfoClick()
	{
		Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.GuardianMenu, null, false);
	}

	public TextMeshProUGUI guardianNameLabel;

	public TextMeshProUGUI guardianLevelLabel;

	public GameObject guardianLevelObject;

	public ProImage guardianImage;

	public InteractableElement guardianInfoIE;

	private GUIBuildDeckBuilderMenu parent;

	private UserDragon userDragon;
}
