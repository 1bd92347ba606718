/*
 * Font material kinds, of which Default is the only one.
 */
namespace Core.Enums
{
	public enum FontMaterialType
	{
		Default
	}
}
