namespace Core.Enums
{
	/// <summary>
	/// Phase of a server maintenance, as the server sends it in ServerMaintenanceData.
	/// </summary>
	public enum MaintenanceState
	{
		Announced,
		Started,
		Finished
	}
}
