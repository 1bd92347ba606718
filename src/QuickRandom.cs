/*
 * Keeps integer tables for each owner object and data type, and hands their values out in cyclic
 * order so that repeated draws replay a fixed sequence. A table is stored by SetPool, either
 * directly or through the step, range or shuffled-field generators, and GetRandomVal then walks
 * through it. Reading before any table exists logs a warning and returns 0. The tables live in
 * static dictionaries keyed by RandomPoolKey, and ClearRandomTabs drops all of them.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;

public static class RandomPool
{
    static Dictionary<RandomPoolKey, int> randomTabIndexes = new Dictionary<RandomPoolKey, int>();
    /// <summary>
    /// This dictionary and the index dictionary above always gain and lose keys together, because
    /// SetPool writes both and ClearRandomTabs clears both.
    /// </summary>
    static Dictionary<RandomPoolKey, int[]> randomTabs = new Dictionary<RandomPoolKey, int[]>();

    public static void ClearRandomTabs()
    {
        randomTabIndexes.Clear();
        randomTabs.Clear();
    }

    /// <summary>
    /// SetPool leaves the cursor at 0 and this method advances it before reading, so the first
    /// value returned is table[1], then table[2], wrapping to table[0] after the last. A
    /// one-element table always yields its only value, and an empty one divides by zero.
    /// </summary>
    public static int GetRandomVal(object usingObject, RandomPoolDataType dataType)
    {
        RandomPoolKey key = new RandomPoolKey(usingObject, dataType);
        int index = -1;
        if (!randomTabIndexes.TryGetValue(key, out index))
        {
            Debug.LogWarning("Not generated pool table for " + usingObject + " type: " + dataType);
            return 0;
        }
        int[] table = randomTabs[key];
        index = (index + 1) % table.Length;
        randomTabIndexes[key] = index;
        return table[index];
    }

    /// <summary>
    /// Advances the cursor without returning a value. For example, index 3, offset 5 and length 6
    /// give (3+5)%6 = 2, so the next GetRandomVal returns table[3].
    /// </summary>
    public static void SetRandomValOffset(object usingObject, RandomPoolDataType dataType,int offset)
    {
        RandomPoolKey key = new RandomPoolKey(usingObject, dataType);
        int index = -1;
        if (!randomTabIndexes.TryGetValue(key, out index))
        {
            Debug.LogWarning("Not generated pool table for " + usingObject + " type: " + dataType);
            return;
        }
        int[] table = randomTabs[key];
        index = (index + offset) % table.Length;
        randomTabIndexes[key] = index;
    }

    /// <summary>
    /// Fills an arithmetic sequence, for example startVal 10, step 5 and valuesCount 3 give {10,
    /// 15, 20}.
    /// </summary>
    public static void GeneratePoolByStep(object usingObject,RandomPoolDataType dataType, int valuesCount, int startVal, int step)
    {
        int[] vals = new int[valuesCount];
        int val = startVal;
        for(int i = 0; i < valuesCount; i++)
        {
            vals[i] = val;
            val += step;
        }
        SetPool(usingObject, dataType, vals);
    }

    public static void GeneratePoolByRange(object usingObject, RandomPoolDataType dataType, int valuesCount, int minVal, int maxVal)
    {
        int[] vals = new int[valuesCount];
        int val = minVal;
        // The step is divided as integers and truncates, so the last value can fall short of
        // maxVal: 0 to 10 over 4 values gives step 3 and {0, 3, 6, 9}. valuesCount must be at
        // least 2 to keep the divisor nonzero.
        int step = (maxVal - minVal) / (valuesCount - 1);
        for (int i = 0; i < valuesCount; i++)
        {
            vals[i] = val;
            val += step;    
        }
        SetPool(usingObject, dataType, vals);
    }

    /// <summary>
    /// Replaces any existing table for the same key and rewinds its cursor to 0. The array is
    /// stored as passed, so later writes to it show through.
    /// </summary>
    public static void SetPool(object usingObject, RandomPoolDataType dataType, int[] vals)
    {
        RandomPoolKey key = new RandomPoolKey(usingObject, dataType);
        randomTabs[key] = vals;
        randomTabIndexes[key] = 0;
    }
    

    /// <summary>
    /// Builds rangesCount rounds, each a shuffled arrangement of every value listed in fields. For
    /// example, fields {count 2, val 7} and {count 1, val 9} with rangesCount 2 give six values,
    /// with each round holding 7, 7 and 9 in some order.
    /// </summary>
    public static void GeneratePool(object usingObject,RandomPoolDataType dataType,List<RandomPoolField> fields,int rangesCount)
    {
        int poolSize = 0;
        foreach(RandomPoolField field in fields)
        {
            poolSize+=field.count;
        }
        // altSize is the length of one round, and poolSize is then scaled up to the total length
        // across all rounds.
        int altSize = poolSize;
        poolSize*=rangesCount;
        int[] vals = new int[poolSize];
        int[] altVals = new int[altSize];
        bool[] used = new bool[altSize];
        int cnt = 0;
        foreach(RandomPoolField field in fields)
        {
            for(int i = 0;i<field.count;i++)
            {
                altVals[cnt++] = field.val;
            }
        }
        int index = 0;
        for(int pos = 0;pos < rangesCount;pos++)
        {
            for(int i = 0;i<altSize;i++)
            {
                // The start offsets come from Randomizer under the same owner, so they advance
                // that owner's cursor. The j loop probes forward to the first unused slot, and one
                // is always found because only i slots are used so far.
                int toupdate = Randomizer.GetRandomRange(0, altSize - 1, usingObject); 
                for(int j = 0;j<altSize;j++)
                {
                    int test = (i + j + toupdate)%altSize;
                    if(!used[test])
                    {
                        used[test] = true;
                        vals[index++] = altVals[test];
                        break;
                    }
                }
            }
            // Clearing the flags lets the next round draw every slot again.
            for (int i = 0; i < used.Length; i++)
            {
                used[i] = false;
            }
        }

        // An Entity owner receives the finished values before they are stored as its pool.
        Entity e = usingObject as Entity;
        if (e != null)
        {
            e.OnGeneratePoolCallBack(dataType, vals);
        }

        SetPool(usingObject,dataType,vals);
    }
}

[Serializable]
public class RandomPoolField
{
    public int count;
    public int val;
}

/// <summary>
/// Dictionary key that pairs an owner object with a data type.
/// </summary>
public class RandomPoolKey
{
    public object obj;
    public RandomPoolDataType type;

    public RandomPoolKey(object obj,RandomPoolDataType type)
    {
        this.obj = obj;
        this.type = type;
    }

    public override int GetHashCode()
    {
        // A null owner throws here, so every pool needs a non-null owner.
        return obj.GetHashCode() ^ type.GetHashCode();
    }

    public override bool Equals(object nextObj)
    {
        RandomPoolKey otherRPK = nextObj as RandomPoolKey;
        if (otherRPK == null) return false;
        // Owners are compared with == on object, which matches only the same instance, so two
        // distinct but equal objects keep separate tables.
        return (this.obj == otherRPK.obj && this.type == otherRPK.type);
    }
}
