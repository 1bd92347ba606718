using System;
using Core.InitData;

namespace Core.Enums
{
	/// <summary>
	/// Rarity helpers. A card code name carries its rarity as the letter after the underscore
	/// ("Archery_cCard" is Common); each rarity has its own first letter.
	/// </summary>
	public static class RarityExtension
	{
		/// <summary>
		/// The rarity's colour for card particles.
		/// </summary>
		public static UnityEngine.Color ConvertForParticles(this Rarity rarity)
		{
			return RarityToColor.ConvertForParticles(rarity);
		}

		public static char ToLetter(this Rarity rarity)
		{
			return char.ToLowerInvariant(rarity.ToString()[0]);
		}

		/// <summary>
		/// The rarity whose name starts with the letter, in either case.
		/// </summary>
		public static Rarity ToRarity(this char letter)
		{
			char upper = char.ToUpperInvariant(letter);
			foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
			{
				if (rarity.ToString()[0] == upper)
				{
					return rarity;
				}
			}
			throw new ArgumentException("No rarity has the letter " + letter);
		}

		/// <summary>
		/// The rarity of a one-letter string ("c", "L"...) or of a rarity name.
		/// </summary>
		public static Rarity ToRarity(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentException("No rarity in an empty string");
			}
			if (value.Length == 1)
			{
				return value[0].ToRarity();
			}
			return (Rarity)Enum.Parse(typeof(Rarity), value, true);
		}

		/// <summary>
		/// The player experience earned for a card that reaches toRarity from fromRarity: the sum
		/// of the rarities' expRewardForPlayer (init data xpCardCosts) between the two, each end
		/// counted only when its flag is set. A new card counts from Common inclusive.
		/// </summary>
		public static int CalculatePlayerExpReward(Rarity fromRarity, bool includeFrom, Rarity toRarity, bool includeTo)
		{
			int reward = 0;
			foreach (XpCardCostInitData cost in InitDataManager.instance.XpCardCosts)
			{
				bool afterFrom = cost.rarity > fromRarity || (includeFrom && cost.rarity == fromRarity);
				bool beforeTo = cost.rarity < toRarity || (includeTo && cost.rarity == toRarity);
				if (afterFrom && beforeTo)
				{
					reward += cost.expRewardForPlayer;
				}
			}
			return reward;
		}
	}
}
