using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;

/// <summary>
/// Tests on EntityCategory bit masks. A test passes when the two masks share a bit, so a tower
/// has the Building category (Towers is one of its bits) and nothing has None.
/// </summary>
public static class EntityCategoryHelper
{
	public static bool HasCategory(this Entity entity, EntityCategory categories)
	{
		return Intersects(entity.EntityCategories, categories);
	}

	public static bool Intersects(EntityCategory a, EntityCategory b)
	{
		return (a & b) != 0;
	}

	/// <summary>
	/// Combines a list of categories from the init data into one mask; a null or empty list
	/// gives None.
	/// </summary>
	public static EntityCategory ToCategories(this IEnumerable<EntityCategory> categories)
	{
		EntityCategory result = EntityCategory.None;
		if (categories != null)
		{
			foreach (EntityCategory category in categories)
			{
				result |= category;
			}
		}
		return result;
	}
}
