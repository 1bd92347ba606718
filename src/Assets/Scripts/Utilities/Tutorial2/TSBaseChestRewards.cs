/*
 * Tutorial step coroutine that closes the chests view, polls every 0.01 s until the chest group of
 * ChestAndHeroHall is hidden, then calls onTaskDone if given. Unlike the other steps, it does not
 * wait for the main menu first.
 */
using System;
using System.Collections;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSBaseChestRewards : Task
    {
        private UserChestSlot[] allChestSlots;
#pragma warning restore 0649

        public TSBaseChestRewards()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSeconds wait = new WaitForSeconds(0.01f);

            Singleton<GUIBuild>.instance.MainMenu.OnCloseChestsButtonClick();

            while (DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsVisible)
            {
                yield return wait;
            }

            if (onTaskDone != null) onTaskDone();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
