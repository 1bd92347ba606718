/*
 * Drives the opponent-selection screen: it asks the backend for a matchmaking list, asks it to
 * lock one candidate, shows that opponent on the player panel, and sends the player into battle
 * after chest and shield confirmations. Update works as a polling loop: when no request is pending
 * it refetches the list once its retry time passes, locks the next candidate once the current lock
 * expires, or refreshes the countdown texts. The list, the refreshed user ids and the locked
 * opponent are static, so they outlive any one instance. PreShow refetches only after five
 * minutes. Three waiting flags keep Update from starting a new request while one is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using Newtonsoft.Json.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildChoosePlayerMenu : GUIBuildViewModel {
	
	/// <summary>
	/// Receives each newly locked opponent through UpdatePlayerPanelMMData.
	/// </summary>
	public GUIBuildChoosePlayerPlayerPanel playerInfo;

	#region Databinding

	/// <summary>
	/// Each bound property below calls NotifyProperty with its own name on every set, even when the
	/// value is unchanged; the string must match the property name for the view to update.
	/// </summary>
	private bool isAttackButtonEnabled;
	public bool IsAttackButtonEnabled {
		get { return isAttackButtonEnabled; }
		set {
			isAttackButtonEnabled = value;
			NotifyProperty("IsAttackButtonEnabled", IsAttackButtonEnabled);
		}
	}

	private bool isNextButtonEnabled;
	public bool IsNextButtonEnabled {
		get { return isNextButtonEnabled; }
		set {
			isNextButtonEnabled = value;
			NotifyProperty("IsNextButtonEnabled", IsNextButtonEnabled);
		}
	}

	private string nextRefreshTimeText;
	public string NextRefreshTimeText {
		get { return nextRefreshTimeText; }
		set {
			nextRefreshTimeText = value;
			NotifyProperty("NextRefreshTimeText", NextRefreshTimeText);
		}
	}

	private string nextOpponentCostText;
	public string NextOpponentCostText {
		get { return nextOpponentCostText; }
		set {
			nextOpponentCostText = value;
			NotifyProperty("NextOpponentCostText", NextOpponentCostText);
		}
	}

	private bool isAnyPlayerAvailable;
	public bool IsAnyPlayerAvailable {
		get { return isAnyPlayerAvailable; }
		set {
			isAnyPlayerAvailable = value;
			NotifyProperty("IsAnyPlayerAvailable", IsAnyPlayerAvailable);
		}
	}

	private string noPlayersInfoText;
	public string NoPlayersInfoText {
		get { return noPlayersInfoText; }
		set {
			noPlayersInfoText = value;
			NotifyProperty("NoPlayersInfoText", NoPlayersInfoText);
		}
	}

	/// <summary>
	/// Holds an animation state name, either pulseAnimation or idleAnimation, which Update switches
	/// near the end of a lock.
	/// </summary>
	private string playerRefreshTimeAnimation;
	public string PlayerRefreshTimeAnimation {
		get { return playerRefreshTimeAnimation; }
		set {
			playerRefreshTimeAnimation = value;
			NotifyProperty("PlayerRefreshTimeAnimation", PlayerRefreshTimeAnimation);
		}
	}

	#endregion

	#region Matchmaking Management

	/// <summary>
	/// Set while a list request is pending and cleared by its success or fail handler; while set,
	/// PreShow and Update start no new list request.
	/// </summary>
	private bool isWaitingForMatchmakingCallback;
	/// <summary>
	/// These three fields are static, so the last list, the ids for a paid refresh and the locked
	/// opponent persist across instances and re-shows.
	/// </summary>
	private static List<MatchmakingDataShort> lastMatchmakingData;
	private static List<string> lastRefreshUserIds;
	private static MatchmakingData selectedEnemyMMD;

	/// <summary>
	/// MinValue makes the first PreShow always request a list; the reset method forces the next
	/// PreShow to refetch.
	/// </summary>
	private static DateTime lastRequestForMatchmakingList = DateTime.MinValue;
	public void ResetLastRequestForMatchmakingList () { lastRequestForMatchmakingList = DateTime.MinValue; }

	/// <summary>
	/// Refetches only when 300 s have passed since the last request: a request 200 s ago gives no
	/// new fetch, and the callback then runs only if a list already exists. During the tutorial the
	/// callback runs at once and a bot is locked instead of fetching a list.
	/// </summary>
	public void PreShow(Action callback = null) {
		NextOpponentCostText = string.Format("{0}{1}", User.LocalUser.GetMatchmakingLockPrice(), TMProSprites.GetSpriteString(TMProSprites.Gold));
		if (!isWaitingForMatchmakingCallback && (TimeManager.CurrentTime - lastRequestForMatchmakingList).TotalSeconds >= 300) {
			selectedEnemyMMD = null;
			Debug.Log("Sending request for new Matchmaking list.");
			lastRequestForMatchmakingList = TimeManager.CurrentTime;
			if (User.LocalUser.TutorialFinished) GetFreeMatchmakingData(callback);
			else {
				if (callback != null) callback();
				PersistentSingleton<BackendServices>.instance.LockPvpBotForTutorial(OnLockUserForMatchmakingSuccess, FloatingText.instance.ShowRequestFail);
			}
			IsAttackButtonEnabled = false;
		}
		else if (lastMatchmakingData != null && callback != null)
			callback();
	}

	/// <summary>
	/// Passes an empty id list and false, and runs the caller's callback before the success handler
	/// processes the data.
	/// </summary>
	private void GetFreeMatchmakingData(Action callback = null) {
		CloseChestInfoPopup();

		isWaitingForMatchmakingCallback = true;
		LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse);
		PersistentSingleton<BackendServices>.instance.FindUserMatchmakingList(10, new List<String>(), false,
			(data) => { if (callback != null) callback(); FindUserMatchmakingListSuccess(data); },
			FindUserMatchmakingListSuccessFail);

	}

	/// <summary>
	/// Differs from the free fetch by passing lastRefreshUserIds and true.
	/// </summary>
	private void GetPaidMatchmakingData(Action callback = null) {
		CloseChestInfoPopup();

		isWaitingForMatchmakingCallback = true;
		LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse);
		PersistentSingleton<BackendServices>.instance.FindUserMatchmakingList(10, lastRefreshUserIds, true,
			(data) => { if (callback != null) callback(); FindUserMatchmakingListSuccess(data); },
			FindUserMatchmakingListSuccessFail);
	}

	#endregion

	#region Overlays


	private int selectedArenaLevel = 1;

	#endregion

	public override void Show() {
		base.Show();
		FTUEEventDefenceDeck.TryTrigger();
	}

	#region OnClick

	/// <summary>
	/// Shows the throbber and passes true straight to OnCheckIfCanBeAttackedSuccess, which clears
	/// isWaitingForResponse and runs the chest and shield confirmations.
	/// </summary>
	public void OnAttackClicked() {
		isWaitingForResponse = true;
		LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse);
		OnCheckIfCanBeAttackedSuccess(true);
	}
	
	/// <summary>
	/// When the list is used up, setting nextEnemyRefreshTime to now lets Update fetch a new list
	/// once nextListRefreshTime passes. Otherwise a paid lock needs enough gold; with price 50 and
	/// gold 30 the missing-gold window is shown for 20.
	/// </summary>
	public void OnNextButtonClick() {
		if (isMMListCleared) {
			IsAnyPlayerAvailable = false;
			nextEnemyRefreshTime = Time.realtimeSinceStartup;
		}
		else if (User.LocalUser.Gold >= User.LocalUser.GetMatchmakingLockPrice())
			GetEnemyForMatchmaking(false);
		else
			Singleton<GUIBuild>.instance.paymentPopups.missingGoldWindow.Show(User.LocalUser.GetMatchmakingLockPrice() - User.LocalUser.Gold);
	}	

	#endregion

	protected override void Awake() {
		base.Awake();
		isWaitingForMatchmakingCallback = false;
	}

	/// <summary>
	/// Keeps the matching menus on the middle and front canvases active only while this menu is
	/// enabled.
	/// </summary>
	private void OnEnable() {
		Singleton<GUIBuild>.instance.middleCanvas.choosePlayerMenu.gameObject.SetActive(true);
		Singleton<GUIBuild>.instance.frontCanvas.choosePlayerMenu.gameObject.SetActive(true);
	}

	private void OnDisable() {
		Singleton<GUIBuild>.instance.middleCanvas.choosePlayerMenu.gameObject.SetActive(false);
		Singleton<GUIBuild>.instance.frontCanvas.choosePlayerMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// True only when protection ends more than five minutes from now; protection ending in three
	/// minutes gives false.
	/// </summary>
	private bool HasActiveShield() {
		DateTime? protectedTillTime = User.LocalUser.GetProtectedTillTime();
		if (((protectedTillTime != null) && protectedTillTime != null) && (protectedTillTime.Value > (DateTime.Now + TimeSpan.FromMinutes(5.0))))
			return true;
		return false;
	}

	private void OnShieldWarningAccepted() {
		OnCanAttackPlayer(selectedEnemyMMD);
		PersistentSingleton<GUICommon>.instance.shieldWarningPopup.Hide();
	}

	#region Backend Communication

	/// <summary>
	/// Resets the refresh ids and sets selectedPlayerIndex to -1 so the next lock starts from the
	/// first entry of the new list.
	/// </summary>
	private void FindUserMatchmakingListSuccess(List<MatchmakingDataShort> mmList) {
		isWaitingForMatchmakingCallback = false;
		lastMatchmakingData = mmList;
		lastRefreshUserIds = new List<string>();
		selectedPlayerIndex = -1;
		
		// Stamps the time on arrival as well, so PreShow's five-minute window counts from the
		// response.
		lastRequestForMatchmakingList = TimeManager.CurrentTime;
		
		if (lastMatchmakingData == null) {
			FloatingText.instance.Show("Server returned empty matchmaking list! Seems there are no players!", null);
			Debug.LogError("FindUserMatchmakingListSuccess returned null list!");
			IsAttackButtonEnabled = false;
			IsNextButtonEnabled = false;
			isMMListCleared = true;
			// Back-off grows with each empty list in a row: with 30 s base, the third empty list
			// waits 90 s.
			emptyMMListsInRow++;
			nextListRefreshTime = Time.realtimeSinceStartup + emptyListRefreshTime * emptyMMListsInRow;
		}
		else if (lastMatchmakingData.Count == 0) {
			FloatingText.instance.Show("Server returned empty matchmaking list! Seems there are no players!", null);
			Debug.Log("FindUserMatchmakingListSuccess returned empty list!");
			IsAttackButtonEnabled = false;
			IsNextButtonEnabled = false;
			IsAnyPlayerAvailable = false;
			isMMListCleared = true;
			emptyMMListsInRow++;
			nextListRefreshTime = Time.realtimeSinceStartup + emptyListRefreshTime * emptyMMListsInRow;
		}
		else {
			// These ids are what a paid list request sends back to the backend.
			foreach (MatchmakingDataShort mmd in lastMatchmakingData)
				lastRefreshUserIds.Add(mmd.UserId);
			GetEnemyForMatchmaking(true);
			IsAttackButtonEnabled = true;
			IsNextButtonEnabled = true;
			IsAnyPlayerAvailable = true;
			emptyMMListsInRow = 0;
			isMMListCleared = false;
		}
	}
	
	/// <summary>
	/// Index in lastMatchmakingData of the locked opponent; -1 means none, so locking starts at
	/// index 0.
	/// </summary>
	private int selectedPlayerIndex;

	#region Lock Next Player

	/// <summary>
	/// Both times use Time.realtimeSinceStartup: nextEnemyRefreshTime is when the current lock
	/// expires, nextListRefreshTime when the list may be refetched.
	/// </summary>
	private float nextEnemyRefreshTime;
	private float nextListRefreshTime;
	private bool isWaitingForLockPlayerResponse;
	private float minVelocityToSwipe = 1000.0f;
	private float minDrag = 50.0f;
	private float lockTime = 60.0f;
	/// <summary>
	/// Base back-off in seconds, multiplied by emptyMMListsInRow.
	/// </summary>
	private float emptyListRefreshTime = 30.0f;

	#endregion

	private int emptyMMListsInRow;
	/// <summary>
	/// Set when the candidates are used up, which makes Update and the Next button fetch a new list
	/// instead of locking.
	/// </summary>
	private bool isMMListCleared;

	private Vector2 dragStartPosition;
	private float dragStartTime;
	private bool isDragingPlayer;
	private IEnumerator refreshCanvasRendererGroupCoroutine;
	
	private bool isRefreshPlayerTimePulsing;

	private string pulseAnimation = "Pulse";
	private string idleAnimation = "Idle";

	/// <summary>
	/// Sends every candidate after the current index and lets the backend pick one to lock; the
	/// tutorial locks a bot instead. With no candidates left it hides the players and makes the
	/// list due for refetch.
	/// </summary>
	private void GetEnemyForMatchmaking(bool isFree) {
		CloseChestInfoPopup ();

		isWaitingForLockPlayerResponse = true;
		LoadingThrobber.instance.WaitFor(() => !isWaitingForLockPlayerResponse);
		
		List<String> userIDs = GetUsersIDsToLockRequest();
		if (userIDs.Count > 0) {
			if (User.LocalUser.TutorialFinished)
				PersistentSingleton<BackendServices>.instance.LockUserForMatchmaking(GetUsersIDsToLockRequest(), isFree, OnLockUserForMatchmakingSuccess, OnLockUserForMatchmakingFail);
			else
				PersistentSingleton<BackendServices>.instance.LockPvpBotForTutorial(OnLockUserForMatchmakingSuccess, OnLockUserForMatchmakingFail);
		}
		else {
			IsAnyPlayerAvailable = false;
			nextListRefreshTime = Time.realtimeSinceStartup;
		}

	}

	/// <summary>
	/// Wraps around at the end: with five entries, index 4 becomes -1 and all five ids are sent;
	/// index 1 sends entries 2 to 4. One or no id left marks the list as used up, so with three
	/// entries and index 1 only one id goes out.
	/// </summary>
	private List<string> GetUsersIDsToLockRequest() {
		if (lastMatchmakingData != null && lastMatchmakingData.Count - 1 == selectedPlayerIndex)
			selectedPlayerIndex = -1;
		List<string> users = new List<string>();
		if (lastMatchmakingData != null && lastMatchmakingData.Count > 0)
			for (int i = selectedPlayerIndex + 1; i < lastMatchmakingData.Count; i++)
				users.Add(lastMatchmakingData[i].UserId);

		if (users.Count <= 1)
			isMMListCleared = true;

		return users;
	}

	private void OnLockUserForMatchmakingFail() {
		isWaitingForLockPlayerResponse = false;
		FloatingText.instance.ShowRequestFail();
	}
	
	/// <summary>
	/// A null lock marks the list used up with back-off. Otherwise the opponent is stored, its
	/// index found by UserId (0 in the tutorial), and the lock expiry set from the game settings'
	/// matchmakingLockTime.
	/// </summary>
	private void OnLockUserForMatchmakingSuccess(MatchmakingData mmData) {
		isWaitingForLockPlayerResponse = false;
		if (mmData == null) {
			isMMListCleared = true;
			nextListRefreshTime = Time.realtimeSinceStartup + emptyListRefreshTime * emptyMMListsInRow;
		}
		else {
			selectedEnemyMMD = mmData;
			selectedPlayerIndex = User.LocalUser.TutorialFinished ? 
				lastMatchmakingData.IndexOf(obj => obj.UserId == selectedEnemyMMD.UserId) : 
				0;
			nextEnemyRefreshTime = Time.realtimeSinceStartup + PersistentSingleton<InitDataManager>.instance.GameSettings.matchmakingLockTime;
			UpdatePlayerPanelMMData(selectedEnemyMMD);
		}
	}

	/// <summary>
	/// Retries the list after 30 s, and moving the last request 270 s back lets PreShow refetch
	/// after 30 s too (300 - 270).
	/// </summary>
	private void FindUserMatchmakingListSuccessFail() {
		PopupWindow.Show(PopupCase.CantGetMatchMakingList, null, null, null);
		isWaitingForMatchmakingCallback = false;
		nextListRefreshTime = Time.realtimeSinceStartup + emptyListRefreshTime;
		lastRequestForMatchmakingList = TimeManager.CurrentTime.AddSeconds(-270);
	}

	#region CheckIfCanBeAttacked

	private bool isWaitingForResponse;
	/// <summary>
	/// With no chests, the no-chest popup shows first; its confirm then shows the shield warning if
	/// a shield is active, or attacks directly.
	/// </summary>
	private void OnCheckIfCanBeAttackedSuccess(bool canBeAttacked) {
		isWaitingForResponse = false;
		if (canBeAttacked)
		{
			if (selectedEnemyMMD.ChestCount == 0)
			{
				PersistentSingleton<GUICommon>.instance.targetHasNoChestPopup.ShowAndRegisterCallback(() => {
					if (HasActiveShield())
						PersistentSingleton<GUICommon>.instance.shieldWarningPopup.ShowAndRegisterCallback(OnShieldWarningAccepted);
					else
						OnCanAttackPlayer(selectedEnemyMMD);
					PersistentSingleton<GUICommon>.instance.targetHasNoChestPopup.Hide();
				});
			}
			else if (HasActiveShield())
				PersistentSingleton<GUICommon>.instance.shieldWarningPopup.ShowAndRegisterCallback(OnShieldWarningAccepted);
			else
				OnCanAttackPlayer(selectedEnemyMMD);
		}
		else
		{
			FloatingText.instance.Show(LocalizationService.Instance.Get("ATTACK_CANNOT_ATTACK_THAT_PLAYER"), Color.red);
		}
	}

	private void OnCheckIfCanBeAttackedFailed() {
		isWaitingForResponse = false;
		Debug.LogError("CheckIfCanBeAttacked failed! Target userName: " + selectedEnemyMMD.UserId);
		FloatingText.instance.Show(LocalizationService.Instance.Get("ATTACK_CANNOT_ATTACK_THAT_PLAYER"), Color.red);
	}

	/// <summary>
	/// The opponent data is set on ExitScene before Exit so the battle scene receives it; the
	/// campaign flags are cleared so no campaign mission reopens.
	/// </summary>
	private void OnCanAttackPlayer(MatchmakingData mmData) {
		GUIBuild.ExitScene.mmData = mmData;
		GUIBuild.ExitScene.Exit();
		GUIBuild.wasInCampaignMission = false;
		GUIBuild.campaignAutoOpenHandled = true;
	}

	private void UpdatePlayerPanelMMData(MatchmakingData mmData, bool refreshPanel = true) {
		playerInfo.UpdateWithNewMatchmakingData(mmData, refreshPanel);
	}

	#endregion

	#endregion

	/// <summary>
	/// Does nothing while any of the three waiting flags is set.
	/// </summary>
	private void Update() {
		if (!isWaitingForLockPlayerResponse && !isWaitingForResponse && !isWaitingForMatchmakingCallback) {
			// An empty or used-up list waits for the lock to expire and then for
			// nextListRefreshTime, showing the list countdown meanwhile.
			if ((lastMatchmakingData == null || lastMatchmakingData.Count == 0 || isMMListCleared) && nextEnemyRefreshTime <= Time.realtimeSinceStartup) {
				if (nextListRefreshTime <= Time.realtimeSinceStartup) {
					GetFreeMatchmakingData();
				}
				else {
					NoPlayersInfoText = string.Format(LocalizationService.Instance.Get("CHOOSE_PLAYER_EMPTY_LIST_INFO"),
						TimeFormatter.GetPrettyTimeFormat(nextListRefreshTime - Time.realtimeSinceStartup, 2));
				}
			}
			else if (nextEnemyRefreshTime <= Time.realtimeSinceStartup) {
				GetEnemyForMatchmaking(true);
			}
			else {
				NextRefreshTimeText = string.Format(
					LocalizationService.Instance.Get("PLAYER_INFO_NEXT_REFRESH_TIME"),
					TimeFormatter.GetPrettyTimeFormat((int)(nextEnemyRefreshTime - Time.realtimeSinceStartup), 99),
					2);

				// Pulses during the last 10 s: with expiry at 100 s and the time at 91 s it
				// pulses; the flag keeps the animation from being re-notified each frame.
				if (!isRefreshPlayerTimePulsing && Time.realtimeSinceStartup >= (nextEnemyRefreshTime - 10)) {
					PlayerRefreshTimeAnimation = pulseAnimation;
					isRefreshPlayerTimePulsing = true;
				}
				else if (isRefreshPlayerTimePulsing && Time.realtimeSinceStartup < (nextEnemyRefreshTime - 10)) {
					PlayerRefreshTimeAnimation = idleAnimation;
					isRefreshPlayerTimePulsing = false;
				}
			}
		}
	}

	/// <summary>
	/// Called before each backend request so the chest preview does not stay over the changing
	/// screen.
	/// </summary>
	private void CloseChestInfoPopup() {
		if (Singleton<GUIBuild>.instance.chestPreviewPopup.IsVisible)
			Singleton<GUIBuild>.instance.chestPreviewPopup.Hide();
	}

}
