/*
 * Empties the builder by setting its length to zero and returns it for chaining.
 */
using System.Text;

public static class StringBuilderExtensions
{
	public static StringBuilder Clear(this StringBuilder sb) {
		sb.Length = 0;
		return sb;
	}
}
