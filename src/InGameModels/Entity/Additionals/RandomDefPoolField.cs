/*
 * Editor-side pool entry that pairs a count with a 0–1 value and converts into a RandomPoolField.
 */
using UnityEngine;

namespace InGameModels.Entity.Additionals
{
    [System.Serializable]
    public class RandomDefPoolField
    {
        public int count;
        /// <summary>
        /// The 0-1 slider's value, turned into a percentage by ToRandomPoolField.
        /// </summary>
        [Range(0, 1)]
        public float val;

        public RandomDefPoolField()
        {

        }

        public RandomPoolField ToRandomPoolField()
        {
            // The value is rounded up, so 0.123 becomes 12.3 and then 13, and a slider value of 1
            // gives 100.
            return new RandomPoolField
            {
                count = count,
                val = Mathf.CeilToInt(val * 100.0f),
            };
        }
    }
}
