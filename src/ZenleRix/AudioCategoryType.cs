namespace ZenleRix
{
	/// <summary>
	/// Mixing category of a sound: each has its own volume in AudioPool and its own mute setting
	/// (GUI follows the SFX setting).
	/// </summary>
	public enum AudioCategoryType
	{
		FX,
		Music,
		GUI
	}
}
