namespace PerformanceData
{
	public enum PerformanceDataType
	{
		EventTime,
		ConnectionTimes,
		DatabaseRequestTime,
		DatabaseRequestCount,
		DatabaseRequestSumTime
	}
}
