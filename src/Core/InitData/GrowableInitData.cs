/*
 * Serializable data for a growable item, extending the buildable record with skins, grow patterns
 * and their chances, a grow chance, removal costs in gold or gems, and rewards.
 */
using System;
using System.Collections.Generic;
using Core.Enums;

namespace Core.InitData {

    [Serializable]
    public class GrowableInitData : BuildableEnvironmentInitData
	{
		public List<string> skinCodeNames;

		public List<string> growPatterns;

		public List<float> growPatternsChances;

		public float growChance;

		public int removeCostInGold;

		public int removeCostInGems;

		public int expReward;

		public int goldReward;

        public int gemsReward;

		public bool isRotable;
	}
}
