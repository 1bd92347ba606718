namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// How a boost's value is applied: Flat adds the value itself, Percent adds that fraction of
	/// the statistic's base value (0.3 is +30%, -0.3 a 30% slow).
	/// </summary>
	public enum BoostValueType
	{
		Flat,
		Percent
	}
}
