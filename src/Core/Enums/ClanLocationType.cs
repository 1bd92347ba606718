namespace Core.Enums
{
	/// <summary>
	/// Location of a clan. The location selector lists every name (underscores shown as spaces);
	/// All is the search filter that matches any location.
	/// </summary>
	public enum ClanLocationType
	{
		All,
		Global
	}
}
