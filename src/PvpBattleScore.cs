/*
 * Battle trophies and stars, each with a final value.
 */
using System;
using Core.InitData;

[Serializable]
public class PvpBattleScore
{
    public int trophies;
    public int finalTrophies;

    public int stars;
    public int finalStarsForChest;
}
