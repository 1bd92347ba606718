/*
 * Unity property attribute that carries an enum name and a column count that defaults to three.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
	public string enumName;
	public int columnCount = 3;
	
	public EnumFlagAttribute() { }
	
	public EnumFlagAttribute(int columnCount, string name)
	{
		enumName = name;
		this.columnCount = columnCount;
	}
}
