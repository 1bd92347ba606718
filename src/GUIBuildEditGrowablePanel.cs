/*
 * Panel for editing a placed growable: it shows the removal cost and removes the growable on
 * request. SetTarget must be called before Show, because Initialize casts the target to
 * BuildableEnvironment and looks up its GrowableInitData by code name.
 */
using UnityEngine;

using System;

using Core.InitData;

public class GUIBuildEditGrowablePanel : GUIViewModel
{
	private MapGridElement mapGridElement;

	private GrowableInitData selectedGrowable;

	private string removeCostText;
	public string RemoveCostText 
	{ 
		get { return removeCostText; } 
		set { removeCostText = value; NotifyProperty("RemoveCostText", RemoveCostText); } 
	}

	public override void Show()
	{
		Animator.Play("Show");
		Initialize();
	}
	
	public override void Hide()
	{
		Animator.Play("Hide");
		// The bottom bar comes back only while the main menu controller holds at least one view
		// model.
		if (GUIBuild.instance.MainMenuController.MenuViewModels.Count > 0)
		{
			GUIBuild.instance.ShowBottomBar();
		}
	}

	private void Initialize()
	{
		selectedGrowable = PersistentSingleton<Core.InitData.InitDataManager>.instance.GrowableDict[((BuildableEnvironment)(object)mapGridElement).CodeName];

		// Prepare the cost string for the Remove button
		if (selectedGrowable.removeCostInGems > 0)
		{
			// The gem cost is shown whenever it is positive; otherwise the gold cost is shown.
			RemoveCostText = string.Format("{0}{1}", selectedGrowable.removeCostInGems , TMProSprites.GetSpriteString(TMProSprites.Gem));
		}
		else
		{
			RemoveCostText = string.Format("{0}{1}", selectedGrowable.removeCostInGold, TMProSprites.GetSpriteString(TMProSprites.Gold));
		}
	}

	public void OnRemoveGrowableClick()
	{
		// check gold
		if (User.LocalUser.Gold >= selectedGrowable.removeCostInGold)
		{
			// Leaves edit mode before the growable is removed.
			mapGridElement.CancelEditing(false);
			PersistentSingleton<GrowableSpawnManager>.instance.RemoveGrowable((Growable)(object)mapGridElement);
		}
		else
		{
			// Passes the shortfall, for example 30 for a cost of 100 with 70 gold, and this method
			// as the retry action.
			GUIBuild.instance.paymentPopups.missingGoldWindow.Show(selectedGrowable.removeCostInGold - User.LocalUser.Gold, new Action(OnRemoveGrowableClick));
		}
	}

	public void SetTarget(MapGridElement target)
	{
		mapGridElement = target;
	}
}
