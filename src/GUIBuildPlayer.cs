/*
 * Player HUD view model. Show reads the backend user into bound properties (name, level,
 * experience and trophy progress, gems, gold, their fill ratios and max labels) and subscribes
 * OnNewRGR to the request manager. Each incoming request-and-response is scanned for level,
 * experience, gold, gem and trophy entries, which refresh the matching properties from the local
 * user before the response is marked handled. Hide and OnDestroy both run ClearEvents, which
 * removes the handlers and stops the shield label coroutine. The add buttons open a shop tab,
 * opening the shop menu first when it is not visible.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.InitData;
using Foundation;

public class GUIBuildPlayer : GUIViewModel
{
	#region Inspector
	public HUDBarsAnimate gemHUDBarsAnimate;
	#endregion

	/// <summary>
	/// Running shield label coroutine; while non-null no second one starts, and only ClearEvents
	/// resets it.
	/// </summary>
	private IEnumerator refreshingShieldCoroutine;

	private string playername;

	private int level;

	private float experienceNormalized;

	private float experienceValue;

	private float rankValueNormalized;

	private float rankValue;

	private int gems;

	private float gemsProgress;

	private int gold;

	private float goldProgress;

	private string shieldAmount;

	private string maxGold;

	private string maxDefense;

	public string Name
	{
		get
		{
			return playername;
		}
		
		private set
		{
			playername = value;
			NotifyProperty("Name", Name);
		}
	}

	public int Level
	{
		get
		{
			return level;
		}
		
		private set
		{
			level = value;
			NotifyProperty("Level", Level);
		}
	}

	public float ExperienceNormalized
	{
		get
		{
			return experienceNormalized;
		}
		set
		{
			experienceNormalized = value;
			NotifyProperty("ExperienceNormalized", ExperienceNormalized);
		}
	}

	public float ExperienceValue
	{
		get
		{
			return experienceValue;
		}
		set
		{
			experienceValue = value;
			NotifyProperty("ExperienceValue", ExperienceValue);
		}
	}

	public float RankValueNormalized
	{
		get
		{
			return rankValueNormalized;
		}
		set
		{
			rankValueNormalized = value;
			NotifyProperty("RankValueNormalized", RankValueNormalized);
		}
	}

	public float RankValue
	{
		get
		{
			return rankValue;
		}
		set
		{
			rankValue = value;
			NotifyProperty("RankValue", RankValue);
		}
	}

	public int Gems
	{
		get
		{
			return gems;
		}
		set
		{
			gems = value;
			NotifyProperty("Gems", Gems);
		}
	}

	public float GemsProgress
	{
		get
		{
			return gemsProgress;
		}
		
		private set
		{
			gemsProgress = value;
			NotifyProperty("GemsProgress", GemsProgress);
		}
	}

	public int Gold
	{
		get
		{
			return gold;
		}
		set
		{
			gold = value;
			NotifyProperty("Gold", Gold);
		}
	}

	public float GoldProgress
	{
		get
		{
			return goldProgress;
		}
		
		private set
		{
			goldProgress = value;
			NotifyProperty("GoldProgress", GoldProgress);
		}
	}

	public string ShieldAmount
	{
		get
		{
			return shieldAmount;
		}
		set
		{
			shieldAmount = value;
			NotifyProperty("ShieldAmount", ShieldAmount);
		}
	}

	public string MaxGold
	{
		get
		{
			return maxGold;
		}
		set
		{
			maxGold = value;
			NotifyProperty("MaxGold", MaxGold);
		}
	}

	public string MaxDefense
	{
		get
		{
			return maxDefense;
		}
		set
		{
			maxDefense = value;
			NotifyProperty("MaxDefense", MaxDefense);
		}
	}
	public GUIBuildPlayer()
	{
	}

	public override void Show()
	{
		base.Show();
		BackendServices backendServices = PersistentSingleton<BackendServices>.instance;
		InitDataManager initDataManager = PersistentSingleton<InitDataManager>.instance;
		User user = backendServices.User;
		// UpdateLevel already refreshes experience from the local user; the next line does it
		// again from the backend user.
		UpdateLevel(backendServices.User.Level);
		UpdateExp(user.Experience);
		UpdateRank(user.Trophies);
		Gems = user.Gems;
		// Fill ratios are not clamped: 500 gems gives 0.5, 2000 gives 2.
		GemsProgress = user.Gems / 1000f;
		Gold = user.Gold;
		GoldProgress = user.Gold / 4000000f;
		Name = user.Name;
		InitShieldTimeInfo();
		MaxGold = string.Format(LocalizationService.Instance.Get("HUD_MAX"), 4000000f);
		MaxDefense = string.Format(LocalizationService.Instance.Get("HUD_MAX"), 1000f);
		// Each Show adds the handler and Hide removes it, so Show and Hide must stay paired or a
		// response is handled more than once.
		PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.onNewRGR += OnNewRGR;
	}

	public override void Hide()
	{
		base.Hide();
		ClearEvents();
	}

	public void OnAddDiamondsClicked()
	{
		// Gems and gold both lead to the Resources tab; shield leads to Other.
		if (Singleton<GUIBuild>.instance.Shop.IsVisible)
		{
			Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(Core.Enums.ShopCategoryType.Resources);
		}
		else
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory)
			{
				targetCategory = Core.Enums.ShopCategoryType.Resources,
			}, false);
		}
	}

	public void OnAddGoldClicked()
	{
		if (Singleton<GUIBuild>.instance.Shop.IsVisible)
		{
			Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(Core.Enums.ShopCategoryType.Resources);
		}
		else
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory)
			{
				targetCategory = Core.Enums.ShopCategoryType.Resources,
			}, false);
		}
	}

	public void OnAddShieldClicked()
	{
		if (Singleton<GUIBuild>.instance.Shop.IsVisible)
		{
			Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(Core.Enums.ShopCategoryType.Other);
		}
		else
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory)
			{
				targetCategory = Core.Enums.ShopCategoryType.Other,
			}, false);
		}
	}

	public void OnPlayerInfoClicked()
	{
		Singleton<GUIBuild>.instance.ShowBaseWindow();
	}

	public void OnRankingInfoClicked()
	{
		Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.RankingMenu, new GUIBuildRankingMenu.RankingWindowModeParameters(Core.Enums.RankingMenuTabType.Players, false), false);
	}

	private void OnNewRGR(RequestAndGlobalResponse rgr)
	{
		// Feed-dragon requests return before HandleIt, so they are neither applied here nor marked
		// handled.
		if (rgr.Request == Core.Enums.RequestType.FeedDragon)
		{
			return;
		}
		List<RequestAndGlobalResponse.GlobalResponseAndValue> globalResponses = rgr.globalResponses;
		for (int i = 0; i < globalResponses.Count; i++)
		{
			switch (globalResponses[i].globalResponseType)
			{
			case Core.Enums.GlobalResponseType.UserLevel:
				UpdateLevel(User.LocalUser.Level);
				break;
			case Core.Enums.GlobalResponseType.UserExp:
				UpdateExp(User.LocalUser.Experience);
				break;
			case Core.Enums.GlobalResponseType.UserGold:
				// Old values are rebuilt as current minus valueDiff, e.g. gold 1500 with diff 200
				// gives old 1300; gold and gems take (new, old) while trophies take (old, new).
				OnPlayerGoldChanged(User.LocalUser.Gold, User.LocalUser.Gold - globalResponses[i].valueDiff);
				break;
			case Core.Enums.GlobalResponseType.UserGems:
				OnPlayerGemsChanged(User.LocalUser.Gems, User.LocalUser.Gems - globalResponses[i].valueDiff);
				break;
			case Core.Enums.GlobalResponseType.OnUserTrophiesChange:
				OnUserTrophiesChange(User.LocalUser.Trophies - globalResponses[i].valueDiff, User.LocalUser.Trophies);
				break;
			default:
				// Any response type not listed is skipped here, and the loop goes on to the next
				// entry.
				break;
			}
		}
		// Marked handled only after every entry has been processed.
		rgr.HandleIt();
	}

	private void OnUserExpChange(int old, int current)
	{
		Debug.Log("OnUserExpChange: " + current + ", " + old);
		UpdateExp(current);
	}

	private void OnUserTrophiesChange(int oldValue, int newValue)
	{
		UpdateRank(newValue);
	}

	private void OnUserLevelChange(int old, int current)
	{
		UpdateLevel(current);
	}

	private void UpdateExp(int current)
	{
		ExperienceValue = current;
		// Level is re-read from the backend user here, replacing the value UpdateLevel just set.
		Level = PersistentSingleton<BackendServices>.instance.User.Level;
		// Progress runs from this level's requirement to the next; e.g. level 3 with entries [2] =
		// 300 and [3] = 500 and 400 exp gives (400-300)/(500-300) = 0.5. Level 0 uses 0 as the
		// base, and at or past the last entry the next requirement is taken as 1.
		int currentLevelExp = (Level > 0) ? PersistentSingleton<InitDataManager>.instance.PlayerLevels[Level - 1].expRequired : 0;
		int nextLevelExp = (Level >= PersistentSingleton<InitDataManager>.instance.PlayerLevels.Count) ? 1 : PersistentSingleton<InitDataManager>.instance.PlayerLevels[Level].expRequired;
		ExperienceNormalized = Mathf.Clamp01((float)(current - currentLevelExp) / (float)(nextLevelExp - currentLevelExp));
	}

	private void UpdateLevel(int current)
	{
		Level = current;
		UpdateExp(User.LocalUser.Experience);
	}

	private void UpdateRank(int playerProphy)
	{
		RankValue = playerProphy;
		int count = PersistentSingleton<InitDataManager>.instance.Arenas.Count;
		// Arenas must hold at least one entry, since index 0 is read unconditionally; trophies
		// below its minimum give 0.
		ArenaInitData firstArena = PersistentSingleton<InitDataManager>.instance.Arenas[0];
		if (playerProphy < firstArena.minTrophies)
		{
			RankValueNormalized = 0f;
			return;
		}
		// Finds the arena band holding the trophies; e.g. minimums 0, 400, 800 with 600 trophies
		// gives (600-400)/(800-400) = 0.5, while 900 trophies passes every band and reaches the
		// last arena, giving 1.
		for (int i = 0; i < count; i++)
		{
			ArenaInitData currentArena = PersistentSingleton<InitDataManager>.instance.Arenas[i];
			ArenaInitData nextArena = (i + 1 >= count) ? null : PersistentSingleton<InitDataManager>.instance.Arenas[i + 1];
			if (nextArena == null)
			{
				RankValueNormalized = 1f;
				break;
			}
			if (currentArena.minTrophies <= playerProphy && nextArena.minTrophies > playerProphy)
			{
				RankValueNormalized = Mathf.Clamp01((float)(playerProphy - currentArena.minTrophies) / (float)(nextArena.minTrophies - currentArena.minTrophies));
				break;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ClearEvents();
	}

	private void ClearEvents()
	{
		// Removing a handler that was never added is harmless for C# events, so ClearEvents can
		// run on Hide and again on OnDestroy.
		GlobalResponse.onUserGoldChange -= new System.Action<int, int>(OnPlayerGoldChanged);
		GlobalResponse.onUserExpChange -= new System.Action<int, int>(OnUserExpChange);
		GlobalResponse.onUserLevelChange -= new System.Action<int, int>(OnUserLevelChange);
		GlobalResponse.onUserGemsChange -= new System.Action<int, int>(OnPlayerGemsChanged);
		GlobalResponse.onUserChestsShieldChange -= new System.Action<DateTime?>(OnPlayerShieldChanged);
		GlobalResponse.onUserTrophiesChange -= new System.Action<int, int>(OnUserTrophiesChange);
		// Skipped when the manager or local user is absent, as can happen during OnDestroy.
		if ((bool)PersistentSingleton<RequestsAndGlobalResponsesManager>.instance)
		{
			PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.onNewRGR -= new System.Action<RequestAndGlobalResponse>(OnNewRGR);
		}
		if (User.LocalUser != null)
		{
			User.LocalUser.onUsernameChanged -= new System.Action<string>(OnPlayerUsernameChanged);
		}
		// Stopping and nulling the field lets the next Show start a fresh coroutine.
		if (refreshingShieldCoroutine != null)
		{
			StopCoroutine(refreshingShieldCoroutine);
			refreshingShieldCoroutine = null;
		}
	}

	private void OnPlayerGoldChanged(int newAmount, int oldAmount)
	{
		Debug.Log("OnPlayerGoldChanged: " + newAmount + ", " + oldAmount);
		Gold = newAmount;
	}

	private void OnPlayerGemsChanged(int newAmount, int oldAmount)
	{
		Debug.Log("OnPlayerGemsChanged: " + newAmount + ", " + oldAmount);
		// Without a local user or a current dragon, gem changes are not shown.
		if (User.LocalUser == null || User.LocalUser.GetCurrentDragon() == null)
		{
			return;
		}
		DragonLevelInitData currentLevelInitData = User.LocalUser.GetCurrentDragon().GetCurrentLevelInitData();
		// A rise equal to the dragon's feed cost, measured against the displayed Gems rather than
		// oldAmount, is ignored; e.g. Gems 100, new 150, gemsForFeed 50 leaves 100.
		if (currentLevelInitData.gemsForFeed == newAmount - Gems)
		{
			return;
		}
		Gems = newAmount;
	}

	private void OnPlayerUsernameChanged(string username)
	{
		Name = username;
	}

	private void InitShieldTimeInfo()
	{
		if (refreshingShieldCoroutine == null)
		{
			StartCoroutine(refreshingShieldCoroutine = RefreshingShieldTime());
		}
	}

	private void OnPlayerShieldChanged(DateTime? time)
	{
		UpdateShieldTime();
		if (refreshingShieldCoroutine == null)
		{
			StartCoroutine(refreshingShieldCoroutine = RefreshingShieldTime());
		}
	}

	private void UpdateShieldTime()
	{
		// The label is always set to the localized no-shield string.
		ShieldAmount = LocalizationService.Instance.Get("OTHER_NO_SHIELD");
	}

	private IEnumerator RefreshingShieldTime()
	{
		// Waits one frame, sets the label, then ends; the field still refers to it afterwards.
		yield return null;
		UpdateShieldTime();
	}
}
