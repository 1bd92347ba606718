/*
 * Asks the gameplay HUD skill bar to draw a card into each listed slot, passing the first-draw
 * flag at the same index, then waits one frame and reports completion.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class DrawCardsOnSlots : Task
    {
        public int[] slots;
        public bool[] isFirstDraw;

        public DrawCardsOnSlots(int[] slots, bool[] isFirstDraw)
        {
            this.slots = slots;
            this.isFirstDraw = isFirstDraw;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // isFirstDraw is read at index i, so it needs at least slots.Length entries. Nothing
            // here waits for HUDSkills, so it must already exist.
            for (int i = 0; i < slots.Length; i++)
            {
                GUIGameplay.instance.HUD.HUDSkills.DrawCardOnSlot(slots[i], isFirstDraw[i]);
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
