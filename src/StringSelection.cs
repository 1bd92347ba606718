using System;
using UnityEngine;

/// <summary>
/// Inspector hint: the string field holds a code name, picked from the kinds of code names given.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true)]
public class StringSelection : PropertyAttribute
{
	public StringSelectionType selectionType;

	public StringSelection(StringSelectionType selectionType)
	{
		this.selectionType = selectionType;
	}
}
