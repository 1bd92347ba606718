namespace Core.Enums
{
	/// <summary>
	/// Keys of the inputs a news entry carries (News.inputs / News.GetInput).
	/// </summary>
	public enum NewsInputType
	{
		HeaderLocCode,
		TextLocCode,
		BackgroundImage,
		ButtonImage,
		PromotionId,
		TierSpendingId
	}
}
