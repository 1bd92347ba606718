using System;
using System.Collections;
using Core;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// Adds a huge, endless life-regen boost to the attacking player's hero.
    /// </summary>
    [Serializable]
    public class SetHeroInvincibility : Task
    {
        public bool isHeroInvincible;

        public SetHeroInvincibility(bool value)
        {
            isHeroInvincible = value;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // The regen amount of 999999 and infinite duration outheal any damage; the boost
            // is only added when the stored flag is true.
            if (isHeroInvincible)
            {
                EntityBoost eb = new EntityBoost(999999f, true, BoostType.LifeRegen, float.PositiveInfinity, GameplayManager.instance.AttackerPlayer.Hero, null, string.Empty, -1, 1);
                GameplayManager.instance.AttackerPlayer.Hero.AddEntityBoost(eb);
            }
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
