/*
 * Holds serializable version markers; both integer versions start at -1 and the tutorial version
 * starts empty.
 */
using System;

[System.Serializable]
public class VersionsDataFromDB
{
    public int initDataVersion = -1;
    public int campaignDefendSettingsVersion = -1;
    public string tutorialDataVersion = string.Empty;

    public VersionsDataFromDB()
    {
    }
}
