using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Core.InGameModels;
using Core.InGameModels.Skills;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerUseSkill : Task
    {
        /// <param name="skillPackageName">Used to find the right skill by package name</param>
        /// <param name="targetPackageName">Optional, will trigger the interaction guide</param>
        /// <param name="isHeroSkill">Because the package name will always match at the first singleTarget skill</param>
        public PlayerUseSkill(string skillPackageName, GUIPointer guiPointerOnSkill = null, string targetPackageName = null, GUIPointer guiPointerOnTarget = null, bool isHeroSkill = false, bool blockInputByBlockingSkills = false)
        {
            this.skillPackageName = skillPackageName;
            this.guiPointerOnSkill = guiPointerOnSkill;
            this.targetPackageName = targetPackageName;
            this.guiPointerOnTarget = guiPointerOnTarget;
            this.isHeroSkill = isHeroSkill;

            this.blockInputByBlockingSkills = blockInputByBlockingSkills;
        }


        public string skillPackageName;
        public GUIPointer guiPointerOnSkill;

        public string targetPackageName;
        public GUIPointer guiPointerOnTarget;

        public bool isHeroSkill;

        public bool blockInputByBlockingSkills;


        public IEnumerator Run(Action onTaskDone = null)
        {
            // Skill cards can't be dragged for the whole task; this is undone only after a
            // successful use.
            GUIGameplayHUDSkill.isDraggingBlocked = true;

            var wait = new WaitForSecondsRealtime(0.1f);

            // 0 Clean Up, 1 Success, 2 try again
            int success = 0;

            do
            {
                // The success codes are set by the callbacks below: 1 ends the loop, and 2 (a
                // cancel) starts the whole guidance again.
                success = 0;

                //Setup what happens on skilluse on begin and end of the skillUseProcess
                Action<Skill> activate = (Skill s) =>
                {
                    // For a hero skill any activation counts, since its package name would also
                    // match the first single-target skill.
                    if (s.PackageName == skillPackageName || isHeroSkill)
                    {
                        success = 1;
                    }

                    PersistentSingleton<TutorialDecorator>.instance.HideTutor3DDialog();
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

                //Select Correct Skill Card and unfreeze Time a little bit, but keep the input blocked
                if (isHeroSkill)
                {
                    // Hero skills are picked by their Special category (the hero's card) and not by
                    // package name.
                    yield return new PlayerTapOnCardBySkillCategory(SkillCategory.Special, guiPointerOnSkill).Run();
                }
                else
                {
                    yield return new PlayerTapOnCardByPackageName(skillPackageName, guiPointerOnSkill).Run();
                }


                if (blockInputByBlockingSkills)
                {
                    GUIGameplayHUDSkills.isUsingSkillsBlocked = true;
                    yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();
                }
                else
                {
                    yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true).Run();
                }
                //Show the target guidance
                if (guiPointerOnTarget != null)
                {
                    guiPointerOnTarget.TargetToFollow = Player.LocalPlayer.Hero.transform;
                    PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(guiPointerOnTarget);
                }


                // Wait for targetable within timeScale 0.0001 so not much time goes by and the hand is super sharp
                yield return new SetTimeScale(Core.GameManager.PausedTimeScale).Run();

                // Hero skills skip the wait for a valid target.
                while (!isHeroSkill && !Player.LocalPlayer.DirectControllAttacker.ValidSkillTarget)
                {
                    yield return null;
                }

                //Unfreeze time and show the useSkill
                yield return new SetTimeScale(1).Run();
                // The blend is cleared once the target is valid, so the player can finish the
                // skill at normal speed.
                yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

                //Wait till done
                while (success == 0)
                {
                    yield return null;
                }

                if (blockInputByBlockingSkills)
                {
                    GUIGameplayHUDSkills.isUsingSkillsBlocked = false;
                }

                //Cleanup the gui pointer through if it was attached before
                if (guiPointerOnTarget != null)
                {
                    PersistentSingleton<TutorialDecorator>.instance.DettachPointer(guiPointerOnTarget.Type);
                }
                // Both handlers are removed in every pass, so a retry doesn't leave the old
                // handlers attached and firing twice.
                Player.LocalPlayer.onSkillActivated -= activate;
                Player.LocalPlayer.onSkillCancel -= cancel;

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
