/// <summary>
/// Kind of a GrowablePattern.
/// </summary>
public enum GrowablePatternType
{
	Curved
}
