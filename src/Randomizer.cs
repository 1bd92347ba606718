/*
 * Serves floats from one shared table of 1000 Unity random values, with a separate cursor for each
 * owner object. Each owner therefore reads the same sequence from its start, however much other
 * owners draw. RefreshRandomTab or ForceRefreshRandomTab must run before any draw, and both reset
 * every cursor. The range and vector helpers all draw through GetRandomVal.
 */
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.Assertions;

public static class Randomizer
{
    private static float[] randomTab;
    private static Dictionary<object,int> randomTabIndexes;

    public const int randomTabSize = 1000;

	public static float[] RandomTab
	{
		get
		{
			return randomTab;
		}
	}
    
    public static void RefreshRandomTab()
    {
        randomTab = new float[randomTabSize];
        randomTabIndexes = new Dictionary<object, int>();
        for(int i = 0;i<randomTabSize;i++)
        {
            randomTab[i] = UnityEngine.Random.value;
        }
    }

	public static void ForceRefreshRandomTab(float[] tab)
	{
		randomTab = tab;
		randomTabIndexes = new Dictionary<object, int>();
	}

    /// <summary>
    /// A new owner starts at -1, so its first value is randomTab[0]. Each cursor wraps to 0 after
    /// the last entry.
    /// </summary>
    public static float GetRandomVal(object usingObject)
    {
        int index = -1;
        if (!randomTabIndexes.TryGetValue(usingObject, out index)) index = -1;
        index = (index + 1) % (randomTab.Length);
        randomTabIndexes[usingObject] = index;
        return randomTab[index];
    }

    public static float GetRandomValWithNegative(object usingObject)
    {
        // Stretches the value from 0..1 to -1..1, for example 0.25 becomes -0.5.
        return (GetRandomVal(usingObject) * 2) - 1;
    }

    public static float GetRandomRange(float min, float max, object usingObject)
    {
        float rand = GetRandomVal(usingObject);
        return (max - min) * rand + min;
    }

    /// <summary>
    /// Maps the value onto min..max inclusive, for example min 0, max 4 and rand 0.5 give
    /// floor(5*0.5) = 2. When rand is exactly 1 the formula would reach max+1, so max is returned
    /// directly instead.
    /// </summary>
    public static int GetRandomRange(int min, int max, object usingObject)
    {
        float rand = GetRandomVal(usingObject);
        if(rand == 1)
            return max;
        max++;
        return Mathf.FloorToInt((max - min) * rand) + min;
    }

    public static Vector2 GetRandomVec2(object usingObject)
    {
        // Each component draws separately, so one vector advances the owner's cursor by two, or by
        // three in GetRandomVec3.
        return new Vector2(GetRandomValWithNegative(usingObject), GetRandomValWithNegative(usingObject));
    }

    public static Vector3 GetRandomVec3(object usingObject)
    {
        return new Vector3(GetRandomValWithNegative(usingObject), GetRandomValWithNegative(usingObject), GetRandomValWithNegative(usingObject));
    }
}
