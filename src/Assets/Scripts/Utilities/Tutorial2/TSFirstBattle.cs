/*
 * Runs the first tutorial battle as one long coroutine. It waits for the tutorial decorator and
 * the gameplay battle to be ready, then steps through a fixed script: explain the hero's health,
 * target a goblin, use the hero skill, summon goblins from a card, cast a spell on the barracks,
 * then explain mana, sending an analytics event at each step. Most steps pause gameplay, turn on a
 * blend and focus, show a tutor line, then undo them in reverse order after the tutor disappears.
 * The decorator field is set at the start of Run, and canProgress is set by OnTargetSelected while
 * it is subscribed to the hero controller. WaitForEntitiesDeath polls liveness once per frame to
 * hold the script until units die.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InGameModels.Skills.ScriptableSkills;
using Core.Models;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	[Serializable]
	public class TSFirstBattle : Task
	{
		public TSFirstBattle()
		{

		}

		/// <summary>
		/// onTaskDone is optional and is invoked only after the battle-end wait and the final
		/// analytics event. If the coroutine is stopped earlier, it is never called.
		/// </summary>
		public IEnumerator Run(Action onTaskDone = null)
		{
			while (!TutorialDecorator.IsReady) yield return null;
			decorator = PersistentSingleton<TutorialDecorator>.instance;

			// These three waits run in order: tutorial init, then the Gameplay scene load, then
			// the start of the campaign battle. The dialog and HUD lookups below need that scene.
			yield return new FirstBattleInit().Run();
			yield return new WaitForSceneLoad(SceneName.Gameplay).Run();
			yield return new WaitTillStartCampaignBattle().Run();

			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.MsgWelcome, false, true);

			// Gameplay stays paused while the intro line is read and resumes only after the tutor
			// has disappeared.
			GameManager.PauseGameplay ();
			// Object initializer assignments run after the constructor, so the CheckItOut
			// animation, the MiddleRight dialog position and the corner spike replace the Idle and
			// MiddleLeft values passed in.
			yield return new TutorSays("TUTORIAL_V3_INTRO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = true, waitForEndOfText = true, isTutorialArrowVisible = true,
				animationState = Tutor3DAnimation.CheckItOut,
				tutorPositionSet = TutorPositionSet.BottomLeft,
				dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
				dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner }.Run();

			yield return new TutorDisappear().Run();
			GameManager.ResumeGameplay ();

			yield return new WaitForPortalState (PortalState.Invisible).Run();
				
			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.MsgExplainHeroHP, false, true);

			// Stays null until the search callback assigns it, and the search is awaited before
			// the value is used for the GUI focus.
			RectTransform heroHPBar = null;

			yield return new SearchForStaticRectTransform("HeroHealthBar", "GUIGameplay/Canvas/Root/HUD/TopPart/HealthBars/HeroHealthBar", foundRT => heroHPBar = foundRT).Run();

			GameManager.PauseGameplay ();
			// Each blend, focus and glow turned on here is turned off after the dialog, with the
			// blend switched off last and gameplay resumed after it.
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:true);
			decorator.GUIFocusOn (heroHPBar);
			decorator.WorldFocusOn( Player.LocalPlayer.Hero);
			GUIGameplay.instance.HUD.healthBars.ShowVampireHeroGlow();

			yield return new TutorSays("TUTORIAL_V3_SUMMONER_INTRODUCTION", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = true,
				waitForEndOfText = true, isTutorialArrowVisible = true,
				animationState = Tutor3DAnimation.Info,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
				dialogSpikeSlot = DialogSpikeSlot.TopRightCorner }.Run();

			yield return new TutorDisappear().Run();

			GUIGameplay.instance.HUD.healthBars.HideVampireHeroGlow();
			decorator.WorldFocusOff();
			decorator.GUIFocusOff ();
			decorator.Blend(blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false);
			GameManager.ResumeGameplay ();
			
			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.TargetAGoblin, false, true);

			//Ora il tutorial spiega cosa sono le truppe ed introduce i goblin
			var targetOrderPlayer = new PlayerWaitTillUnitInRange(entityPackageNameToTarget,new Vector2(0.0f, 0.8f));
			// The wait object is kept because its CurrentFocusedWorldUnit is used later for the
			// spotlight, the pointer and the death wait.
			yield return targetOrderPlayer.Run();

			GameManager.PauseGameplay ();

			// With no click required, this line stays on screen while the player must actually
			// select the goblin.
			yield return new TutorSays("TUTORIAL_V3_ATTACK_GOBLIN", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = false, 
				waitForEndOfText = false, isTutorialArrowVisible = false,
				animationState = Tutor3DAnimation.CheckItOut,
				tutorPositionSet = TutorPositionSet.BottomLeft,
				dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
				dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner }.Run();

			decorator.GUISpotlightWorldOn (targetOrderPlayer.CurrentFocusedWorldUnit);
			decorator.AttachGUIPointer( GUIPointer.CircleFollower( targetOrderPlayer.CurrentFocusedWorldUnit.transform, null, new Vector2(3f, 3f)));

			// The flag is reset before subscribing, so only a selection made after this point can
			// release the loop.
			canProgress = false;
			// The `as` cast gives null if the hero's controller is not a HeroController, and the
			// subscription on the next line requires a real instance.
			HeroController heroController = Player.LocalPlayer.Hero.Controller as HeroController;
			heroController.onTargetSelected+= OnTargetSelected;
			while (!canProgress)
				yield return null;

			// After unsubscribing, hero targeting stays blocked for the scripted part and is
			// released near the end of the battle.
			heroController.onTargetSelected-= OnTargetSelected;
			heroController.isTargetingBlockedByTutorial = true;

			decorator.DettachPointer (GUIPointerType.Circle);
			decorator.GUISpotlightWorldOff ();

			yield return new TutorDisappear().Run();

			// Gameplay resumes before the death wait so that the goblin can actually be killed.
			GameManager.ResumeGameplay ();
			yield return WaitForEntitiesDeath (new List<Entity>{ targetOrderPlayer.CurrentFocusedWorldUnit });

			//Per ora il player fa il tap_goblins ed occupa la battle in corso
			Entity barracks = Player.EnemyPlayer.Entities.Find(entity => EntityCategoryHelper.HasCategory(entity, EntityCategory.Spawn));
			// The same skill is activated twice, once after the first goblin dies and again after
			// the goblins it spawns are dead.
			Skill barracksSkill = barracks.Skills.Find(skill => skill is BaracksSpawnGoblinsTutorial02);
			if (barracksSkill != null)
				barracksSkill.Activate ();
			else
				Debug.LogError ("barracksSkill of type BaracksSpawnGoblinsTutorial02 not found!");
			// WaitForSecondsRealtime uses unscaled time, so this delay does not depend on
			// Time.timeScale.
			yield return new WaitForSecondsRealtime(1.5f);

			//Menu light! freezing hud and allowing just the use of skill
			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.UseHeroSkill, false, true);
			yield return new SetHUDVisibility ().Run(); // the HUD has no wave part to freeze; input is limited by the blend below
			GameManager.PauseGameplay ();
			// Only this blend pair, and the one that switches it off after the skill is used,
			// passes targetSpecificRaycast.
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:true, targetSpecificRaycast:true);

			yield return new TutorSays("TUTORIAL_V3_USE_HERO_SKILL", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
				requestClickToProcess = false, waitForEndOfText = false, isTutorialArrowVisible = false,
				animationState = Tutor3DAnimation.Contempt,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.UpperLeft,
				dialogSpikeSlot = DialogSpikeSlot.BotRightCorner }.Run();
				
			// The hero skill is enabled before PlayerUseSkill starts waiting for the player to use
			// it.
			yield return new SetCanUseHeroSkill (true).Run();
			yield return new PlayerUseSkill (String.Empty, GUIPointer.CircleAtTarget(), null, null, true).Run();
			yield return new TutorDisappear().Run();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false, targetSpecificRaycast:false);
			GameManager.ResumeGameplay ();

			//Ora partono gli spawn costanti di goblins ed il primo attacco lo facciamo fare al player
			List<Entity> enemyGoblins = Player.EnemyPlayer.Entities.FindAll(entity => entity.PackageName == "Goblin");
			// The list holds only the goblins present when it was built. Goblins spawned by the
			// second activation are not in it, so the list is rebuilt before the minion
			// explanation.
			yield return WaitForEntitiesDeath (enemyGoblins);
			if (barracksSkill != null)
				barracksSkill.Activate ();
			else
				Debug.LogError ("barracksSkill of type BaracksSpawnGoblinsTutorial02 not found!");
			yield return new WaitForSecondsRealtime(1f);

			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.UseGoblinsCard, false, true);

			// Blending is turned off while raycasts are left on during the card draw.
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:true);

			// The slot and state arrays are parallel: the state at index i applies to slot
			// slots[i]. Slot 0 gets false for the first draw and is switched to true once the draw
			// has happened.
			int[] slots = new int[1] { 0 };
			bool[] goblinsCardDraw = new bool[1] { false };
			yield return new SetDrawLockOnHandSkillCards ( slots, goblinsCardDraw).Run ();
			yield return new SetCanPerformFirstDraw (true).Run ();
			yield return new WaitForFirstCardsDraw ().Run ();

			goblinsCardDraw = new bool[1] { true };
			yield return new SetDrawLockOnHandSkillCards (slots, goblinsCardDraw).Run ();

			GameManager.PauseGameplay ();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:false);

			yield return new TutorSays ("TUTORIAL_V3_SUMMON_GOBLINS", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = false, 
				waitForEndOfText = false, isTutorialArrowVisible = false,
				animationState = Tutor3DAnimation.CheckItOut,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.TopLeft,
				dialogSpikeSlot = DialogSpikeSlot.Bot }.Run();

			// The goblins card must be used with the pointer following the hero, and the tutor
			// line stays up until it is used.
			yield return new PlayerUseSkill ("SpawnGoblin", GUIPointer.CircleAtTarget(), "HeroLich", GUIPointer.CircleFollower(null, new Vector3(5,2,0), null), false, true).Run();
			yield return new TutorDisappear().Run();

			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false);
			GameManager.ResumeGameplay ();

			yield return new WaitForSecondsRealtime (1.5f);

			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.MsgExplainMinionsAttacks, false, true);

			GameManager.PauseGameplay ();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:true);
			// Local and enemy goblins are each given a world focus. A single WorldFocusOff after
			// the dialog clears the focus.
			var minions = Player.LocalPlayer.Entities.FindAll(entity => entity.PackageName == "Goblin");
			enemyGoblins = Player.EnemyPlayer.Entities.FindAll(entity => entity.PackageName == "Goblin");
			var allGoblins = minions.Concat (enemyGoblins).ToList ();
			foreach(Entity e in allGoblins)
				decorator.WorldFocusOn (e);
			
			yield return new TutorSays ("TUTORIAL_V3_MINIONS_ATTACK_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = true, 
				waitForEndOfText = true, isTutorialArrowVisible = true,
				animationState = Tutor3DAnimation.Info,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
				dialogSpikeSlot = DialogSpikeSlot.TopRightCorner }.Run();

			yield return new TutorDisappear().Run();
			decorator.WorldFocusOff ();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false);

			GameManager.ResumeGameplay ();

			// Ends when every goblin in the rebuilt enemy list is dead, or as soon as the hero's
			// attack target is the barracks found earlier. The extra condition is checked every
			// frame even while goblins are alive.
			yield return WaitForEntitiesDeath (enemyGoblins, additionalCondition: () => Player.LocalPlayer.Hero.AttackTarget == barracks);

			AnalyticsManager.SendTutorialProgressChange (TutorialStageType.FirstBattle, TutorialStepType.UseBlitzCard, false, true);

			// The package name string must match the barracks entity's PackageName.
			yield return new PlayerWaitTillUnitInRange("BaracksGoblinsTutorial").Run();

			slots = new int[1] { 0 };
			goblinsCardDraw = new bool[1] { false };
			yield return new SetDrawLockOnHandSkillCards ( slots, goblinsCardDraw).Run ();
			// Unlike the first card step, slot 0 is filled with DrawCardsOnSlots rather than by
			// enabling the first draw.
			yield return new DrawCardsOnSlots (slots, goblinsCardDraw).Run ();
			yield return new WaitForFirstCardsDraw ().Run ();

			goblinsCardDraw = new bool[1] { true };
			yield return new SetDrawLockOnHandSkillCards (slots, goblinsCardDraw).Run ();

			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:true);

			yield return new TutorSays ("TUTORIAL_V3_TAP_SPELL", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = false, 
				waitForEndOfText = false, isTutorialArrowVisible = false,
				animationState = Tutor3DAnimation.Congratulations,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.TopLeft,
				dialogSpikeSlot = DialogSpikeSlot.Bot }.Run();
			yield return new PlayerUseSkillOnUnit("LightingStorm", GUIPointer.CircleAtTarget(scale: new Vector2(1.5f, 1.5f)), "BaracksGoblinsTutorial", GUIPointer.CircleFollower(null, null, Vector2.one * 4), new Vector3(0, 0, 0), 2.0f, true).Run();
			yield return new TutorDisappear().Run();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false);

			yield return new SetIsShowingHowCardsInBattleWorks (false).Run ();

			yield return new WaitForSecondsRealtime (2.0f);

			// Index i of each array applies to allSlots[i]. Slot 0 gets lock false and draw false,
			// and slots 1 to 3 get lock false and draw true, so the current card in slot 0 is left
			// in place.
			int[] allSlots = new int[4]{ 0, 1, 2, 3 };
			bool[] lockStates = new bool[4] { false, false, false, false};
			bool[] drawStates = new bool[4] { false, true, true, true };

			AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FirstBattle, TutorialStepType.MsgExplainMana, false, true);

			RectTransform manaGlobe = null;
			// The mana globe is found the same way as the hero health bar and is focused only
			// after the search has completed.
			yield return new SearchForStaticRectTransform("Mana", "GUIGameplay/Canvas/Root/HUD/BottomPart/Mana", foundRT => manaGlobe = foundRT ).Run();

			GUIGameplay.instance.HUD.manaPanel.ShowManaGlow ();

			GameManager.PauseGameplay ();
			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:true, raycastsState:true);
			decorator.GUIFocusOn (manaGlobe);

			yield return new TutorSays ("TUTORIAL_V3_MANA_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) { requestClickToProcess = true, 
				waitForEndOfText = true, isTutorialArrowVisible = true,
				animationState = Tutor3DAnimation.CheckItOut,
				tutorPositionSet = TutorPositionSet.BottomRight,
				dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
				dialogSpikeSlot = DialogSpikeSlot.TopRightCorner }.Run();
			

			yield return new TutorDisappear().Run();

			GUIGameplay.instance.HUD.manaPanel.HideManaGlow ();

			decorator.GUIFocusOff ();

			decorator.Blend (blendType: BlendType.RaycastBlockAndVisibility, blendingState:false, raycastsState:false);
			GameManager.ResumeGameplay ();

			// After the mana explanation, all four slots are unlocked and slots 1 to 3 are
			// refilled.
			yield return new SetDrawLockOnHandSkillCards (allSlots, lockStates).Run ();
			yield return new DrawCardsOnSlots (allSlots, drawStates).Run ();

			// Hero targeting, blocked since the goblin selection, is handed back to the player for
			// the rest of the battle.
			heroController.isTargetingBlockedByTutorial = false;

			yield return new WaitForDBEndBattle (true).Run ();

			AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FirstBattle, TutorialStepType.FirstBattleEnd, false, true);

			if (onTaskDone != null)
				onTaskDone ();

		}

		//==========================================================================================================================
		#region Serialization

		public string ToJson()
		{
			// Json.NET serializes public members by default, so the private fields of this class
			// are not written.
			return JsonConvert.SerializeObject(this);
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Ignores any selection whose package name differs from the tutorial goblin's, so only
		/// that goblin releases the wait in Run.
		/// </summary>
		void OnTargetSelected(Entity selectedTarget)
		{
			if (selectedTarget.PackageName == entityPackageNameToTarget)
			{
				canProgress = true;
			}
		}

		/// <summary>
		/// Each pass resets the flag, then sets it again if any entity is still alive. The loop
		/// exits after a pass that finds none alive, but only after one more WaitForEndOfFrame. An
		/// empty list waits exactly one frame end. A true additionalCondition ends the wait
		/// immediately, before that frame wait, even if entities are still alive.
		/// </summary>
		IEnumerator WaitForEntitiesDeath(List<Entity> entities, Func<bool> additionalCondition = null)
		{
			bool areEntitiesAlive = true;

			while (areEntitiesAlive)
			{
				areEntitiesAlive = false;

				foreach (Entity e in entities)
				{
					if (e.IsAlive)
					{
						areEntitiesAlive = true;
					}
				}

				if (additionalCondition != null && additionalCondition())
					yield break;
				
				yield return new WaitForEndOfFrame();
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Shared by the range wait and OnTargetSelected, so both refer to the same goblin.
		/// </summary>
		private const string entityPackageNameToTarget = "GoblinTutorial";

		/// <summary>
		/// Assigned at the start of Run once the tutorial decorator is ready, and null before that.
		/// </summary>
		private TutorialDecorator decorator;

		/// <summary>
		/// Written only by OnTargetSelected and read by the polling loop in Run.
		/// </summary>
		private bool canProgress;

		#endregion
	}
}
