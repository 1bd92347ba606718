using UnityEngine;

namespace InGameModels.Entity.Additionals
{
    [System.Serializable]
    public class RandomDefPoolField
    {
        public int count;
        /// <summary>
        /// The field is an int, so the 0-1 slider only gives 0 or 1.
        /// </summary>
        [Range(0, 1)]
        public int val;

        public RandomDefPoolField()
        {

        }

        public RandomPoolField ToRandomPoolField()
        {
            return new RandomPoolField
            {
                count = count,
                val = Mathf.CeilToInt(val * 100.0f),
            };
        }
    }
}
