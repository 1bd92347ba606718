public static class FloatExtensions
{
	/// <summary>
	/// True when the value lies between the two bounds, bounds included, in either order.
	/// </summary>
	public static bool IsBetween(this float value, float bound1, float bound2)
	{
		return ZenleRix.MathSupport.IsBetween(value, bound1, bound2);
	}
}
