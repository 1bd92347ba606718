/*
 * Serializable pairing of a rarity with a count.
 */
using System;
using Core.Enums;

[Serializable]
public class RarityToCount
{
    public Rarity rarity;
    public int count;
}
