/*
 * Maps each rarity to a color through a serializable list of pairs that can be edited in the Unity
 * inspector, and looks a rarity up by scanning that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.Enums;

[Serializable]
public class CustomRarityToColors
{
    public List<RarityToColorPair> rarityToColorList = new List<RarityToColorPair>();

    /// <summary>
    /// Returns the color of the first pair with a matching rarity, so any later duplicate is
    /// ignored; an empty list or no match gives null.
    /// </summary>
    public Color? Convert(Rarity rarity)
    {
        for(int i = 0; i < rarityToColorList.Count; i++)
        {
            if (rarityToColorList[i].rarity == rarity)
                return rarityToColorList[i].color;
        }
        return null;
    }
    
    [Serializable]
    public class RarityToColorPair
    {
        public Rarity rarity;
        public Color color;
    }
}
