/*
 * Drives a card evolve effect. Flash and cover calls are passed on to an
 * EvolveFlashEffectController, and EmitParticles bursts two particle systems after choosing the
 * glow texture by card category. Awake reads a SpriteAtlas from the same object and gives the
 * second system's renderer its own material copy, so setting its texture leaves the shared
 * material unchanged. Awake must have run before EmitParticles.
 */
using System;
using Core.Enums;
using UnityEngine;
using UnityEngine.UI;

public class EvolveEffectController : MonoBehaviour
{
    [Header("References")]
    public ParticleSystem particleSystem1;
    
    public ParticleSystem particleSystem2;

    public EvolveFlashEffectController effectController;

    [Header("Particles settings")]
    public int particlesAmount1 = 222;

    public int particlesAmount2 = 333;

    private SpriteAtlas spriteAtlas;

    private Renderer glowParticlesRenderer;

    private void Awake()
    {
        spriteAtlas = GetComponent<SpriteAtlas>();
        glowParticlesRenderer = particleSystem2.GetComponent<Renderer>();
        glowParticlesRenderer.material = new Material(glowParticlesRenderer.material);
    }

    public void PlayCover()
    {
        effectController.PlayCover();
    }

    public void PlayFlash(Action onFlashFinished = null)
    {
        effectController.PlayFlash(onFlashFinished);
    }

    public void StopFlash(bool callOnFinishAction = false)
    {
        effectController.StopFlash(callOnFinishAction);
    }

    /// <summary>
    /// Hero, Building and InventoryItem use the no-mana sprite, while Unit and Spell use the
    /// standard one. Any other category is logged and throws ArgumentOutOfRangeException before
    /// anything is emitted.
    /// </summary>
    public void EmitParticles(CardCategory category)
    {
        switch (category)
        {
            case CardCategory.Hero:
            case CardCategory.Building:
            case CardCategory.InventoryItem:
                glowParticlesRenderer.material.mainTexture = spriteAtlas.GetSprite("cardEvolveVfxNoMana").texture;
                break;
            case CardCategory.Unit:
            case CardCategory.Spell:
                glowParticlesRenderer.material.mainTexture = spriteAtlas.GetSprite("cardEvolveVfx").texture;
                break;
            default:
                Debug.LogError("Unexpected category in EmitParticles in evolveEffectController: " + category);
                throw new ArgumentOutOfRangeException("category", category, null);
        }

        particleSystem1.Emit(particlesAmount1);
        particleSystem2.Emit(particlesAmount2);
    }

    /// <summary>
    /// Stops both systems and their children; by default only emission stops, so particles already
    /// alive finish their lifetime.
    /// </summary>
    public void StopParticles(ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
    {
        particleSystem1.Stop(true, stopBehavior);
        particleSystem2.Stop(true, stopBehavior);
    }

    public void Reset()
    {
        effectController.Reset();
    }
}
