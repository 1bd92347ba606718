/*
 * Waits for the player to tap the campaign mission button of one stage, with campaign scrolling
 * switched off for that wait. Run wraps the base tap coroutine, and ButtonSelector decides which
 * element is the target.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerTapOnCampainButton : AbsPlayerTapOnButton
    {
        public int campainNr;

        public PlayerTapOnCampainButton(int campainNr, GUIPointer guiPointer = null) : base(guiPointer)
        {
            this.campainNr = campainNr;
        }

        /// <summary>
        /// Scrolling is disabled only while the base tap coroutine runs and is enabled again as
        /// soon as it returns.
        /// </summary>
        public override IEnumerator Run(Action onTaskDone = null)
        {
            Singleton<GUIBuild>.instance.Campaign.DisabledScroll = true;
            yield return base.Run(onTaskDone);
            Singleton<GUIBuild>.instance.Campaign.DisabledScroll = false;
            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// An element matches only if it is interactable and has a GUIBuildCampaignMission whose
        /// initData.stage equals campainNr; for example, campainNr 2 matches only the mission with
        /// stage 2.
        /// </summary>
        protected override bool ButtonSelector(InteractableElement x)
        {
            if (x.Interactable == false) return false;

            var team = x.GetComponent<GUIBuildCampaignMission>();
            if (team != null)
            {
                if (team.initData.stage == campainNr) return true;
            }
            return false;
        }
    }
}
