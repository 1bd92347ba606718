using System;
using UnityEngine;

/// <summary>
/// Inspector hint: the field is a set of flags of the given enum, shown as a mask to tick.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public class BitMask : PropertyAttribute
{
	public Type propType;
	public bool showEverything;
	public bool showNothing;

	public BitMask(Type propType, bool showEverything, bool showNothing)
	{
		this.propType = propType;
		this.showEverything = showEverything;
		this.showNothing = showNothing;
	}
}
