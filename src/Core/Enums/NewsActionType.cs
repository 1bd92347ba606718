namespace Core.Enums
{
	/// <summary>
	/// Action of a news entry (News.actionType). It is only carried along with the news data;
	/// no code reads a particular value, so it names none.
	/// </summary>
	public enum NewsActionType
	{
	}
}
