/*
 * Holds the particle systems and delay used for one rarity's card-reveal effect.
 */
using System.Linq;
using Core.Enums;
using UnityEngine;


public class CardVfxInfo : MonoBehaviour
{
    public Rarity rarity;
    public ParticleSystem cardAnim;
    public ParticleSystem[] otherEffects;
    public float delayAfterOpenning = .5f;

    /// <summary>
    /// The first ParticleSystem found on this object or its children becomes cardAnim, and every
    /// other one goes into otherEffects.
    /// </summary>
    private void OnReset()
    {
        cardAnim = GetComponentInChildren<ParticleSystem>();
        otherEffects = GetComponentsInChildren<ParticleSystem>().Where(x => x != cardAnim).ToArray();
    }
}
