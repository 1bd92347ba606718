/*
 * Running integer sum and count; Avg converts both to float before dividing, so a sum of 7 over a
 * count of 2 gives 3.5.
 */
using System;

namespace PerformanceData
{
	[Serializable]
	public class IntData
	{
		public float Avg
		{
			get
			{
				return (float)this.sumValues / (float)this.count;
			}
		}

		public int sumValues;

		public int count;

		public bool sendSum;
	}
}
