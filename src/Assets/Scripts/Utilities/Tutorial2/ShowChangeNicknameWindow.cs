/*
 * Keeps showing the choose-your-name popup until the local user has a name set, then reports
 * completion. If a name is already set, it completes at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class ShowChangeNicknameWindow : Task
    {
        public ShowChangeNicknameWindow()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);

            // The loop rechecks IsUserNameSet after each close, so closing the popup without
            // setting a name brings it back on the next pass.
            while (!User.LocalUser.IsUserNameSet)
            {
                string oldName = User.LocalUser.Name;

                PersistentSingleton<GUICommon>.instance.chooseYourNamePopup.Show();

                // Polls the popup's visibility every 0.1 s of real time, then waits once more
                // before rechecking the name.
                while (PersistentSingleton<GUICommon>.instance.chooseYourNamePopup.IsVisible)
                {
                    yield return wait;
                }

                yield return wait;
            }

            onTaskDone?.Invoke();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
