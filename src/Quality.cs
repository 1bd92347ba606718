using UnityEngine;

/// <summary>
/// Levels are numbered 0 to 3 from Lo to VeryHi; None (4) stands for no quality effects at all.
/// </summary>
public enum Quality
{
    Lo,
    Med,
    Hi,
    VeryHi,
    None
}
