/*
 * Shows the PvP result panel and runs chest stealing after a full win. ShowWithParams subscribes
 * to the chest manager's steal event, sets crowns and trophies, and starts a 20-second countdown
 * at three or more crowns. Init sets the button and bottom texts from base protection, free slots
 * and claimable chests. Skip and timeout either ask the chest manager to steal or call
 * OnChestSelected(-1) directly. A steal event reaches OnChestSelected with the chest's index, and
 * that method hands the index to chestStealDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UnityEngine;
using Core.InGameModels;
using DranoVia.Framework.MenuUI;

public class GUIGameplayVictoryPvp : GUIViewModel
{
	public GameObject[] crownsFull;

	public GameObject[] crownsEmpty;

	public GameObject raycastBlocker;

	public GameObject title;

	public GameObject timeLeft;

	public RectTransform buttonsRT;

	public GameObject returnButton;

	public GameObject skipButton;

	public GameObject victoryShield;

	public GameObject lostShield;

	public GUIGameplayVictoryChestClaimButtonsController chestClaimButtonsController;

	/// <summary>
	/// Receives the stolen chest's index, or -1 when the panel closes without a steal.
	/// </summary>
	private Action<int> chestStealDone;

	/// <summary>
	/// Non-null while the countdown runs; it guards against starting a second one.
	/// </summary>
	private Coroutine startCountDown;

	private static readonly float timeLimit = 20f;

	/// <summary>
	/// Stays -1 until ShowWithParams sets it.
	/// </summary>
	private int crownsGained = -1;

	/// <summary>
	/// Stays -1 until Init counts the chests not under protection.
	/// </summary>
	private int chestsToClaim = -1;

	private string timeLeftText;

	private string bottomText;

	private int trophy;

	private string trophyText;

	private string buttonText;

	private string shieldText;

	private Color shieldTextColor;

	public string TimeLeftText
	{
		get
		{
			return timeLeftText;
		}
		private set
		{
			timeLeftText = value;
			NotifyProperty("TimeLeftText", TimeLeftText);
		}
	}

	public string BottomText
	{
		get
		{
			return bottomText;
		}
		private set
		{
			bottomText = value;
			NotifyProperty("BottomText", BottomText);
		}
	}

	public string TrophyText
	{
		get
		{
			return trophyText;
		}
	}

	public string ButtonText
	{
		get
		{
			return buttonText;
		}
		set
		{
			buttonText = value;
			NotifyProperty("ButtonText", ButtonText);
		}
	}

	public string ShieldText
	{
		get
		{
			return shieldText;
		}
		set
		{
			shieldText = value;
			NotifyProperty("ShieldText", ShieldText);
		}
	}

	public Color ShieldTextColor
	{
		get
		{
			return shieldTextColor;
		}
		set
		{
			shieldTextColor = value;
			NotifyProperty("ShieldTextColor", ShieldTextColor);
		}
	}

	private int Trophy
	{
		get
		{
			return trophy;
		}
		set
		{
			trophy = value;
			// A gain gets a plus sign, a loss gets a minus sprite, and zero gets nothing; for
			// example, -12 renders the minus sprite, 12, then the trophy sprite.
			string arg = ((trophy > 0) ? "+" : ((trophy < 0) ? string.Format("<sprite name={0}>", TMProSprites.IconMinus) : string.Empty));
			trophyText = string.Format("{0}{1}<sprite name={2}>", arg, Mathf.Abs(trophy), TMProSprites.Trophy);
			// TrophyText has no setter of its own, so its change is announced here.
			NotifyProperty("TrophyText", TrophyText);
		}
	}

	public void Init(List<UserChest> chests, Action<int> chestStealDone)
	{
		this.chestStealDone = chestStealDone;
		chestsToClaim = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.Count((UserChestView chest) => !chest.IsBeingProtected);
		// Checked in priority order: protected base, no free slot, no claimable chest, exactly one
		// chest to claim, or several (random pick).
		if (PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.IsBaseProtected)
		{
			returnButton.SetActive(true);
			ButtonText = LocalizationService.Instance.Get("VICTORY_PANEL_CONTINUE");
			BottomText = LocalizationService.Instance.Get("VICTORY_BASE_PROTECTED");
		}
		else if (!User.LocalUser.HasAnyChestSlotFree())
		{
			returnButton.SetActive(true);
			ButtonText = LocalizationService.Instance.Get("VICTORY_PANEL_CONTINUE");
			BottomText = LocalizationService.Instance.Get("VICTORY_PANEL_CHESTS_FULL");
		}
		else if (chestsToClaim <= 0)
		{
			returnButton.SetActive(true);
			ButtonText = LocalizationService.Instance.Get("VICTORY_PANEL_CONTINUE");
			BottomText = LocalizationService.Instance.Get("VICTORY_PANEL_NO_CHEST");
		}
		else if (chestsToClaim == 1)
		{
			returnButton.SetActive(false);
			ButtonText = LocalizationService.Instance.Get("BUTTON_CLAIM");
			BottomText = LocalizationService.Instance.Get("VICTORY_PANEL_CHOOSE_CHEST");
		}
		else
		{
			returnButton.SetActive(false);
			ButtonText = LocalizationService.Instance.Get("VICTORY_PANEL_RANDOM");
			BottomText = LocalizationService.Instance.Get("VICTORY_PANEL_CHOOSE_CHEST");
		}
		// Blocks input until OnShieldShow lifts it after a full win.
		raycastBlocker.SetActive(true);
	}

	public void ShowWithParams(GUIGameplayVictoryPvpParameters parameters)
	{
		Show();
		// Removing before adding keeps a single handler across repeated shows.
		PersistentSingleton<UserChestGameplayManager>.instance.onChestStealed -= OnChestStealed;
		PersistentSingleton<UserChestGameplayManager>.instance.onChestStealed += OnChestStealed;
		crownsGained = parameters.Stars;
		Trophy = parameters.Trophy;
		// Three or more crowns opens the stealing phase. Skip is offered only with a free slot and
		// an unprotected base.
		if (crownsGained >= 3)
		{
			title.SetActive(true);
			timeLeft.SetActive(true);
			if (User.LocalUser.HasAnyChestSlotFree() && !PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.IsBaseProtected)
			{
				skipButton.SetActive(true);
				returnButton.SetActive(false);
			}
			else
			{
				skipButton.SetActive(false);
				returnButton.SetActive(true);
			}
			if (startCountDown == null)
			{
				startCountDown = StartCoroutine(StartCountDown());
			}
		}
		else
		{
			ButtonText = LocalizationService.Instance.Get("BUTTON_RETURN");
			title.SetActive(false);
			timeLeft.SetActive(false);
			returnButton.SetActive(true);
			skipButton.SetActive(false);
		}
		// Zero or fewer crowns shows the defeat shield; any crown counts as a victory.
		if (crownsGained <= 0)
		{
			ShieldText = LocalizationService.Instance.Get("OTHER_DEFEAT");
			ShieldTextColor = Color.white;
			victoryShield.SetActive(false);
			lostShield.SetActive(true);
		}
		else
		{
			ShieldText = LocalizationService.Instance.Get("OTHER_VICTORY");
			ShieldTextColor = Color.white;
			victoryShield.SetActive(true);
			lostShield.SetActive(false);
		}
		StartShowAnim();
	}

	public void OnShieldShow()
	{
		// Only a full win fades the camera to the enemy base, hides the local player once faded,
		// enables chest clicks and lifts the raycast blocker.
		if (crownsGained >= 3)
		{
			DestroyableSingleton<CameraController>.instance.FadeInLookAtBase(delegate
			{
				Player.LocalPlayer.gameObject.SetActive(false);
			});
			PersistentSingleton<UserChestGameplayManager>.instance.EnabledChestClick = true;
			raycastBlocker.SetActive(false);
		}
	}

	public void OnShowTrophies()
	{
		UpdateCrownsVisibility();
	}

	public void OnShowCrown2Empty()
	{
		// Updates only slot 0, which is full when at least one crown was gained.
		UpdateCrownsVisibility(1);
	}

	public void OnShowCrown3Empty()
	{
		UpdateCrownsVisibility(2);
	}

	public override void Hide()
	{
		// Stops the countdown so its timeout cannot steal after the panel closes.
		if (startCountDown != null)
		{
			StopCoroutine(startCountDown);
		}
		startCountDown = null;
		base.Hide();
		PersistentSingleton<UserChestGameplayManager>.instance.onChestStealed -= OnChestStealed;
	}

	public void OnSkipClick()
	{
		// With a chest available a random one is stolen; otherwise the panel closes with -1.
		if (IsThereAnyChestToSteal())
		{
			PersistentSingleton<UserChestGameplayManager>.instance.StealRandomChest();
		}
		else
		{
			OnChestSelected(-1);
		}
	}

	public void OnReturnClick()
	{
		OnChestSelected(-1);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Null-checked before unsubscribing from the singleton.
		if (PersistentSingleton<UserChestGameplayManager>.instance != null)
		{
			PersistentSingleton<UserChestGameplayManager>.instance.onChestStealed -= OnChestStealed;
		}
	}

	private void OnChestStealed(int index, UserChest chest)
	{
		// Reports the steal to the backend without waiting for the result; both callbacks only
		// log.
		PersistentSingleton<BackendServices>.instance.PostBattleStealChest(index, chest, delegate
		{
			Debug.Log("UserChestGameplayManager: Succeeded to steal chest at " + index);
		}, delegate
		{
			Debug.LogError("UserChestGameplayManager: Failed to steal chest at " + index);
		});
		// Unsubscribes so only the first steal event is handled.
		PersistentSingleton<UserChestGameplayManager>.instance.onChestStealed -= OnChestStealed;
		OnChestSelected(index);
	}

	private void OnChestSelected(int index)
	{
		if (chestStealDone != null)
		{
			chestStealDone(index);
		}
	}

	private void StartShowAnim()
	{
		Animator.SetInteger("CrownsCount", crownsGained);
		Animator.Play("Show");
	}

	private void UpdateCrownsVisibility(int crownsNumber = 3)
	{
		for (int i = 0; i < crownsNumber; i++)
		{
			// Slot i is full when i < crownsGained; for example, 2 crowns gives full, full, empty.
			// Both arrays need at least crownsNumber entries.
			bool isFull = i < crownsGained;
			crownsFull[i].SetActive(isFull);
			crownsEmpty[i].SetActive(!isFull);
		}
	}

	private bool IsThereAnyChestToSteal()
	{
		bool hasFreeSlot = false;
		foreach (UserChest chest in User.LocalUser.Chests)
		{
			// A null entry in the user's chest list marks a free slot.
			if (chest == null)
			{
				hasFreeSlot = true;
				break;
			}
		}
		// A steal needs a free slot, an unprotected base and at least one unprotected chest.
		return hasFreeSlot && !PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.IsBaseProtected && PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.Any((UserChestView x) => !x.IsBeingProtected);
	}

	private IEnumerator StartCountDown()
	{
		float timer = timeLimit;
		while (timer > 0f)
		{
			timer -= Time.deltaTime;
			// Counts down by frame time and rounds up, so 12.3 reads 13s. The "decide" wording is
			// used while a chest can still be claimed.
			TimeLeftText = string.Format(LocalizationService.Instance.Get((chestsToClaim > 0 && User.LocalUser.HasAnyChestSlotFree() && !PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.IsBaseProtected) ? "VICTORY_PANEL_TIME_LEFT_TO_DECIDE" : "VICTORY_PANEL_TIME_LEFT"), Mathf.CeilToInt(timer).ToString("##") + "s");
			yield return null;
		}
		startCountDown = null;
		// On timeout it steals the selected chest if possible, otherwise it closes with -1.
		if (IsThereAnyChestToSteal())
		{
			PersistentSingleton<UserChestGameplayManager>.instance.StealSelectedChest();
		}
		else
		{
			OnChestSelected(-1);
		}
	}
}
