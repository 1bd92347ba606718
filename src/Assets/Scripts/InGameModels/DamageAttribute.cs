/*
 * Bit flags for damage that combine with OR, e.g. Undodgable | OverTime = 6.
 */
using System;

namespace Assets.Scripts.InGameModels
{
	[Flags]
	public enum DamageAttribute
    {
		None = 1,
		Undodgable = 2,
		OverTime = 4,
	}
}
