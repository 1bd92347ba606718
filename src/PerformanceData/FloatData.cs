/*
 * Running float sum and count; Avg divides them, and a zero count yields NaN or infinity.
 */
using System;

namespace PerformanceData
{
	[Serializable]
	public class FloatData
	{
		public float Avg
		{
			get
			{
				return this.sumValues / this.count;
			}
		}

		public float sumValues;

		public int count;

		public bool sendSum;
	}
}
