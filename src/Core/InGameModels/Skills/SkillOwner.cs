using Core.Enums;
using UnityEngine;

namespace Core.InGameModels.Skills
{
	/// <summary>
	/// Whatever owns and uses skills, and is named as the source of hits, heals and boosts (an
	/// Entity).
	/// </summary>
	public interface SkillOwner
	{
		Team Team { get; }

		Player Player { get; }

		SkillOwnerType OwnerType { get; }

		Transform Trans { get; }

		string CodeName { get; }

		/// <summary>
		/// The owner types under the name the health bars use.
		/// </summary>
		public static class OwnerTypeEnum
		{
			public const SkillOwnerType Entity = SkillOwnerType.Entity;
		}
	}
}
