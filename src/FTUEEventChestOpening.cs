/*
 * Runs a first-time-user tutorial that walks the player through opening the free chest, in two
 * parts: a static gate decides whether the event may fire, and a coroutine plays the scripted
 * steps. CheckTriggerConditions combines manager readiness, the base view's chest and worker data,
 * UI state and player progress, and TryTrigger asks FTUEEventsManager to start the event only when
 * that check passes. Run records the chest slots, alternates tutor dialogs with forced button
 * taps, and blocks input, building, dragon pickup and chest colliders until the player taps Open.
 * ResetToDefault puts the free chest, build mode, dragon pickup and colliders back.
 */
using System.Linq;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Tutorial2;
using Tutorial2 = Assets.Scripts.Utilities.Tutorial2;

public class FTUEEventChestOpening : FTUEEvent {
	/// <summary>
	/// Holds the free slot at index 0, followed by every other slot. Run fills it, so
	/// ToggleCollidersInChests returns early when it is still null or empty.
	/// </summary>
	UserChestSlot[] allChestSlots;

	public FTUEEventChestOpening() : base(Core.Enums.FTUEEventType.ChestOpening) { }

	/// <summary>
	/// Uses the default flags, so the loading screen, the popups and pending promotions all count
	/// against triggering.
	/// </summary>
	public static void TryTrigger() {
		if (CheckTriggerConditions())
			PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(Core.Enums.FTUEEventType.ChestOpening);
	}
	/// <summary>
	/// Returns true only when every flag combined at the end holds. The three optional parameters
	/// let a caller skip the loading-screen check, the popup and level-up window checks, and the
	/// promotion check. The early returns cover missing managers and empty chest or worker lists,
	/// so later code can dereference CurrentBaseView.
	/// </summary>
	public static bool CheckTriggerConditions(bool ignoreLoadingScreenFlag = false, bool ignorePopups = false, bool ignorePromotions = false) {
		if (PersistentSingleton<FTUEEventsManager>.instance == null || !PersistentSingleton<FTUEEventsManager>.instance.IsInit)
			return false;

		if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(Core.Enums.FTUEEventType.ChestOpening, true))
			return false;

		if (PersistentSingleton<UserChestGameplayManager>.instance == null || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView == null || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.IsNullOrEmpty() || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Workers.IsNullOrEmpty())
			return false;

		// Takes the first chest whose slot is marked free. When there is none this is null, which
		// makes the three free-chest flags below false.
		UserChestView freeChest = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.FirstOrDefault(chest => chest.UserChestSlot.freeChestSlot);

		bool isBuildInstance = Singleton<GUIBuild>.instance != null;
		// The game must be set up as Defend against TestPvE, and the ChestAndHeroHall chest group
		// must be neither visible nor waiting to open a chest.
		bool isGameStarted = DestroyableSingleton<Core.GameplayManager>.instance != null && DestroyableSingleton<Core.GameplayManager>.instance.GameSetup != null && DestroyableSingleton<Core.GameplayManager>.instance.GameSetup.gameMode == Core.Enums.GameMode.Defend && DestroyableSingleton<Core.GameplayManager>.instance.GameSetup.enemyMode == Core.Enums.EnemyMode.TestPvE &&
						PersistentSingleton<GUICommon>.instance != null && DestroyableSingleton<ChestAndHeroHall>.instance != null && !DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsVisible && !DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsWaitingToOpenChest;
		// Either condition is enough. For example, a stage of 100 counts as finished even when
		// TutorialFinished is false.
		bool isTutorialFinished = User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage >= 100;
		bool isPopupQueueEmpty = ignorePopups || (PersistentSingleton<PopupManager>.instance.IsQueueEmpty && PersistentSingleton<PopupManager>.instance.FirstInQueue == null);
		// Unless popups are ignored, this also needs GUIBuild to exist, because it reads the
		// level-up window through GUIBuild.
		bool isLevelUpWindowNotVisible = ignorePopups || (Singleton<GUIBuild>.instance != null && !Singleton<GUIBuild>.instance.levelUpWindow.IsVisible);
		bool isLevelUpWindowNotInPopupQueue = ignorePopups || !PersistentSingleton<PopupManager>.instance.IsInQueue(typeof(GUIBuildLevelUpWindow));
		bool isBuildMainMenu = isBuildInstance && Singleton<GUIBuild>.instance.MainMenuController.IsInMainMenu;
		bool isLoadingScreenHidden = ignoreLoadingScreenFlag || (LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible);
		// Passes when promotions are ignored, when there is no ShopManager, or when the
		// ShopManager is not awaiting a start-promotion response.
		bool isPromotionsChoiceAllowed = ignorePromotions || !PersistentSingleton<ShopManager>.instance || (PersistentSingleton<ShopManager>.instance && !PersistentSingleton<ShopManager>.instance.IsWaitingForStartPromotionResponse);

