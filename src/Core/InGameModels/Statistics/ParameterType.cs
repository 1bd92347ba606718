namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// Key of a Parameter that a Buff modifies (ParameterModificator.type). No code names a value
	/// of it.
	/// </summary>
	public enum ParameterType
	{
	}
}
