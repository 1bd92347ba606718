/*
 * Serializable holder of float and integer sum-and-count entries, each keyed by a string.
 */
using System;
using System.Collections.Generic;

namespace PerformanceData
{
	[Serializable]
	public class AnalyticsData
	{
		public Dictionary<string, FloatData> floatDict = new Dictionary<string, FloatData>();
		public Dictionary<string, IntData> intDict = new Dictionary<string, IntData>();
	}
}
