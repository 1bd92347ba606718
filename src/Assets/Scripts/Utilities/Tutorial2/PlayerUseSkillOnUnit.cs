using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Core.InGameModels;
using Core.InGameModels.Skills;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerUseSkillOnUnit : Task
    {
        /// <summary>
        /// The default unitOffset is zero and the default spotlightScale is 1.
        /// </summary>
        public PlayerUseSkillOnUnit(string skillPackageName, GUIPointer guiPointerOnSkill, string unitPackageName, GUIPointer guiPointerOnUnit = null, Vector3 unitOffset = new Vector3(), float spotlightScale = 1, bool blockInputByBlockingSkills = false)
        {
            this.skillPackageName = skillPackageName;
            this.guiPointerOnSkill = guiPointerOnSkill;
            this.unitPackageName = unitPackageName;
            this.guiPointerOnUnit = guiPointerOnUnit;
            this.unitOffset = unitOffset;

            this.spotlightScale = spotlightScale;

            this.blockInputByBlockingSkills = blockInputByBlockingSkills;
        }

        public string skillPackageName;
        public GUIPointer guiPointerOnSkill;

        public string unitPackageName;
        public GUIPointer guiPointerOnUnit;
        public Vector3 unitOffset = new Vector3();

        public float spotlightScale;
        public bool blockInputByBlockingSkills;

        public IEnumerator Run(Action onTaskDone = null)
        {
            GUIGameplayHUDSkill.isDraggingBlocked = true;

            var wait = new WaitForSecondsRealtime(0.1f);
            int success = 0;//0 Clean Up, 1 Success, 2 try again

            do
            {
                success = 0;

                //Setup what happens on skilluse on begin and end of the skillUseProcess
                Action<Skill> activate = (Skill s) =>
                {
                    if (s.PackageName == skillPackageName)
                    {
                        success = 1;
                    }
                };
                Action<Skill> cancel = (Skill s) =>
                {
                    if (s.PackageName == skillPackageName)
                    {
                        success = 2;
                    }
                };
                Player.LocalPlayer.onSkillActivated += activate;
                Player.LocalPlayer.onSkillCancel += cancel;

                //Freeze Time and select correct skill
                yield return new SetTimeScale(Core.GameManager.PausedTimeScale).Run();
                // Time is already almost frozen here; the card task freezes it again when its
                // button is ready.
                yield return new PlayerTapOnCardByPackageName(skillPackageName, guiPointerOnSkill).Run();


                if (blockInputByBlockingSkills)
                {
                    GUIGameplayHUDSkills.isUsingSkillsBlocked = true;
                }

                //TUTORIAL_V3_USE_SPELL
                if (skillPackageName == "LightingStorm")
                {
                    yield return new TutorDisappear().Run();
                    yield return new WaitForEndOfFrame();
                    yield return new TutorSays("TUTORIAL_V3_USE_SPELL")
                    {
                        dialogPosTag = TutorDialogPredefinedPos.TopRight,
                        animationState = Tutor3DAnimation.Info,
                        waitForEndOfText = false,
                        dialogSpikeSlot = DialogSpikeSlot.Bot,
                        isTutorialArrowVisible = false
                    }.Run();

                }

                //Wait till there is a unit
                yield return new PlayerWaitTillUnitInRange(unitPackageName).Run();

                //Setup the point on unit guidance if set
                if (guiPointerOnUnit != null)
                {
                    // The second wait normally finds the same unit at once and makes sure the
                    // focused unit is set before the pointer follows it.
                    yield return new PlayerWaitTillUnitInRange(unitPackageName).Run();
                    guiPointerOnUnit.TargetToFollow = PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedWorldUnit.transform;
                    PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(guiPointerOnUnit);
                }

                // Try to fixate focus unit on center of cam
                var unit = PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedWorldUnit;

                Time.timeScale = Core.GameManager.PausedTimeScale;
         
                //We want to have the arrow, even if the target is not in direct range, still we have to do the moving input on center of the screen
                // Thats why we set the offset during this.
                DestroyableSingleton<SkillInputController>.instance.ForceSkillInputPosition(unit.Position + unitOffset);
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(unit, unitOffset, spotlightScale, false);

                // Wait for valid skill target within timescale min value
                // Not done yet, don't play and wait for next update
                yield return new SetTimeScale(Core.GameManager.PausedTimeScale).Run();
                // Checked each frame while time is almost frozen, so the unit barely moves before
                // the target becomes valid.
                while (success == 0 && !Player.LocalPlayer.DirectControllAttacker.ValidSkillTarget)
                {
                    yield return null;
                }

                //Unfreeze Time for release of skill
                yield return new SetTimeScale(1).Run();

                //Wait till done
                while (success == 0)
                {
                    // Polls every 0.1 s of real time until the skill is activated or cancelled.
                    yield return wait;
                }
                if (blockInputByBlockingSkills)
                {
                    GUIGameplayHUDSkills.isUsingSkillsBlocked = false;
                }

                //Cleanup the gui pointer through if it was attached before
                if (guiPointerOnUnit != null)
                {
                    PersistentSingleton<TutorialDecorator>.instance.DettachPointer(guiPointerOnUnit.Type);
                }
                Player.LocalPlayer.onSkillActivated -= activate;
                Player.LocalPlayer.onSkillCancel -= cancel;
                // The spotlight and the forced input are reset on every pass, so a retry starts
                // again from a clean state.
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff(false);
                DestroyableSingleton<SkillInputController>.instance.UnForceSkillInputPosition();

            } while (success != 1);

            GUIGameplayHUDSkill.isDraggingBlocked = false;

            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
