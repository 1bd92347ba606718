/*
 * Runs a daily reward wheel menu. It builds one panel per daily reward and one per friend bonus
 * tier from init data, then fetches the player's daily state from the backend. The player can spin
 * with a free daily spin, a held ticket or a ticket bought on the spot. Each spin request returns
 * the new state and the won reward's name. PerformSpin then steps a glow through the panels in
 * three timed phases, highlights that reward and opens a popup that applies the new state when
 * closed, while a once-a-second coroutine counts down to the next free spin and refetches the
 * state when one becomes available.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Core.Enums;
using Core.InitData;
using Foundation;
using UIPro;
using System.Linq;

public class GUIBuildDailyRewardsMenu : GUIBuildViewModel
{
	/// <summary>
	/// Localization key shown as floating text when the chest window closes after a free spin.
	/// </summary>
	private const string COME_BACK_KEY = "FT_DAILY_REWARD_BACK_TOMORROW";

	public ProListHelper dailyRewardsPLH;
	public ProListHelper friendRewardsPLH;
	public GUIBuildDailyRewardsRewardPopup rewardPopup;

	/// <summary>
	/// For phases one and two, x is a duration in seconds and y a peak step rate in steps per
	/// second; for phase three, y is a tick count. Each curve is sampled over 0..1 of its phase and
	/// multiplies y.
	/// </summary>
	[Header("Spin animation")]
	public Vector2 spinAnimFirstStateTimeAndSpeed;
	public AnimationCurve spinAnimFirstStateCurve;
	public Vector2 spinAnimSecondStateTimeAndSpeed;
	public AnimationCurve spinAnimSecondStateCurve;
	public Vector2 spinAnimThirdStateTimeAndTicks;
	public AnimationCurve spinAnimThirdStateCurve;
	/// <summary>
	/// Divisor applied to step rates when few rewards are unlocked; 1 leaves speeds unchanged, see
	/// UpdateSpinAnimScaledDownParameters.
	/// </summary>
	public float spinAnimSpeedScaleDownToMinimum = 1.0f;
	private const int nextFreeSpinTimerUpdateDelay = 1;

	/// <summary>
	/// Chest statuses caught from GlobalResponse between a spin click and the start of its
	/// animation, then handed to the reward popup.
	/// </summary>
	private List<ChestStatus> chestStatuses = new List<ChestStatus>();
	private const int spinAnimStatesCount = 3;
	/// <summary>
	/// Copies of the inspector vectors with y divided by the current scale; they stay zero until
	/// the first daily state arrives.
	/// </summary>
	private Vector2 spinAnimFirstStateTimeAndSpeedScaledDown;
	private Vector2 spinAnimSecondStateTimeAndSpeedScaledDown;
	private Vector2 spinAnimThirdStateTimeAndTicksScaledDown;
	private ProList<GUIBuildDailyRewardsDailyRewardPanel> dailyRewardsList;
	private ProList<GUIBuildDailyRewardsFriendRewardInfoPanel> friendRewardsList;
	private DailyState dailyRewardState;
	/// <summary>
	/// Snapshot of experience, gold, gems and tickets taken before spending, passed to the reward
	/// popup.
	/// </summary>
	private User userBackup;
	private int currentSpinAnimState;
	private bool isGettingDailyRewardState;
	/// <summary>
	/// Null until the countdown coroutine first compares times; the spin click treats null as no
	/// free spin.
	/// </summary>
	private bool? haveFreeSpin;
	private bool isSpinning;
	/// <summary>
	/// While true, OnChestStatusChanged keeps the latest statuses it receives.
	/// </summary>
	private bool isGatheringChestStatuses;

	private Coroutine getDailyRewardStateInDelayCoroutine;
	private Coroutine updateNextFreeSpinTimerCoroutine;
	private DailySpinType lastSpinType;

	private string nextFreeSpin;
	/// <summary>
	/// Each setter pushes the new value through NotifyProperty under the property's own name so
	/// bound UI refreshes.
	/// </summary>
	public string NextFreeSpin
	{
		get { return nextFreeSpin; }
		set { nextFreeSpin = value; NotifyProperty("NextFreeSpin", NextFreeSpin); }
	}

	private string ticketsLeft;
	public string TicketsLeft
	{
		get { return ticketsLeft; }
		set { ticketsLeft = value; NotifyProperty("TicketsLeft", TicketsLeft); }
	}

	private string yourFriendsNumber;
	public string YourFriendsNumber
	{
		get { return yourFriendsNumber; }
		set { yourFriendsNumber = value; NotifyProperty("YourFriendsNumber", YourFriendsNumber); }
	}

	private bool isSpinButtonEnabled;
	public bool IsSpinButtonEnabled
	{
		get { return isSpinButtonEnabled; }
		set { isSpinButtonEnabled = value; NotifyProperty("IsSpinButtonEnabled", IsSpinButtonEnabled); }
	}

	private string spinButtonText;
	public string SpinButtonText
	{
		get { return spinButtonText; }
		set { spinButtonText = value; NotifyProperty("SpinButtonText", SpinButtonText); }
	}

	public DailyState DailyRewardState
	{
		get { return dailyRewardState; }
	}

	protected override void Awake()
	{
		base.Awake();
		Init();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		dailyRewardsList.Clear(true);
		dailyRewardsList.Dispose();
		friendRewardsList.Clear(true);
		friendRewardsList.Dispose();
		rewardPopup.Dispose();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalResponse.onChestStatusChanged += OnChestStatusChanged;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (updateNextFreeSpinTimerCoroutine != null)
		{
			StopCoroutine(updateNextFreeSpinTimerCoroutine);
		}

		GlobalResponse.onChestStatusChanged -= OnChestStatusChanged;
	}

	public override void Show()
	{
		base.Show();
		// The state is fetched here only once; later refreshes come from spins and the free spin
		// countdown.
		if (dailyRewardState == null)
		{
			GetDailyRewardState();
		}
	}

	public void Init()
	{
		dailyRewardsList = new ProList<GUIBuildDailyRewardsDailyRewardPanel>(dailyRewardsPLH);
		// Panels keep init data order, and spin indices, wrapping and availability all rely on
		// that order.
		foreach (DailyRewardsData drd in PersistentSingleton<InitDataManager>.instance.initData.dailyRewards)
		{
			GUIBuildDailyRewardsDailyRewardPanel reward = dailyRewardsList.AddNew();
			reward.Init(drd, this);
		}

		friendRewardsList = new ProList<GUIBuildDailyRewardsFriendRewardInfoPanel>(friendRewardsPLH);
		// Tiers keep init data order, which GetCurrentRewardMultiplier depends on.
		foreach (DailyRewardFreindsData drfd in PersistentSingleton<InitDataManager>.instance.initData.dailyRewardFriends)
		{
			GUIBuildDailyRewardsFriendRewardInfoPanel friendReward = friendRewardsList.AddNew();
			friendReward.Init(new GUIBuildDailyRewardsFriendRewardInfo{ multiplier = drfd.bonusMultiplier, friendsNumber = drfd.numberOfFriends });
		}
	}

	public override void UpdateView()
	{
		base.UpdateView();
		foreach (GUIBuildDailyRewardsDailyRewardPanel reward in dailyRewardsList)
		{
			reward.UpdateView();
		}

		foreach (GUIBuildDailyRewardsFriendRewardInfoPanel friendReward in friendRewardsList)
		{
			friendReward.UpdateView();
		}

		// Restarted on every refresh so the countdown uses the current state's last free spin
		// time.
		if (updateNextFreeSpinTimerCoroutine != null)
		{
			StopCoroutine(updateNextFreeSpinTimerCoroutine);
		}
		updateNextFreeSpinTimerCoroutine = StartCoroutine(UpdateNextFreeSpinTimer());

		// Until a state arrives the spin button stays off, so no spin can run with zero animation
		// parameters.
		if (dailyRewardState != null)
		{
			YourFriendsNumber = dailyRewardState.friendsCount.ToString();
			IsSpinButtonEnabled = true;
		}
		else
		{
			YourFriendsNumber = "???";
			IsSpinButtonEnabled = false;
		}

		UpdateSpinButtonText();
		UpdateTicketsLeftText();
	}

	public void OnSpinButtonClick()
	{
		// A fresh list per spin, so statuses from an earlier spin are never passed on.
		chestStatuses = new List<ChestStatus>();
		isGatheringChestStatuses = true;

		// Taken before any ticket is spent, so the backup holds pre-spin values.
		MakeUserBackup();

		// Try to use free ticket.
		if (haveFreeSpin.HasValue && haveFreeSpin.Value)
		{
			// Subscribed before the request; OnChestWindowClosed removes itself on the next hide.
			ChestAndHeroHall.instance.chestGroup.onHide += OnChestWindowClosed;

			IsSpinButtonEnabled = false;
			// Input stays blocked until the reward popup opens or the request fails.
			PersistentSingleton<InputManager>.instance.IsTotalBlock = true;
			PersistentSingleton<BackendServices>.instance.UseFreeTickets(
				(Pair<DailyState, string> pair) =>
				{
					lastSpinType = DailySpinType.Free;
					Spin(pair);
				},
				() =>
				{
					FailSpinNotify(true);
				}
			);
		}
		// Try to use paid ticket.
		else
		{
			if (User.LocalUser.DailyRewardsTickets > 0)
			{
				// User has ticket, let's spend it.
				UserPaidTicket();
			}
			else
			{
				// User does not have ticket - open gem shop and give him the opportunity to buy some!
				Singleton<GUIBuild>.instance.paymentPopups.shopConfirmationWindow.Show(
					Singleton<GUIBuild>.instance.Shop.GetGUIBuildShopItem(
						PersistentSingleton<ShopManager>.instance.shopItemsList.shopItemsByType[ShopItemType.Resource].Find(x => ((ShopItemResource)x).currency == CurrencyType.Tickets && ((ShopItemResource)x).value == 1)
					),
					() =>
					{
						// Runs only after the purchase is confirmed and then spends the bought
						// ticket like a held one.
						UserPaidTicket();
					}
				);
			}
		}
	}

	private void UserPaidTicket()
	{
		ChestAndHeroHall.instance.chestGroup.onHide += OnChestWindowClosed;

		IsSpinButtonEnabled = false;
		PersistentSingleton<InputManager>.instance.IsTotalBlock = true;
		// Captured before the request so the label can show one less right away, floored at zero;
		// e.g. 3 tickets show 2.
		var tickets = User.LocalUser.DailyRewardsTickets;
		PersistentSingleton<BackendServices>.instance.UsePaidTickets(1,
			(Pair<DailyState, string> pair) =>
			{
				lastSpinType = DailySpinType.Paid;
				tickets--;
				UpdateTicketsLeftText(tickets < 0 ? 0 : tickets);
				Spin(pair);
			},
			() =>
			{
				FailSpinNotify(false);
			}
		);
	}

	public void OnInviteButtonClick()
	{
		if (PersistentSingleton<FriendsManager>.instance.FBLoggedIn)
		{
			PersistentSingleton<FriendsManager>.instance.FBSendInvites();
		}
		else
		{
			// Selects the invite tab before switching menus so the friends menu opens on it.
			Singleton<GUIBuild>.instance.FriendsMenu.ShowCategoryTab(FriendsCategoryType.InviteFriends);
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.FriendsMenu);
		}
	}

	private void OnChestStatusChanged(List<ChestStatus> newChestStatuses)
	{
		// Ignores updates outside the window between a spin click and the start of its animation.
		if (!isGatheringChestStatuses)
		{
			return;
		}
		
		chestStatuses = newChestStatuses;
	}

	private void Spin(Pair<DailyState, string> dailyRewardStateAndRewardNamePair)
	{
		// Keeps a second success callback from starting an overlapping animation.
		if (isSpinning)
		{
			return;
		}
		
		isSpinning = true;
		StartCoroutine(PerformSpin(dailyRewardStateAndRewardNamePair));
	}
	
	private IEnumerator PerformSpin(Pair<DailyState, string> dailyRewardStateAndRewardNamePair)
	{
		// The gathering flag is cleared only after this wait, so chest updates raised later in the
		// same frame are still kept.
		yield return new WaitForEndOfFrame();
		
		isGatheringChestStatuses = false;
		
		// The glow always starts on the first panel.
		int selectedRewardIx = 0;
		dailyRewardsList[selectedRewardIx].IsGlowOn = true;
		currentSpinAnimState = 1;
		
		// For each spin anim state (starting speed, max speed, ending speed) ...
		while (currentSpinAnimState <= spinAnimStatesCount)
		{
			// If second state selects reward which was selected by the server.
			int rewardIxToStopAtTheEndOfSecondState = -1;
			// If third state ends at the same time current item should be moved to the next one.
			int lastTicksLeftOnThirdState = (int)spinAnimThirdStateTimeAndTicksScaledDown.y;
			
			// Phase two hands off at the won index minus the phase three tick count, wrapped
			// within the available rewards. E.g. won index 1, 4 ticks and 5 available give 1-4 =
			// -3, then 5-|-3 % 5| = 2, then 3 after the increment. Won index 6 with 4 ticks simply
			// gives 2.
			if (currentSpinAnimState == 2)
			{
				for (int ix = 0; ix < dailyRewardsList.Count; ix++)
				{
					if (dailyRewardsList[ix].Model.rewardName == dailyRewardStateAndRewardNamePair.val2)
					{
						rewardIxToStopAtTheEndOfSecondState = ix;
						break;
					}
				}
				
				rewardIxToStopAtTheEndOfSecondState -= (int)spinAnimThirdStateTimeAndTicksScaledDown.y;
				int currentAvaialbleRewardsCount = GetAvailableRewardsCount();
				
				if (rewardIxToStopAtTheEndOfSecondState < 0)
				{
					rewardIxToStopAtTheEndOfSecondState = currentAvaialbleRewardsCount - Mathf.Abs(rewardIxToStopAtTheEndOfSecondState % currentAvaialbleRewardsCount);
					rewardIxToStopAtTheEndOfSecondState = rewardIxToStopAtTheEndOfSecondState > currentAvaialbleRewardsCount - 1 ? rewardIxToStopAtTheEndOfSecondState - currentAvaialbleRewardsCount : rewardIxToStopAtTheEndOfSecondState;

					rewardIxToStopAtTheEndOfSecondState++;
					rewardIxToStopAtTheEndOfSecondState = rewardIxToStopAtTheEndOfSecondState > currentAvaialbleRewardsCount - 1 ? 0 : rewardIxToStopAtTheEndOfSecondState;
				}
				
				// A final clamp keeps the hand-off index within 0 to available-1.
				rewardIxToStopAtTheEndOfSecondState = rewardIxToStopAtTheEndOfSecondState < 0 ? 0 : rewardIxToStopAtTheEndOfSecondState;
				rewardIxToStopAtTheEndOfSecondState = rewardIxToStopAtTheEndOfSecondState > currentAvaialbleRewardsCount - 1 ? currentAvaialbleRewardsCount - 1 : rewardIxToStopAtTheEndOfSecondState;
			}
			
			float stateStartTime = Time.time;
			float stateEndTime = stateStartTime + GetProperSpinAnimTimeAndSpeed(currentSpinAnimState).x;
			
			// Phases one and three end on time alone. Phase two runs at least its time and then
			// keeps stepping until the glow reaches the hand-off index.
			while (currentSpinAnimState != 2 && Time.time < stateEndTime || currentSpinAnimState == 2 && (Time.time < stateEndTime || selectedRewardIx != rewardIxToStopAtTheEndOfSecondState))
			{
				// Phase three counts ticks down: ceil(curve × ticks) is sampled each frame and the
				// glow advances once whenever it falls below the last value, so a drop of several
				// ticks in one frame still moves only one panel.
				if (currentSpinAnimState == 3)
				{
					float evaluatedValue = GetProperSpinAnimCurve(currentSpinAnimState).Evaluate((Time.time - stateStartTime) / (stateEndTime - stateStartTime));
					int evaluatedValueWithVector = Mathf.CeilToInt(evaluatedValue * GetProperSpinAnimTimeAndSpeed(currentSpinAnimState).y);
					
					if (evaluatedValueWithVector < lastTicksLeftOnThirdState)
					{
						selectedRewardIx = SelectNextReward(selectedRewardIx);
						lastTicksLeftOnThirdState = evaluatedValueWithVector;
					}
					
					yield return null;
				}
				else
				{
					// Curve × y gives steps per second, and the wait is its inverse capped at 3 s;
					// e.g. 0.5 × 20 = 10 steps/s waits 0.1 s. A zero rate waits one frame.
					float evaluatedValue = GetProperSpinAnimCurve(currentSpinAnimState).Evaluate((Time.time - stateStartTime) / (stateEndTime - stateStartTime));
					float evaluatedValueWithVector = evaluatedValue * GetProperSpinAnimTimeAndSpeed(currentSpinAnimState).y;
					
					float yieldSec = evaluatedValueWithVector != 0.0f ? 1.0f / evaluatedValueWithVector : 0.0f;
					yieldSec = yieldSec > 3 ? 3 : yieldSec;
					yield return yieldSec == 0.0f ? null : new WaitForSeconds(yieldSec);
					
					selectedRewardIx = SelectNextReward(selectedRewardIx);
				}
			}
			
			currentSpinAnimState++;
		}
		
		// Wherever the animation stopped, the glow moves to the panel matching the server's reward
		// name.
		dailyRewardsList[selectedRewardIx].IsGlowOn = false;

		for (int ix = 0; ix < dailyRewardsList.Count; ix++)
		{
			if (dailyRewardsList[ix].Model.rewardName == dailyRewardStateAndRewardNamePair.val2)
			{
				selectedRewardIx = ix;
				break;
			}
		}
		
		dailyRewardsList[selectedRewardIx].IsGlowOn = true;
		
		// Blinks.
		{
			// A 0.25 s pause, then three 0.1 s off/on cycles ending lit.
			yield return new WaitForSeconds(0.25f);
			for (int i = 0; i < 3; i++)
			{
				dailyRewardsList[selectedRewardIx].IsGlowOn = false;
				yield return new WaitForSeconds(0.1f);
				dailyRewardsList[selectedRewardIx].IsGlowOn = true;
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		yield return new WaitForSeconds(0.4f);
		
		// Cleared before the popup opens so a deferred state fetch can proceed.
		isSpinning = false;
		currentSpinAnimState = 0;
		
		dailyRewardsList[selectedRewardIx].IsGlowOn = false;
		
		OpenRewardPopup(dailyRewardStateAndRewardNamePair);
	}

	/// <summary>
	/// Phases are numbered from 1 and return the scaled copies, not the inspector values.
	/// </summary>
	private Vector2 GetProperSpinAnimTimeAndSpeed(int animState)
	{
		switch (animState)
		{
			case 1:
				return spinAnimFirstStateTimeAndSpeedScaledDown;
			case 2:
				return spinAnimSecondStateTimeAndSpeedScaledDown;
			case 3:
				return spinAnimThirdStateTimeAndTicksScaledDown;

			default:
				return Vector2.zero;
		}
	}

	private AnimationCurve GetProperSpinAnimCurve(int animState)
	{
		switch (animState)
		{
			case 1:
				return spinAnimFirstStateCurve;
			case 2:
				return spinAnimSecondStateCurve;
			case 3:
				return spinAnimThirdStateCurve;
		}
		
		return null;
	}

	/// <summary>
	/// Turns off the current glow and steps forward, wrapping to 0 and skipping panels whose
	/// IsEnabled is false, then lights the result. After three passes without an enabled panel it
	/// logs an error and stops on the last visited panel.
	/// </summary>
	private int SelectNextReward(int selectedRewardIx)
	{
		dailyRewardsList[selectedRewardIx].IsGlowOn = false;
		int maxTries = dailyRewardsList.Count * 3;
		int tries = 0;

		do
		{
			selectedRewardIx++;
			selectedRewardIx = selectedRewardIx >= dailyRewardsList.Count ? 0 : selectedRewardIx;

			if (tries >= maxTries)
			{
				Debug.LogError("GUIBuildDailyRewardsMenu - dailyRewardsList do not have any enabled reward!");
				break;
			}

			tries++;
		} while (!dailyRewardsList[selectedRewardIx].IsEnabled);
		dailyRewardsList[selectedRewardIx].IsGlowOn = true;
		
		return selectedRewardIx;
	}

	private void OpenRewardPopup(Pair<DailyState, string> dailyRewardStateAndRewardNamePair)
	{
		GUIBuildDailyRewardsReward drr = new GUIBuildDailyRewardsReward();
		// Enumerable.First throws InvalidOperationException if no panel carries the reward name.
		drr.dailyRewardsData = dailyRewardsList.First(reward => reward.Model.rewardName == dailyRewardStateAndRewardNamePair.val2).Model;
		drr.chestStatuses = chestStatuses;
		drr.userBackup = userBackup;
		// The spin's new state is applied only when the popup closes, so the menu shows the
		// pre-spin state until then.
		drr.onCloseCallback = () =>
		{
			UpdateWithNewDailyRewardState(dailyRewardStateAndRewardNamePair.val1);
		};
		// Taken from the pre-spin state's friend count.
		drr.multiplier = GetCurrentRewardMultiplier();
		
		rewardPopup.Init(drr, this);
		rewardPopup.Show();

		PersistentSingleton<InputManager>.instance.IsTotalBlock = false;
	}

	private void FailSpinNotify(bool isFreeSpin)
	{
		isGatheringChestStatuses = false;
		// Re-enables the button and input so the player can try again.
		IsSpinButtonEnabled = true;
		PersistentSingleton<InputManager>.instance.IsTotalBlock = false;
		Debug.LogError("Daily rewards " + (isFreeSpin ? "FREE" : "TICKET") + " spin failed.");
		FloatingText.instance.Show(LocalizationService.Instance.Get("DAILY_REWARDS_SPIN_FAILED"), Color.red);
	}

	private IEnumerator UpdateNextFreeSpinTimer()
	{
		WaitForSeconds wait = new WaitForSeconds(nextFreeSpinTimerUpdateDelay);

		// Shows a placeholder each second until a state arrives; a new state also restarts this
		// coroutine through UpdateView.
		while (dailyRewardState == null)
		{
			NextFreeSpin = string.Format(LocalizationService.Instance.Get("DAILY_REWARDS_NEXT_SPIN"), "???");
			yield return wait;
		}

		// The next free spin is the reset time of day on the last free spin's UTC date, moved a
		// day on if the spin came after it. E.g. with a 10:00 reset, a 12:00 spin gives 10:00 the
		// next day, and an 08:00 spin gives 10:00 the same day.
		DateTime lastFreeSpinTime = dailyRewardState.lastFreeSpin.ToUniversalTime();
		TimeSpan freeSpinReset = PersistentSingleton<InitDataManager>.instance.GameSettings.DailyRewardResetTime;
		DateTime nextFreeSpinTime = new DateTime(lastFreeSpinTime.Year, lastFreeSpinTime.Month, lastFreeSpinTime.Day, freeSpinReset.Hours, freeSpinReset.Minutes, freeSpinReset.Seconds);

		if (lastFreeSpinTime > nextFreeSpinTime)
		{
			nextFreeSpinTime = nextFreeSpinTime.AddDays(1);
		}

		while (true)
		{
			// Whole seconds left; zero or less means a free spin is available.
			int timeDiff = (int)(nextFreeSpinTime - TimeManager.CurrentTime.ToUniversalTime()).TotalSeconds;

			bool? previousHaveFreeSpin = haveFreeSpin;
			haveFreeSpin = (timeDiff <= 0);

			NextFreeSpin = haveFreeSpin.Value ? LocalizationService.Instance.Get("DAILY_REWARDS_FREE_SPIN_AVAILABLE") : string.Format(LocalizationService.Instance.Get("DAILY_REWARDS_NEXT_SPIN"), TimeFormatter.GetPrettyTimeFormat(timeDiff, 99));
			UpdateSpinButtonText();

			// Refetches only on a change from false to true, not on the first tick.
			if (previousHaveFreeSpin != null && previousHaveFreeSpin.Value == false && haveFreeSpin.Value == true)
			{
				GetDailyRewardState();
			}

			yield return wait;
		}
	}

	private void GetDailyRewardState()
	{
		// One request at a time; calls made while one is in flight are dropped.
		if (isGettingDailyRewardState)
		{
			return;
		}

		// During a spin the fetch waits until the animation ends; a newer call replaces the
		// waiting coroutine.
		if (isSpinning)
		{
			if (getDailyRewardStateInDelayCoroutine != null)
			{
				StopCoroutine(getDailyRewardStateInDelayCoroutine);
			}

			getDailyRewardStateInDelayCoroutine = StartCoroutine(GetDailyRewardStateInDelay());
			return;
		}

		PerformGetDailyRewardState();
	}

	private IEnumerator GetDailyRewardStateInDelay()
	{
		while (isSpinning)
		{
			yield return null;
		}

		PerformGetDailyRewardState();
	}

	private void PerformGetDailyRewardState()
	{
		// Checked again because a deferred call may resume after another request has started.
		if (isGettingDailyRewardState)
		{
			return;
		}

		isGettingDailyRewardState = true;
		PersistentSingleton<BackendServices>.instance.GetDailyRewardsState((DailyState newDailyState) =>
		{
			isGettingDailyRewardState = false;
			UpdateWithNewDailyRewardState(newDailyState);
		},
		() =>
		{
			// On failure only the flag is cleared, and the previous state stays.
			isGettingDailyRewardState = false;
		}
		);
	}

	private void UpdateWithNewDailyRewardState(DailyState newDailyRewardState)
	{
		// Stored first because UpdateSpinAnimScaledDownParameters and UpdateView read this state.
		dailyRewardState = newDailyRewardState;

		User.LocalUser.DailyRewardsLastFreeSpin = newDailyRewardState.lastFreeSpin;
		User.LocalUser.DailyRewardsLastPaidSpin = newDailyRewardState.lastPaidSpin;
		
		UpdateSpinAnimScaledDownParameters();
		UpdateView();
	}

	private void UpdateSpinButtonText()
	{
		if (dailyRewardState != null)
		{
			if (haveFreeSpin != null && haveFreeSpin.Value == true)
			{
				SpinButtonText = LocalizationService.Instance.Get("DAILY_REWARDS_FREE_SPIN");
			}
			else
			{
				SpinButtonText = LocalizationService.Instance.Get("DAILY_REWARDS_SPIN");
			}
		}
		else
		{
			SpinButtonText = LocalizationService.Instance.Get("DAILY_REWARDS_SPIN");
		}
	}

	private void UpdateTicketsLeftText(int? customTicketValue = null)
	{
		// Uses the given value when set, else the user's current ticket count, followed by the
		// ticket icon sprite.
		TicketsLeft = string.Format(LocalizationService.Instance.Get("DAILY_REWARDS_TICKETS_LEFT"), (customTicketValue == null ? User.LocalUser.DailyRewardsTickets : customTicketValue)) + TMProSprites.GetSpriteString(TMProSprites.IconTicket);
	}
	
	private int GetCurrentRewardMultiplier()
	{
		// Keeps the last tier whose friend threshold is met, so tiers must be in ascending order.
		// E.g. tiers 3→×2 and 5→×3 give 2 with 4 friends, and 1 with no friends.
		int currentMultiplier = 1;
		for (int i = 0; i < friendRewardsList.Count; i++)
		{
			if (dailyRewardState.friendsCount >= friendRewardsList[i].Model.friendsNumber)
			{
				currentMultiplier = friendRewardsList[i].Model.multiplier;
			}
		}

		return currentMultiplier;
	}

	private int GetAvailableRewardsCount()
	{
		// Counts rewards whose day number is at or below the state's day; dailyRewardState must
		// not be null.
		int availableRewardsCount = 0;
		foreach (GUIBuildDailyRewardsDailyRewardPanel reward in dailyRewardsList)
		{
			if (dailyRewardState.day >= reward.Model.dayNumber)
			{
				availableRewardsCount++;
			}
		}

		return availableRewardsCount;
	}

	private void UpdateSpinAnimScaledDownParameters()
	{
		// spinAnimSpeedScaleDownToMinimum defines the slowest speed, and works like this:
		// - lenear scale from 1.0f (default speed) to spinAnimSpeedScaleDownToMinimum (lowest c/s)

		float currentSpinAnimSpeedDeltaScale = 1.0f + (spinAnimSpeedScaleDownToMinimum - 1.0f) * (1.0f - Mathf.Clamp01((float)GetAvailableRewardsCount() / (float)dailyRewardsList.Count));
		
		// The scale grows linearly from 1 with every reward available to
		// spinAnimSpeedScaleDownToMinimum with none. E.g. a minimum of 2 with 5 of 10 available
		// gives 1.5, so a rate of 30 becomes 20. Durations stay unscaled.
		spinAnimFirstStateTimeAndSpeedScaledDown = new Vector2(spinAnimFirstStateTimeAndSpeed.x, spinAnimFirstStateTimeAndSpeed.y / currentSpinAnimSpeedDeltaScale);
		spinAnimSecondStateTimeAndSpeedScaledDown = new Vector2(spinAnimSecondStateTimeAndSpeed.x, spinAnimSecondStateTimeAndSpeed.y / currentSpinAnimSpeedDeltaScale);
		spinAnimThirdStateTimeAndTicksScaledDown = new Vector2(spinAnimThirdStateTimeAndTicks.x, spinAnimThirdStateTimeAndTicks.y / currentSpinAnimSpeedDeltaScale);
	}

	private void MakeUserBackup()
	{
		// Copies only experience, gold, gems and tickets.
		userBackup = new User();
		userBackup.Experience = User.LocalUser.Experience;
		userBackup.Gold = User.LocalUser.Gold;
		userBackup.Gems = User.LocalUser.Gems;
		userBackup.DailyRewardsTickets = User.LocalUser.DailyRewardsTickets;
	}

	private void OnChestWindowClosed()
	{
		if (lastSpinType == DailySpinType.Free)
		{
			FloatingText.instance.Show(LocalizationService.Instance.Get(COME_BACK_KEY));
		}

		// Unsubscribes itself, so each spin's subscription fires once.
		ChestAndHeroHall.instance.chestGroup.onHide -= OnChestWindowClosed;
	}
}
