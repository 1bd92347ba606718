namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// Kind of a Buff (BuffInitData.type). No code names a value of it.
	/// </summary>
	public enum BuffType
	{
	}
}
