/*
 * Keeps the attached particle system moving while the game is paused by stepping it manually with
 * unscaled time.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour
{
    ParticleSystem particleSystem;

    void Awake()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if(Time.timeScale < 0.01f)
        {
            // Runs only when timeScale is below 0.01. It advances the system and its children by
            // real frame time without restarting it.
            particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }

}
