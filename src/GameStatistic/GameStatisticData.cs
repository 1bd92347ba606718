/*
 * Keeps running totals per named statistic as a sum and a count, with float and int values in
 * separate dictionaries keyed by name.
 */
using System;
using System.Collections.Generic;

namespace GameStatistic
{
    [Serializable]
    public class GameStatisticData
    {
        public Dictionary<string, FloatData> floatDict = new Dictionary<string, FloatData>();
        public Dictionary<string, IntData> intDict = new Dictionary<string, IntData>();
    }

    [Serializable]
    public class FloatData
    {
        public float sumValues = 0f;
        public int count = 0;

        public float Avg
        {
            // With count zero the float division does not throw: a zero sum gives NaN.
            get { return sumValues / count; }
        }
    }

    [Serializable]
    public class IntData
    {
        public int sumValues = 0;
        public int count = 0;

        public float Avg
        {
            get { return (float)sumValues / (float)count; }
        }
    }
}
