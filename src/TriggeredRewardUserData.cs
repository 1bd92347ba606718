using System;

/// <summary>
/// Model for storing information about triggered rewards. 
/// It's true that data may be used for any triggered rewards,
/// but now it's used only for inventory item reward.
/// </summary>
[System.Serializable]
public class TriggeredRewardUserData
{
    /// <summary>
    /// Date is kept as a raw string.
    /// </summary>
    public string rewardId;
    public string chestRewardCodeName;
    public string triggeredDate;
}
