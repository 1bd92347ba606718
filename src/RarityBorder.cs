/*
 * Shows a rarity-specific border sprite on a ProImage and switches it between color and grayscale.
 * It does this by setting _GrayscaleProgress on a copy of the image's material that belongs to
 * this instance only.
 */
using Core.Enums;
using UIPro;
using UnityEngine;

public class RarityBorder : MonoBehaviour
{
    public ProImage newRarityBorder;

    [System.NonSerialized]
    [HideInInspector]
    public float grayscaleProgress;

    private Rarity rarity;
    public bool IsGrayScaleOn { get; set; }
    private Material borderMaterial;
    
    private const string matProperty = "_GrayscaleProgress";

    public void Initialize(Rarity rarity)
    {
        this.rarity = rarity;
        ChangeBorderElements(rarity);
    }

    public void ChangeBorderElements(Rarity rarity)
    {
        this.rarity = rarity;
        // Sprite name is the lower-cased rarity name plus BorderEvolve, e.g. a member named Rare
        // would load rareBorderEvolve.
        newRarityBorder.sprite = AssetPool.Load<Sprite>(rarity.ToString().ToLower() + "BorderEvolve", AssetType.BorderEvolveImage);
    }

    /// <summary>
    /// Only acts when the state changes, and relies on Awake having created borderMaterial.
    /// </summary>
    public void ToggleGrayscale(bool isOn)
    {
        if (isOn != IsGrayScaleOn)
        {
            IsGrayScaleOn = isOn;
            grayscaleProgress = IsGrayScaleOn ? 1 : 0;
            borderMaterial.SetFloat(matProperty, grayscaleProgress);
        }
    }

    void Awake()
    {
        // Starting from true makes the ToggleGrayscale(false) call below see a change, so 0 is
        // written to the freshly copied material.
        IsGrayScaleOn = true;
        borderMaterial = new Material(newRarityBorder.material);
        newRarityBorder.material = borderMaterial;
        ToggleGrayscale(false);
    }
}