		bool isUserFreeChestSlotExists = freeChest != null;
		bool isUserFreeChestSlotNotOccupied = isUserFreeChestSlotExists && freeChest.CurrentWorker == null;
		// The first idle worker is converted to bool, so this is true only when at least one
		// worker is not working.
		bool isWorkerAvailable = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Workers.FirstOrDefault(worker => !worker.IsWorking);
		// For example, campaign stage 3 fails this check and stage 4 passes.
		bool isUserLevelRequirementMet = User.LocalUser.CampaignStage >= 4;
		// The tutorial is offered only while the free chest is still locked.
		bool isUserFreeChestLocked = isUserFreeChestSlotExists && !freeChest.IsUnlocked;

		return isBuildInstance && isGameStarted && isTutorialFinished && isPopupQueueEmpty && isLevelUpWindowNotVisible && isLevelUpWindowNotInPopupQueue && isBuildMainMenu && isLoadingScreenHidden && isPromotionsChoiceAllowed && isUserFreeChestSlotExists && isUserFreeChestSlotNotOccupied && isWorkerAvailable && isUserLevelRequirementMet && isUserFreeChestLocked;
	}

	public static void TryHideUserFreeChest() {
		TryToggleFreeChestVisibility(false);
	}
	public static void TryShowUserFreeChest() {
		TryToggleFreeChestVisibility(true);
	}

	/// <summary>
	/// Plays four stages: tap Chests and hear the treasury explained, claim the chest from a popup,
	/// open it by tapping the free chest and then Open, and hear how to speed up opening. Each
	/// tutor dialog and forced tap is followed by ResetWrongInputsCount. Every wait polls once per
	/// frame.
	/// </summary>
	protected override System.Collections.IEnumerator Run() {
		#region Stage 1 - Pinpoint and explain treasury, claim chest button popup
		// Runs the base event's coroutine before this tutorial's own steps.
		yield return(base.Run());

		UserChestSlot freeChestSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlot(slot => slot.freeChestSlot);
		UserChestSlot[] notFreeChestSlots = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlots(slot => !slot.freeChestSlot);
		// The array is one longer than the non-free slots so the free slot fits at index 0. For
		// example, 3 other slots give a length of 4.
		allChestSlots = new UserChestSlot[1 + notFreeChestSlots.Length];
		allChestSlots[0] = freeChestSlot;
		notFreeChestSlots.CopyTo(allChestSlots, 1);

		// Switches the raycast-block and visibility blend on for the intro. Later SetBlend calls
		// pass false as the first argument.
		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run(null);

		// TUT: Tutor intro
		var tutorSaysIntro = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_TAP_ON_CHESTS_BUTTON", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		// With no click and no wait for the end of the text, the tutorial goes straight on to the
		// Chests tap prompt.
		tutorSaysIntro.requestClickToProcess = false;
		tutorSaysIntro.waitForEndOfText = false;
		tutorSaysIntro.isTutorialArrowVisible = false;
		tutorSaysIntro.animationState = Tutor3DAnimation.Info;
		// These replace the positions passed to the constructor: BottomLeft becomes BottomRight
		// and MiddleLeft becomes TopLeft. The later dialogs keep MiddleLeft.
		tutorSaysIntro.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysIntro.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.TopLeft;
		tutorSaysIntro.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.BotRightSide;
		yield return tutorSaysIntro.Run(null);

		// TUT: Player needs to tap on 'Chests' button
		yield return new Tutorial2.PlayerTapOnStaticButton("Chests", "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/Chests", Tutorial2.GUIPointer.CircleAtTarget()).Run();
		ResetWrongInputsCount();

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true, true).Run(null);

		var tutorSaysExplain1 = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_EXPLAIN_TREASURY", Tutor3DAnimation.Idle, Tutorial2.TutorPositionSet.BottomLeft, Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysExplain1.requestClickToProcess = true;
		tutorSaysExplain1.animationState = Tutor3DAnimation.CheckItOut;
		tutorSaysExplain1.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysExplain1.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysExplain1.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysExplain1.Run();
		ResetWrongInputsCount();

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run(null);
		// Turns off every chest slot collider so taps on world chests do nothing during the
		// explanations. They are turned back on after the Open tap and in ResetToDefault.
		ToggleCollidersInChests(false);

		// These three locks stay set until the Open tap; UI interaction is cleared and set again
		// between stages so only the intended target can be used. ResetToDefault restores build
		// mode and dragon pickup but does not touch ignoreAnyInteraction.
		UIPro.InteractableElement.ignoreAnyInteraction = true;
		PersistentSingleton<DragonManager>.instance.CanPickUp = false;
		DestroyableSingleton<Core.BuildManager>.instance.IsBuildModeBlockedByTutorial = true;
		// Starts CheckForAnyPopup on the manager, which outlives this event, and keeps the handle
		// so it can be stopped after the Open tap.
		checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

		// TUT: Tutor explains chest treasury
		var tutorSaysExplain2 = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_EXPLAIN_TREASURY_TOP", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysExplain2.requestClickToProcess = true;
		tutorSaysExplain2.animationState = Tutor3DAnimation.Info;
		tutorSaysExplain2.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysExplain2.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysExplain2.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysExplain2.Run();
		ResetWrongInputsCount();

		var tutorSaysExplain3 = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_EXPLAIN_TREASURY_SIDE", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysExplain3.requestClickToProcess = true;
		tutorSaysExplain3.animationState = Tutor3DAnimation.Contempt;
		tutorSaysExplain3.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysExplain3.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysExplain3.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysExplain3.Run();
		ResetWrongInputsCount();

		var tutorSaysExplain4 = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_RECEIVE_CHEST", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysExplain4.requestClickToProcess = true;
		tutorSaysExplain4.animationState = Tutor3DAnimation.CheckItOut;
		tutorSaysExplain4.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysExplain4.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysExplain4.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysExplain4.Run();
		ResetWrongInputsCount();

		// TUT: Hide tutor
		yield return new TutorDisappear().Run(null);

		// Turns interaction back on so the claim popup can be tapped.
		UIPro.InteractableElement.ignoreAnyInteraction = false;
		Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.Show();


		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run(null);

		// Waits until the claim popup reports visible before the free chest is shown and the Claim
		// tap is required.
		while (!Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.IsVisible)
			yield return null;

		TryShowUserFreeChest();
		#endregion

		#region Stage 2 - Pinpoint and explain claim chest button, after tapping on the 'Claim' button, reveal free chest
		// TUT: Player needs to tap on 'Claim' button
		yield return new Tutorial2.PlayerTapOnStaticButton("ClaimButton", "GUIBuild/FrontCanvas/FTUEChestOpeningClaimChestPopup/Panel/ClaimButton", Tutorial2.GUIPointer.CircleAtTarget()).Run();
		ResetWrongInputsCount();

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run(null);

		// Blocks UI interaction again, so after the dialog the free chest in the world is the only
		// way forward.
		UIPro.InteractableElement.ignoreAnyInteraction = true;

		var tutorSaysChest = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_ASSIGN_WORKER", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysChest.requestClickToProcess = false;
		tutorSaysChest.waitForEndOfText = false;
		tutorSaysChest.isTutorialArrowVisible = false;
		tutorSaysChest.animationState = Tutor3DAnimation.Contempt;
		tutorSaysChest.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysChest.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysChest.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysChest.Run();

		// Only the free slot's collider is turned on here, so tapping that chest is what opens
		// ChestOpenWindow. The loop below waits for that.
		freeChestSlot.collider.SetActive(true);

		while (!Singleton<GUIBuild>.instance.ChestOpenWindow.IsVisible)
			yield return null;
		#endregion

		#region Stage 3 - Instruct user to tap on 'Open' button in Chest Opening window
		ResetWrongInputsCount();
		yield return new TutorDisappear().Run(null);

		// Turns UI interaction back on so the Open button in the chest window can be tapped.
		UIPro.InteractableElement.ignoreAnyInteraction = false;

		// TUT: Player needs to tap on 'Open' button
		yield return new Tutorial2.PlayerTapOnStaticButton("ButtonOpen", "GUIBuild/FrontCanvas/ChestOpenWindow/Panel/ButtonOpen", Tutorial2.GUIPointer.CircleAtTarget()).Run();
		ResetWrongInputsCount();

		UIPro.InteractableElement.ignoreAnyInteraction = true;
		// Records the milestone after the Open tap and before the input locks are released.
		AchieveMilestone();

		// Stops the popup watcher first, so the locks below are released with nothing else still
		// reacting to popups.
		if (checkForAnyPopup != null)
			PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);

		DestroyableSingleton<Core.BuildManager>.instance.IsBuildModeBlockedByTutorial = false;
		PersistentSingleton<DragonManager>.instance.CanPickUp = true;
		UIPro.InteractableElement.ignoreAnyInteraction = false;

		ToggleCollidersInChests(true);

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true, true).Run(null);

		// Waits until the chest window closes before explaining the speed-up.
		while (Singleton<GUIBuild>.instance.ChestOpenWindow.IsVisible)
			yield return null;
		#endregion

		#region Stage 4 - Explain how user can speed up opening of the chest
		var tutorSaysSpeed = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_EXPLAIN_SPEED_UP", Tutor3DAnimation.Idle, Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomLeft, Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysSpeed.requestClickToProcess = true;
		tutorSaysSpeed.animationState = Tutor3DAnimation.Congratulations;
		tutorSaysSpeed.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysSpeed.dialogPosTag = Assets.Scripts.Utilities.Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysSpeed.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysSpeed.Run();

		ResetWrongInputsCount();

		var tutorSaysSteal = new Tutorial2.TutorSays("FTUE_CHEST_OPENING_STEAL_REMINDER", Tutor3DAnimation.Idle, Tutorial2.TutorPositionSet.BottomLeft, Tutorial2.TutorDialogPredefinedPos.MiddleLeft, showBubble: true);
		tutorSaysSteal.requestClickToProcess = true;
		tutorSaysSteal.animationState = Tutor3DAnimation.Info;
		tutorSaysSteal.tutorPositionSet = Assets.Scripts.Utilities.Tutorial2.TutorPositionSet.BottomRight;
		tutorSaysSteal.dialogPosTag = Tutorial2.TutorDialogPredefinedPos.MiddleLeft;
		tutorSaysSteal.dialogSpikeSlot = Assets.Scripts.Utilities.Tutorial2.DialogSpikeSlot.TopRightCorner;
		yield return tutorSaysSteal.Run();

		ResetWrongInputsCount();
		// Stops the wrong-input checking once the last dialog has been acknowledged.
		StopCheckForWrongInputsCoroutine();

		// TUT: Hide tutor
		yield return new TutorDisappear().Run(null);

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run(null);

		// Finishes the event by waiting on the reward popup coroutine, passing true.
		yield return ShowRewardPopup(true);

		#endregion
	}

	/// <summary>
	/// Returns silently when the manager, the base view or its chest list is missing. If several
	/// chests sit in free slots, the last one in the list wins; if none does, nothing changes. Both
	/// directions set IsShieldVisuallyVisible to false.
	/// </summary>
	static void TryToggleFreeChestVisibility(bool visibility) {
		if (PersistentSingleton<UserChestGameplayManager>.instance == null || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView == null || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests == null)
			return;

		var chestViews = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests;
		UserChestView freeChestView = null;
		foreach (var chestView in chestViews) {
			if (chestView.UserChestSlot.freeChestSlot)
				freeChestView = chestView;
		}

		if (freeChestView) {
			freeChestView.TryToggleChestVisibility(visibility);
			freeChestView.IsShieldVisuallyVisible = false;
		}
	}

	/// <summary>
	/// Runs the base reset first, then undoes this tutorial's world changes. Each singleton is
	/// checked for null, so this can run while scenes are being torn down.
	/// </summary>
	protected override System.Collections.IEnumerator ResetToDefault() {
		yield return(base.ResetToDefault());

		TryShowUserFreeChest();

		if (DestroyableSingleton<Core.BuildManager>.instance != null)
			DestroyableSingleton<Core.BuildManager>.instance.IsBuildModeBlockedByTutorial = false;

		if (PersistentSingleton<DragonManager>.instance != null)
			PersistentSingleton<DragonManager>.instance.CanPickUp = true;

		ToggleCollidersInChests(true);
	}

	void ToggleCollidersInChests(bool newState) {
		// Returns early when Run has not filled the array yet.
		if (allChestSlots.IsNullOrEmpty())
			return;

		foreach (var chestSlot in allChestSlots) {
			// Skips slots that have no collider object.
			if (chestSlot.collider)
				chestSlot.collider.SetActive(newState);
		}
	}

	/// <summary>
	/// Asks TutorialDecorator to focus the world view on the slot's transform. The array overload
	/// does this for each slot in order.
	/// </summary>
	void SpotlightChestSlot(UserChestSlot chestSlot) {
		PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(chestSlot.gameObject.transform);
	}

	void SpotlightChestSlot(UserChestSlot[] chestSlots) {
		foreach (var chestSlot in chestSlots)
			SpotlightChestSlot(chestSlot);
	}
}
