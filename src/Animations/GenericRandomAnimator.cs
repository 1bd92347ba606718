/*
 * Sets the animator int "Random" to a value from 0 to 99 at most once every updateRandomInterval
 * seconds.
 */
using System;
using Core.Enums;
using UnityEngine;

namespace Animations
{
    [RequireComponent(typeof(Animator))]
    public class GenericRandomAnimator : GenericAnimator
    {
        public float updateRandomInterval = 1;
        private float lastUpdateTime;

        private void Update()
        {
            // Until the interval has passed since the last write, the frame does nothing.
            if (lastUpdateTime + updateRandomInterval > Time.time)
            {
                return;
            }

            lastUpdateTime = Time.time;

            SetInt("Random", UnityEngine.Random.Range(0, 100));

        }
    }
}
