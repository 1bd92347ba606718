/*
 * Persistent singleton that exposes one public list of TimedData entries.
 */
using System.Collections.Generic;


[DefaultValueOnAppResetClass]
public class TimedDataManager:PersistentSingleton<TimedDataManager>
{
    public List<TimedData> timedDataFromExcel = new List<TimedData>();
}
