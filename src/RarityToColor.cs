/*
 * Gives fixed colors for each rarity, written as 0-255 channel values divided by 255 into Unity's
 * 0-1 range. There are two separate palettes: one for particles and one returned by Convert.
 */
using UnityEngine;
using System;
using Core.Enums;

public static class RarityToColor
{

    /// <summary>
    /// Palette for particles. Each case builds a new Color with three channels, which leaves alpha
    /// at 1.
    /// </summary>
    public static Color ConvertForParticles(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                return new Color(219 / 255.0f, 169 / 255.0f, 131/255.0f);
            case Rarity.Normal:
                return new Color(109/ 255.0f, 109 / 255.0f, 109 / 255.0f);
            case Rarity.Uncommon:
                return new Color(236 / 255.0f, 236 / 255.0f, 236 / 255.0f);
            case Rarity.Rare:
                return new Color(0 / 255.0f, 255 / 255.0f, 107 / 255.0f);
            case Rarity.Epic:
                return new Color(79 / 255.0f, 226 / 255.0f, 255 / 255.0f);
            case Rarity.Legendary:
                return new Color(255 / 255.0f, 132 / 255.0f, 0 / 255.0f);
            case Rarity.Mythical:
                return new Color(136 / 255.0f, 79 / 255.0f, 255 / 255.0f);
            case Rarity.Ancient:
                return new Color(255 / 255.0f, 216 / 255.0f, 0 / 255.0f);
            // A rarity value with no case, such as one cast from an integer, logs an error and
            // falls back to white instead of throwing.
            default:
                Debug.LogError("Unknown Rarity: " + rarity);
                return new Color(1, 1, 1);
        }
    }

	/// <summary>
	/// Covers the same rarity cases with the same white fallback as the particle palette, but gives
	/// different channel values for each rarity, so the caller's choice of method decides which
	/// palette is used.
	/// </summary>
	public static Color Convert(Rarity rarity)
	{
		switch (rarity)
		{
			case Rarity.Common:
				return new Color(125 / 255.0f, 121/255.0f, 104/255.0f);
			case Rarity.Normal:
				return new Color(111/ 255.0f, 78/ 255.0f, 41/ 255.0f);
			case Rarity.Uncommon:
				return new Color(223 / 255.0f, 221 / 255.0f, 218 / 255.0f);
			case Rarity.Rare:
                return new Color(1 / 255.0f, 120 / 255.0f, 32 / 255.0f);
			case Rarity.Epic:
                return new Color(10 / 255.0f, 125 / 255.0f, 205 / 255.0f);
			case Rarity.Legendary:
                return new Color(213 / 255.0f, 87 / 255.0f, 1/ 255.0f);
			case Rarity.Mythical:
                return new Color(102 / 255.0f, 0 / 255.0f, 147 / 255.0f);
			case Rarity.Ancient:
                return new Color(254 / 255.0f, 221 / 255.0f, 0 / 255.0f);
			default:
				Debug.LogError("Unknown Rarity: " + rarity);
				return new Color(1, 1, 1);
		}
	}
}
