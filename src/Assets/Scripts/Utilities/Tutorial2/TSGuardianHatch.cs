/*
 * Stages the guardian hatch. It waits for multiplayer availability, the GUI, the decorator, a
 * dragon view and one loading-screen finish tick. It then hides the real dragon view and spawns an
 * egg unit for the current dragon's category at the base spawn position. After the main menu loads
 * and popups drain, it announces multiplayer, triggers a level-up, makes the player tap the evolve
 * button and waits until the dragon has a nickname and the rename popup is closed. Finally, it
 * destroys the view then held in DragonView.lastDragonView, puts the saved real view back and
 * releases the cloud target lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;
using Core.InitData;
using Core.Settings;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    [Serializable]
    public class TSGuardianHatch : Task {
        /// <summary>
        /// Set only by OnLoadingFinishStageTick; it is reset before subscribing so a value left
        /// from an earlier run cannot skip the wait.
        /// </summary>
        bool canProgress;
        #region Task

        public IEnumerator Run(Action onTaskDone = null) {
            var wait = new WaitForEndOfFrame();
            
            while (!User.LocalUser.IsMultiplayerAvailable()) yield return wait;
            while (Singleton<GUIBuild>.instance == null) yield return wait;
            while (!TutorialDecorator.IsReady) yield return null;
            while (DragonView.lastDragonView == null || DragonView.lastDragonView.gameObject == null) yield return null;
            
            // FYI: brute force, wait while dragon with eggs fully loads
            canProgress = false;
            // The handler removes itself on its first call, so a single tick releases the wait.
            LoadingScreen.instance.onLoadingFinishStageTick += OnLoadingFinishStageTick;
            while (!canProgress) yield return wait;
            
            // Captured before the egg is created, because at the end this reference is what gets
            // reactivated, while whatever lastDragonView then holds is destroyed.
            var realLastDragonView = DragonView.lastDragonView;

            // preload and spawn a temporary egg in place of the dragon
            var dragonCategory = User.LocalUser.GetCurrentDragon().dragonCategory;
            // The category's ToString fills the {0} slot to form the egg's unit code name.
            var eggCodeName = StringExtensions.SetArgs("Dragon{0}Egg_a", new object[] { dragonCategory.ToString() });
            var dragonInitData = PersistentSingleton<InitDataManager>.instance.GetUnitData(eggCodeName, true);
            // Preloads the egg's entity prefab and its first skin prefab, downloading them if
            // needed at high priority; the completion callback is empty because the yield alone
            // waits for the work to finish.
            yield return AssetPool.PreloadCoroutine<GameObject>(new[] {
                new AssetKey(dragonInitData.packageName, AssetType.EntityPrefab),
                new AssetKey(dragonInitData.skinNames[0], AssetType.SkinPrefab)
            }, () => { }, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
            realLastDragonView.gameObject.SetActive(false);
            // Stops the dragon 3D GUI from retargeting its cloud state while the egg is shown;
            // this is undone after the nickname step.
            if (GUIBuildDragon3D.instance) GUIBuildDragon3D.instance.BlockCloudStateTargetUpdate = true;

            var playerDefender = Player.LocalPlayer as PlayerDefender;
            var eggSettings = new EntitySettings { entityCodeName = eggCodeName, player = playerDefender };
            var fakeEgg = Player.LocalPlayer.CreateUnit<Mover>(eggCodeName, eggSettings, null, null, true, false, false);
            var targetPos = playerDefender.MainBase.SpawnUnitPosition;
            fakeEgg.ForceInitView();
            fakeEgg.Trans.position = targetPos;
            // LookAt faces the egg toward +x. The halfway slerp toward Vector3.back then turns it
            // to about (0.707, 0, -0.707), which is 45 degrees between +x and -z.
            fakeEgg.Trans.LookAt(playerDefender.MainBase.SpawnUnitPosition + new Vector3(100, 0, 0), Vector3.up);
            fakeEgg.Trans.forward = Vector3.Slerp(fakeEgg.Trans.forward, Vector3.back, 0.5f);

            yield return new WaitForMainMenuLoad().Run();
           
            // wait for defense queue call
            while ( PersistentSingleton<PopupManager>.instance.IsQueueEmpty == false
            || PersistentSingleton<PopupManager>.instance.FirstInQueue != null) yield return null;
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianHatch, TutorialStepType.MsgPVPUnlocked);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            var tutorSays = new TutorSays("TUTORIAL_V3_MULTIPLAYER_UNLOCKED", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };
            yield return tutorSays.Run();
            
            yield return new TutorDisappear().Run();
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianHatch, TutorialStepType.TapOnGuardianHatchOkButton);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false);
            
            PersistentSingleton<DragonManager>.instance.OnDragonLevelUp(true);
            // Waits for the player to tap the evolve window's button, located by its hierarchy
            // path and marked with a circle pointer.
            yield return new PlayerTapOnStaticButton("ButtonPrefab", "GUIBuild/FrontCanvas/DragonEvolveWindow/Content/ButtonPrefab", GUIPointer.CircleAtTarget()).Run();
            
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, false, false);

            // nick setup
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianHatch, TutorialStepType.GuardianNameSetup);
            // Continues only when the nickname is non-empty and the rename popup is no longer
            // visible.
            yield return new WaitWhile(() => 
            User.LocalUser.GetCurrentDragon().nickName.IsNullOrEmpty() 
            || Singleton<GUIBuild>.instance.changeDragonNamePopup.IsVisible);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, true);

            // The view held here is treated as temporary. It is hidden, and its entity's
            // GameObject is destroyed after the real view is restored and reactivated.
            var fakeDragonView = DragonView.lastDragonView;
            fakeDragonView.gameObject.SetActive(false);
            DragonView.lastDragonView = realLastDragonView;
            DragonView.lastDragonView.gameObject.SetActive(true);
            UnityEngine.Object.Destroy(fakeDragonView.Entity.gameObject);
            if (GUIBuildDragon3D.instance) {
                GUIBuildDragon3D.instance.BlockCloudStateTargetUpdate = false;
                // Lifts the cloud target block and forces the target to be set again for the
                // restored dragon.
                GUIBuildDragon3D.instance.ForceSetTargetClound();
            }
            onTaskDone?.Invoke();
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Removes itself before setting the flag, so later ticks do not call it again.
        /// </summary>
        void OnLoadingFinishStageTick() {
            LoadingScreen.instance.onLoadingFinishStageTick -= OnLoadingFinishStageTick;
            canProgress = true;
        }

        #endregion
    }
}
