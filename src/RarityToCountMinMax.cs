/*
 * Serializable rarity entry with count range, draws and drop chance, defaulting to 1.
 */
using System;
using Core.Enums;

[Serializable]
public class RarityToCountMinMax
{
    public Rarity rarity;
    public int countMin;
    public int countMax;
    public int draws;
    public float dropChance = 1.0f;
}
