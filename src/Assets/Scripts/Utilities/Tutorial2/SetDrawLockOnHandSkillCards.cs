/*
 * Sets a draw-lock flag on each listed hand skill slot through HUDSkills.SetDrawLock, pairing
 * slots and drawLocks by index.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetDrawLockOnHandSkillCards : Task
    {
        public int[] slots;
        public bool[] drawLocks;
        public SetDrawLockOnHandSkillCards(int[] slots, bool[] drawLocks)
        {
            this.slots = slots;
            this.drawLocks = drawLocks;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // drawLocks needs at least slots.Length entries. HUDSkills is used directly, so an
            // earlier task must have waited for it, as FirstBattleInit does.
            for (int i = 0; i < slots.Length; i++)
            {
                GUIGameplay.instance.HUD.HUDSkills.SetDrawLock(slots[i], drawLocks[i]);
            }

            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
