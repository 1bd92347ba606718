/*
 * Plays a chosen particle system from an inspector-set list by its index, for example from an
 * animation event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Scripts.VFXSupport
{
    public class ParticleSystemController : MonoBehaviour
    {
        public List<ParticleSystem> ParticleSystemCollection;

        public void PlayParticleSystemByIndex(int particleSystemIndex)
        {
            // The index must be within the list, or the indexer throws. A null entry is skipped.
            ParticleSystem tempParticleSystem = ParticleSystemCollection[particleSystemIndex];
            if (tempParticleSystem != null)
            {
                // Passing true also plays the system's child particle systems.
                tempParticleSystem.Play(true);
            }

        }

    }
}
