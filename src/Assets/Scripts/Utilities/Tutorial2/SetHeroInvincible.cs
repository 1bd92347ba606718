/*
 * When isHeroInvincible is true, gives the attacking player's hero a LifeRegen EntityBoost with an
 * infinite duration. A false value adds nothing and leaves any boost already on the hero in place.
 */
using System;
using System.Collections;
using Core;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetHeroInvincible : Task
    {
        public bool isHeroInvincible;

        public SetHeroInvincible(bool isHeroInvincible)
        {
            this.isHeroInvincible = isHeroInvincible;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // The boost is only added when isHeroInvincible is true; every such Run adds another
            // boost, so repeated runs stack them.
            if (isHeroInvincible)
            {
                // GameplayManager.instance and its AttackerPlayer.Hero must already exist, so this
                // task belongs after a battle has started.
                EntityBoost eb = new EntityBoost(999999f, true, BoostType.LifeRegen, float.PositiveInfinity, GameplayManager.instance.AttackerPlayer.Hero, null, string.Empty, -1, 1);
                GameplayManager.instance.AttackerPlayer.Hero.AddEntityBoost(eb);
            }
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
