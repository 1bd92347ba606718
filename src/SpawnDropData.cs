/*
 * Two serializable records: a spell name with a pool count, and a typed drop value at a progress
 * point.
 */
using System;
using Core.Enums;

[Serializable]
public class SpellCardPack
{
    public string spellName;
    public int poolCount;
}

[Serializable]
public class SpawnDropData
{
    public float progress;
    public SpawnDropType type;
    public float value;
}
