/*
 * Drives a chest-opening effect for a card rarity. Play tints a sprite with the inspector color
 * for that rarity, stores a particle color and starts the animation; ShowFlash then tints and
 * shows a flash mesh with the stored color.
 */
using Core.Enums;
using UnityEngine;

public class Chest3DOpenEffectHelper : MonoBehaviour
{
    // Flash
    public GameObject ChestFlash;
    public MeshRenderer chestFlashMeshRenderer;
    // Canvas
    public Animator animator;

    // Colors
    public SpriteRenderer sprite;
    public Color commonColor;
    public Color normalColor;
    public Color uncommonColor;
    public Color rareColor;
    public Color epicColor;
    public Color legendaryColor;
    public Color mythicalColor;
    public Color ancientColor;

    /// <summary>
    /// Stays at its default all-zero color until Play runs, so ShowFlash should follow Play.
    /// </summary>
    private Color currentColor;

    public void Play(Rarity cardRarity)
    {
        currentColor = RarityToColor.ConvertForParticles(cardRarity);
        // Accessing material gives this renderer its own material instance, so the tint does not
        // spread to other users of the shared material.
        sprite.material.SetColor("_Color", GetRarityLightColor(cardRarity));
        animator.Play("ChestOpenEffect");
    }

    public void ShowFlash()
    {
        chestFlashMeshRenderer.material.SetColor("_Color", currentColor);
        ChestFlash.SetActive(true);
    }

    private Color GetRarityLightColor(Rarity rarity)
    {
        switch(rarity)
        {
            case Rarity.Common: return commonColor;
            case Rarity.Normal: return normalColor;
            case Rarity.Uncommon: return uncommonColor;
            case Rarity.Rare: return rareColor;
            case Rarity.Epic: return epicColor;
            case Rarity.Legendary: return legendaryColor;
            case Rarity.Mythical: return mythicalColor;
            case Rarity.Ancient: return ancientColor;
        }
        // Any rarity without a case falls through to this log and a white color.
        Debug.LogError("Undefinied color in GetRarityLightColor in GUIChestOpenEffectHelper, for rarity: " + rarity, this);
        return Color.white;
    }
}
