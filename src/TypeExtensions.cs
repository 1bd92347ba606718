using System;

public static class TypeExtensions
{
	/// <summary>
	/// True when the type carries the attribute itself (inherited ones are not counted).
	/// </summary>
	public static bool HasAttribute<T>(this Type type) where T : Attribute
	{
		return type.GetCustomAttributes(typeof(T), false).Length > 0;
	}
}
