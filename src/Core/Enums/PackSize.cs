namespace Core.Enums
{
	/// <summary>
	/// Size of a shop pack, smallest first.
	/// </summary>
	public enum PackSize
	{
		Tiny,
		Small,
		Medium
	}
}
