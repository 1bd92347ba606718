using UnityEngine;

/// <summary>
/// Levels are numbered 0 to 3 from Lo to VeryHi.
/// </summary>
public enum Quality
{
    Lo,
    Med,
    Hi,
    VeryHi
}
