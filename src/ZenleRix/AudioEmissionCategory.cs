namespace ZenleRix
{
	/// <summary>
	/// Priority class of an emission request; AudioPool gives SFX a higher claim on free emitters.
	/// </summary>
	public enum AudioEmissionCategory
	{
		SFX
	}
}
