/*
 * Shows or hides groups of gameplay HUD elements by setting the cull flag on every CanvasRenderer
 * collected under each group's root. Each nullable flag picks a group: null leaves the group as it
 * is, true shows it and false culls it. Run first waits for the gameplay GUI and its HUD. Init
 * then collects renderers only for the groups that have a value, and the loops apply the flags to
 * those same groups.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetHUDVisibility: Task
    {
        /// <summary>
        /// A null value means the group is left untouched, and ToJson writes it as null.
        /// </summary>
        public bool? timer;
        public bool? overallDamage;
        public bool? mana;
        public bool? heroSkill;
        public bool? deck;
        public bool? bottomBarLeft;
        public bool? bottomBarRight;
        public bool? bottomBarMid;

        /// <summary>
        /// These renderer caches are static, so all instances share them. Init refreshes a group's
        /// array right before the loops use it, so a run never applies a list collected by an
        /// earlier run for a group it sets.
        /// </summary>
        static CanvasRenderer[] timerCRs;
        static CanvasRenderer[] overallDamageCRs;
        static CanvasRenderer[] manaCRs;
        static CanvasRenderer[] heroSkillCRs;
        static CanvasRenderer[] deckCRs;
        static CanvasRenderer[] bottomBarLeftCRs;
        static CanvasRenderer[] bottomBarRightCRs;
        static CanvasRenderer[] bottomBarMidCRs;

        /// <summary>
        /// The parameter order puts mana before heroSkill and bottomBarMid before bottomBarRight,
        /// unlike the field order. Callers such as FirstBattleInit use named arguments, so the
        /// order does not matter for them.
        /// </summary>
        public SetHUDVisibility(
                    bool? timer = null, 
                    bool? overallDamage = null,
                    bool? mana = null, 
                    bool? heroSkill = null, 
                    bool? deck = null, 
                    bool? bottomBarLeft = null,
                    bool? bottomBarMid = null,
                    bool? bottomBarRight = null
                )
        {
            this.timer = timer;
            this.overallDamage = overallDamage;
            this.mana = mana;
            this.heroSkill = heroSkill;
            this.deck = deck;
            this.bottomBarLeft = bottomBarLeft;
            this.bottomBarMid = bottomBarMid;
            this.bottomBarRight = bottomBarRight;
        }

        /// <summary>
        /// Renderers are collected again on every run, so elements added under a group root since
        /// an earlier run are included.
        /// </summary>
        void Init()
        {
            if (timer.HasValue)
            {
                timerCRs = GUIGameplay.instance.timer.GetComponentsInChildren<CanvasRenderer>();
            }
            if (overallDamage.HasValue)
            {
                overallDamageCRs = GUIGameplay.instance.overallDamage.GetComponentsInChildren<CanvasRenderer>();
            }
            if (mana.HasValue)
            {
                manaCRs = GUIGameplay.instance.mana.GetComponentsInChildren<CanvasRenderer>();
            }
            if (heroSkill.HasValue)
            {
                // Passing true also collects renderers on inactive children; that is done for the
                // hero skill and the three bottom bars. The timer, overall damage, mana and deck
                // only collect active children, so their inactive children keep their current cull
                // state.
                heroSkillCRs = GUIGameplay.instance.heroSkill.GetComponentsInChildren<CanvasRenderer>(true);
            }
            if (deck.HasValue)
            {
                deckCRs = GUIGameplay.instance.deck.GetComponentsInChildren<CanvasRenderer>();
            }
            if (bottomBarLeft.HasValue)
            {
                bottomBarLeftCRs = GUIGameplay.instance.bgBarLeft.GetComponentsInChildren<CanvasRenderer>(true);
            }
            if (bottomBarMid.HasValue)
            {
                bottomBarMidCRs = GUIGameplay.instance.bgBarMid.GetComponentsInChildren<CanvasRenderer>(true);
            }
            if (bottomBarRight.HasValue)
            {
                bottomBarRightCRs = GUIGameplay.instance.bgBarRight.GetComponentsInChildren<CanvasRenderer>(true);
            }
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSeconds wait = new WaitForSeconds(.1f);
            // WaitForSeconds counts scaled time, so this wait does not end while Time.timeScale is
            // 0.
            while (GUIGameplay.instance == null || GUIGameplay.instance.HUD == null )
            {
                yield return wait;
            }
            
            Init();

            if (timer.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in timerCRs)
                {
                    // cull is the inverse of visibility. For example, timer false gives cull true
                    // and hides every timer renderer, while mana true in FirstBattleInit gives
                    // cull false.
                    canvasRenderer.cull = !timer.Value;
                }
            }

            if (overallDamage.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in overallDamageCRs)
                {
                    canvasRenderer.cull = !overallDamage.Value;
                }
            }

            if (mana.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in manaCRs)
                {
                    canvasRenderer.cull = !mana.Value;
                }
            }

            if (heroSkill.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in heroSkillCRs)
                {
                    canvasRenderer.cull = !heroSkill.Value;
                }
            }

            if (deck.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in deckCRs)
                {
                    canvasRenderer.cull = !deck.Value;
                }
            }

            if (bottomBarLeft.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in bottomBarLeftCRs)
                {
                    canvasRenderer.cull = !bottomBarLeft.Value;
                }
            }

            if (bottomBarMid.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in bottomBarMidCRs)
                {
                    canvasRenderer.cull = !bottomBarMid.Value;
                }
            }

            if (bottomBarRight.HasValue)
            {
                foreach (CanvasRenderer canvasRenderer in bottomBarRightCRs)
                {
                    canvasRenderer.cull = !bottomBarRight.Value;
                }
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
