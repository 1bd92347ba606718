/*
 * Serializable record pairing an event stage value with a last-update date string, which ToString
 * prints in braces.
 */
using System;
using Core.Enums;

[Serializable]
public class FTUEData
{
    public FTUEEventStageType eventStageType;
    public string lastUpdateDate;

    public override string ToString()
    {
        return string.Format("{{ eventStageType: {0}, lastUpdateDate: {1} }}", eventStageType, lastUpdateDate);
    }
}
