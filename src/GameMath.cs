/*
 * Displayed values truncate toward zero, so 3.7 shows 3 and −1.5 shows −1. Cost values round up,
 * so 3.2 costs 4.
 */
using UnityEngine;

public class GameMath
{
	public static int ManaAndHealthDisplayed(float mana)
	{
		return (int)(mana);
	}

	public static int ExperienceDisplayed(float experience)
	{
		return (int)(experience);
	}

	public static int TrophiesDisplayed(float rank)
	{
		return (int)(rank);
	}

	public static int GemsDisplayed(float gems)
	{
		return (int)(gems);
	}

	public static int GoldDisplayed(float gold)
	{
		return (int) gold;
	}

	public static int ManaAndHealthCost(float mana)
	{
		return Mathf.CeilToInt(mana);
	}

	public static int ExperienceCost(float experience)
	{
		return Mathf.CeilToInt(experience);
	}

	public static int TrophiesCost(float rank)
	{
		return Mathf.CeilToInt(rank);
	}

	public static int GemsCost(float gems)
	{
		return Mathf.CeilToInt(gems);
	}

	public static int GoldCost(float gold)
	{
		return Mathf.CeilToInt( gold);
	}

	/// <summary>
	/// Rounds to a number of decimal places. For 1.2345 at precision 2 the scale is 100, giving
	/// 123.45, then 123, then 1.23. A negative precision logs an error and returns amount
	/// unchanged.
	/// </summary>
	public static float RoundFloat(float amount, int precision)
	{
		if (precision < 0)
		{
			Debug.LogError("Precision in RoundFloat can't be less than 0!");
			return amount;
		}
		int scale = (int)Mathf.Pow(10f, precision);
		float scaled = amount * scale;
		int rounded = Mathf.RoundToInt(scaled);
		return (float)rounded / (float)scale;
	}
}
