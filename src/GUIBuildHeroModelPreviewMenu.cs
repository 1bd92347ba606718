/*
 * Hero preview menu. Show takes the shared hero model view and a card name, hides the hall chest
 * and the tap text, and loads the hero description. Back restores the chest and tap text and hides
 * the model. Select writes the chosen hero into every attack setting and moves to the loading
 * state.
 */
using UnityEngine;
using Core.InitData;

public class GUIBuildHeroModelPreviewMenu : GUIBuildViewModel
{
	private string descriptionLabel;

	private HeroModelsUI heroModels;

	public string DescriptionLabel
	{
		get
		{
			return descriptionLabel;
		}
		
		private set
		{
			descriptionLabel = value;
			NotifyProperty("DescriptionLabel", DescriptionLabel);
		}
	}

	/// <summary>
	/// Card name of the shown hero; Select appends "_l" to it to form the hero id.
	/// </summary>
	private string currentSelected = "HeroLich";

	public void OnBackButtonClicked()
	{
		currentSelected = string.Empty;
		Hide();
		Debug.Log("OnBackButtonClicked");
		if ((bool)DestroyableSingleton<ChestAndHeroHall>.instance)
		{
			DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.chest.Show();
		}
		// heroModels is assigned only by Show, so Show must run before this button is used.
		heroModels.HideModel();
		Singleton<GUIMenu>.instance.tapTextContext.ShowTapText("TAP TO CHOOSE");
	}

	public void OnSelectButtonClicked()
	{
		// Ignores taps that end a drag of the model view.
		if ((bool)heroModels && heroModels.IsOnDrag)
		{
			return;
		}
		foreach (UserAttackSettings attackSetting in PersistentSingleton<BackendServices>.instance.User.AttackSettings)
		{
			if (attackSetting == null)
			{
				continue;
			}
			// If Back ran first, currentSelected is empty and each id becomes just "_l".
			attackSetting.HeroId = currentSelected + "_l";
		}
		if ((bool)DestroyableSingleton<ChestAndHeroHall>.instance)
		{
			DestroyableSingleton<ChestAndHeroHall>.instance.HideAll();
		}
		if ((bool)heroModels)
		{
			heroModels.ShowAll(false);
		}
		ZenleRix.GameStateManager.GoToState(GameStateType.LoadingMenu);
	}

	internal void Show(HeroModelsUI _heroModels, string cardName)
	{
		Show();
		Singleton<GUIMenu>.instance.tapTextContext.HideTapText();
		if ((bool)DestroyableSingleton<ChestAndHeroHall>.instance)
		{
			DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.chest.Hide();
		}
		// The description comes from the unit data for cardName + "_l", the same suffix Select
		// uses.
		DescriptionLabel = PersistentSingleton<InitDataManager>.instance.GetUnitData(cardName + "_l", true).entityDescription;
		heroModels = _heroModels;
		heroModels.ShowModel(cardName);
		currentSelected = cardName;
	}

	private void OnCardSelected(string cardName)
	{
		DescriptionLabel = cardName;
	}
}
