/*
 * Plays the start or end sound of the beard bounce at this object's position from animation
 * events. A sound plays only if one is assigned and the game is not finished; a missing
 * GameplayManager still lets it play.
 */
using Core;
using ZenleRix;
using UnityEngine;

namespace Animations
{
    public class GoblinShamanAnimator : GenericAnimator 
    {
        public AudioEvent boingStartSound;
        public AudioEvent boingEndSound;

        public void BeardBoingStart() 
        {
            if (boingStartSound != null)
            {
                if (GameplayManager.instance == null || !GameplayManager.instance.IsGameFinished)
                {
                    AudioPool.instance.PlayEvent(boingStartSound, Trans.position, Mathf.Infinity, false);
                }
            }
        }

        public void BeardBoingEnd()
        {
            if (boingEndSound != null)
            {
                if (GameplayManager.instance == null || !GameplayManager.instance.IsGameFinished)
                {
                    AudioPool.instance.PlayEvent(boingEndSound, Trans.position, Mathf.Infinity, false);
                }
            }
        }
    }
}
