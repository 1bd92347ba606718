using System.Collections.Generic;
using Core.Enums;
using Core.InitData;

/// <summary>
/// How much the AI fears each entity category (EntityCategoryInfo.hateValue from the init data);
/// a bot hero counters the enemies it hates most first.
/// </summary>
public static class HateSystem
{
	private static readonly List<EntityCategoryInfo> infos = new List<EntityCategoryInfo>();

	public static void Initialize(List<EntityCategoryInfo> categoryInfos)
	{
		infos.Clear();
		if (categoryInfos != null)
		{
			infos.AddRange(categoryInfos);
		}
	}

	/// <summary>
	/// The highest hate value among the categories the mask shares a bit with; 0 when none does.
	/// </summary>
	public static float HateValue(EntityCategory categories)
	{
		float result = 0f;
		bool found = false;
		foreach (EntityCategoryInfo info in infos)
		{
			if (info != null && EntityCategoryHelper.Intersects(info.source, categories) && (!found || info.hateValue > result))
			{
				result = info.hateValue;
				found = true;
			}
		}
		return result;
	}
}
