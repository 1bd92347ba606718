/*
 * Plays the attached particle system `delayTime` seconds after each enable and stops it on
 * disable.
 */
using UnityEngine;
using System.Collections;

public class PlayOnEnable : MonoBehaviour
{
    public float delayTime;

    private ParticleSystem particleSystem;

    private void OnEnable()
    {
        if (particleSystem == null)
        {
            // Looked up lazily on the first enable, because OnEnable can run before other setup.
            particleSystem = GetComponent<ParticleSystem>();
        }
        
        StartCoroutine(Show_Coroutine());
    }

    private void OnDisable()
    {
        particleSystem.Stop();
    }

    private IEnumerator Show_Coroutine()
    {
        yield return new WaitForSeconds(delayTime);
        particleSystem.Play();
    }
}
