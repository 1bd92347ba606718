/*
 * Holds a maintenance notice as three UTC time strings plus a state, and turns them into dates and
 * countdowns against TimeManager.CurrentUTCTime. A string that fails to parse becomes DateTime
 * tick 0. That makes its countdown hugely negative and the elapsed message time hugely positive.
 */
using System;
using Core.Enums;
using Core.InitData;

[Serializable]
public class ServerMaintenanceData
{
    public string messageStartTime;
    public string maintenanceStartTime;
    public string maintenanceEndTime;

    public MaintenanceState state;

    public DateTime MessageStartDate
    {
        get
        {
            DateTime? result = StringExtensions.ParseToUTCTime(messageStartTime);
            if (result.HasValue)
            {
                return result.Value;
            }
            else
            {
                return new DateTime(0);
            }
        }
    }

    public DateTime MaintenanceStartDate
    {
        get
        {
            DateTime? result = StringExtensions.ParseToUTCTime(maintenanceStartTime);
            if (result.HasValue)
            {
                // Moves the start earlier by kickUserTimeBeforeMaintenance seconds, so the
                // countdown reaches zero ahead of the stored start; example: 12:00 with a setting
                // of 300 gives 11:55.
                return result.Value.AddSeconds(-PersistentSingleton<InitDataManager>.instance.GameSettings.kickUserTimeBeforeMaintenance);
            }
            else
            {
                return new DateTime(0);
            }
        }
    }

    public DateTime MaintenanceEndDate
    {
        get
        {
            DateTime? result = StringExtensions.ParseToUTCTime(maintenanceEndTime);
            if (result.HasValue)
            {
                return result.Value;
            }
            else
            {
                return new DateTime(0);
            }
        }
    }

    public float TimeLeftToStart
    {
        get
        {
            // Negated elapsed time: positive seconds while the shifted start is still ahead,
            // negative once it has passed.
            return -(float)(TimeManager.CurrentUTCTime.Subtract(MaintenanceStartDate).TotalSeconds);
        }
    }

    public float TimeLeftToEnd
    {
        get
        {
            return -(float)(TimeManager.CurrentUTCTime.Subtract(MaintenanceEndDate).TotalSeconds);
        }
    }

    public float MessageCurrentDurationTime
    {
        get
        {
            return (float)(TimeManager.CurrentUTCTime.Subtract(MessageStartDate).TotalSeconds);
        }
    }

    public override string ToString()
    {
        // Prints the raw strings, not the parsed or shifted dates.
        return "State: {0} | MessageStartTime: {1} | MaintenanceStartTime: {2} | MaintenanceEndTime: {3}".SetArgs(state, messageStartTime, maintenanceStartTime, maintenanceEndTime);
    }
}
