/*
 * Popup for a single base chest. ShowChest looks up the chest's init data and picks one of three
 * views: speed-up while the chest is unlocking, open when a worker of the current base is idle, or
 * go-to-shop when all workers are busy. While unlocking, a coroutine refreshes the timer and gem
 * cost every frame and hides the window when time runs out; Hide stops that coroutine. Button
 * handlers start coroutines that wait for the chest's backend lock to clear before opening it with
 * gems or starting an unlock with an idle worker, hiding on success.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using UIPro;
using UnityEngine;
using Foundation;

public class GUIBuildChestOpenWindow : GUIBasePopupWindow
{
	private UserChestView currentChest;
	private ChestInitData chestInitData;

	#region View model backing fields
	private bool isShopButtonAvailable;
	private bool isOpenButtonAvailable;
	private bool isSpeedUpButtonAvailable;
	private bool isTopTimerAvailable;

	private string infoText;
	private string topTimerText;

	private string speedUpCostText;

	private Sprite topImageSprite;
    #endregion

    /// <summary>
    /// Gem price for speeding up, recomputed in UpdateSpeedUpCost and compared with the user's gems
    /// in OpenByGem.
    /// </summary>
    int speedUpCost;

    /// <summary>
    /// Handle of the running timer coroutine; kept so Hide can stop it and ShowChest does not start
    /// a second one.
    /// </summary>
    Coroutine updateTimeCoroutine;

    // arcade localization implementation
    string useFreeGolin = "Use your free goblin to open selected chest?";
    string oopsGolbinBusy = "Oops! Look like all your goblins are busy. But you can hire more of them!";
    string goblinSlow = "Are your goblins too slow?";

    public void ShowChest(UserChestView chest)
	{
		Show();
		currentChest = chest;

		// Matched by chest code name; a missing entry only logs an error and skips the first timer
		// refresh.
		chestInitData = PersistentSingleton<InitDataManager>.instance.Chests.Find(x => x.chestCodeName == chest.UserChest.chestCodeName);

		if (chestInitData != null)
		{
			UpdateTimeLeft();
		}
		else
			Debug.LogError("chestInitData of " + chest.UserChest.chestCodeName + " is NULL");


		IsSpeedUpButtonAvailable = chest.IsBeingUnlocked;


		if (chest.IsBeingUnlocked)
		{
			PrepareTopPartInfo(chest, chestInitData);

			InfoText = goblinSlow;

			TopImageSprite = Singleton<GUIBuild>.instance.tiredGoblin;

			UpdateSpeedUpCost();

			IsShopButtonAvailable = false;
			IsOpenButtonAvailable = false;
			IsTopTimerAvailable = true;

			if (updateTimeCoroutine == null)
			{
				updateTimeCoroutine = StartCoroutine(UpdateTimeCoroutine());
			}
		}
		else
		{
			// The open button is offered as soon as one worker is idle; with no current base view
			// the shop button is shown instead.
			bool isOpenButtonActive = false;

			var view = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView;

			if (view != null)
			{
				foreach (var worker in view.Workers)
				{
					if (worker.IsWorking == false)
					{
						isOpenButtonActive = true;
						break;
					}
				}
			}

			IsOpenButtonAvailable = isOpenButtonActive;
			IsShopButtonAvailable = !isOpenButtonActive;

			if (isOpenButtonActive)
			{
				PrepareTopPartInfo(chest, chestInitData);

				InfoText = useFreeGolin;

				IsTopTimerAvailable = true;
			}
			else
			{
				TopImageSprite = Singleton<GUIBuild>.instance.busyGoblin;
				InfoText = oopsGolbinBusy;

				IsTopTimerAvailable = false;
			}
		}
	}

	public void SpeedUpOnClick()
	{
		StartCoroutine(OpenByGem());
	}

	public void OpenOnClick()
	{
		StartCoroutine(TryUnlockChest());
	}

	public void GoToShopOnClick()
	{
		Hide();

		// If the shop is already visible its Other tab is selected directly, otherwise the shop
		// menu is opened on that tab.
		if(Singleton<GUIBuild>.instance.Shop.IsVisible)
		{
			Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Other);
		}
		else
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) { targetCategory = ShopCategoryType.Other }, false);
		}
	}

	public override void Hide()
	{
		if (updateTimeCoroutine != null)
		{
			StopCoroutine(updateTimeCoroutine);
			updateTimeCoroutine = null;
		}

		base.Hide();
	}

	void UpdateTimeLeft()
	{
        TopTimerText = "Time left: " + TimeFormatter.GetPrettyTimeFormat(currentChest.UnlockTimeLeft, 99);
    }

	void PrepareTopPartInfo(UserChestView chest, ChestInitData chestInitData)
	{
		// chestRarity indexes GUIBuild's chestImage array; an out-of-range rarity keeps the
		// previous sprite and logs an error.
		if (chest.UserChest.chestRarity < Singleton<GUIBuild>.instance.chestImage.Length)
		{
			TopImageSprite = Singleton<GUIBuild>.instance.chestImage[chest.UserChest.chestRarity];
		}
		else
			Debug.LogError("Chest rarity = " + chest.UserChest.chestRarity + " is not listed");

		UpdateTimeLeft();
	}

	/// <summary>
	/// Waits one frame at a time until the backend lock clears, then compares gems with
	/// speedUpCost. Too few gems opens the missing-resources popup, whose callback leads to the
	/// Resources shop tab. The window hides only when TryOpen succeeds; failure just logs the slot
	/// index.
	/// </summary>
	private IEnumerator OpenByGem()
	{
		while (currentChest.BackendLock) yield return null;

		if (User.LocalUser.Gems < speedUpCost)
		{
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingResourcesWindow("NOT ENOUGH GEMS!", "You are out of resources. Visit shop to get some more!", "Go to shop", OnMissingResourcesCallback);

            yield break;
		}

		if (currentChest.IsOpened == false)
		{
			currentChest.TryOpen(true, cView => { Hide(); }, cView =>
			{
				Debug.LogError("Cant open chest at " + cView.SlotIndex);
			});
		}
	}

    void OnMissingResourcesCallback()
    {
        Hide();

        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) { targetCategory = ShopCategoryType.Resources }, false);
        }
    }

    /// <summary>
    /// After the lock clears, acts only on a chest that is neither unlocked nor being unlocked,
    /// using the first idle worker of the current base and hiding on success; no failure callback
    /// is given.
    /// </summary>
    private IEnumerator TryUnlockChest()
	{
		while (currentChest.BackendLock) yield return null;

		if (currentChest.IsUnlocked == false && currentChest.IsBeingUnlocked == false)
		{
			var mainBase = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView;

			var worker = mainBase.Workers.Find(x => x.IsWorking == false);

			if (worker == null)
			{
				Debug.LogError("Error : No free goblin");

				yield break;
			}

			currentChest.TryUnlockWith(worker, cView => { Hide(); }, null);
		}
	}

	/// <summary>
	/// The do-while runs at least once, so the labels refresh even when time is already up; the
	/// window hides once UnlockTimeLeft is zero or below.
	/// </summary>
	private IEnumerator UpdateTimeCoroutine()
	{
		do
		{
			UpdateTimeLeft();
            UpdateSpeedUpCost();

            yield return null;
		} while (currentChest.UnlockTimeLeft > 0);

		Hide();
	}

	/// <summary>
	/// During the BaseChestSpeedUp tutorial stage the speed-up is free. Otherwise the cost is time
	/// left times the game setting, rounded up: 90 at 0.05 gives 4.5, charged as 5.
	/// </summary>
	void UpdateSpeedUpCost()
	{
        if(!User.LocalUser.TutorialFinished && User.LocalUser.TutorialStage == TutorialStageType.BaseChestSpeedUp)
        {
            speedUpCost = 0;
            SpeedUpCostText = LocalizationService.Instance.Get("CHEST_OPEN_WINDOW_FREE_SPEEDUP_TEXT") + TMProSprites.GetSpriteString(TMProSprites.Gem);
        }
        else
        { 
		speedUpCost = Mathf.CeilToInt(currentChest.UnlockTimeLeft * PersistentSingleton<InitDataManager>.instance.GameSettings.timeToOpenChestToGemsCost);
		SpeedUpCostText = string.Format("{0}<sprite name={1}>", speedUpCost, TMProSprites.Gem);
        }
    }

	#region View model properties
	/// <summary>
	/// Each setter stores the value and raises NotifyProperty with the backing field, which now
	/// holds the same value as the property.
	/// </summary>
	public bool IsShopButtonAvailable{    get    { return isShopButtonAvailable;     }
		set
		{
			isShopButtonAvailable = value;
			NotifyProperty("IsShopButtonAvailable", isShopButtonAvailable);
		}
	}

	public bool IsOpenButtonAvailable{    get    {   return isOpenButtonAvailable;       }
		set
		{
			isOpenButtonAvailable = value;
			NotifyProperty("IsOpenButtonAvailable", isOpenButtonAvailable);
		}
	}

	public bool IsSpeedUpButtonAvailable{    get    {     return isSpeedUpButtonAvailable;       }
		set
		{
			isSpeedUpButtonAvailable = value;
			NotifyProperty("IsSpeedUpButtonAvailable", isSpeedUpButtonAvailable);
		}
	}
	
	public bool IsTopTimerAvailable{    get    {   return isTopTimerAvailable;       }
		set
		{
			isTopTimerAvailable = value;
			NotifyProperty("IsTopTimerAvailable", isTopTimerAvailable);
		}
	}

	public string InfoText{    get    {  return infoText; }
		set
		{
			infoText = value;
			NotifyProperty("InfoText", infoText);
		}
	}

	public string TopTimerText{    get    {   return topTimerText;       }
		set
		{
			topTimerText = value;
			NotifyProperty("TopTimerText", topTimerText);
		}
	}

	public string SpeedUpCostText{    get    {    return speedUpCostText;       }
		set
		{
			speedUpCostText = value;
			NotifyProperty("SpeedUpCostText", speedUpCostText);
		}
	}

	public Sprite TopImageSprite{    get    {   return topImageSprite;       }
		set
		{
			topImageSprite = value;
			NotifyProperty("TopImageSprite", topImageSprite);
		}
	}
	#endregion
}
