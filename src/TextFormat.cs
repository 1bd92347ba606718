/*
 * Formats numbers for display with digit groups separated by spaces. It also wraps text in a
 * TextMesh Pro font tag that picks a material of the default font asset.
 */
using System;
using System.Globalization;
using System.Text;
using Core.Enums;
using TMPro;
using UnityEngine;

/// <summary>
/// Format value of text
/// </summary> 
public class TextFormat
{

	/// <summary>Returns the number in K format.</summary>
	public static string Number(int number)
	{
		// sufix counts the three-digit groups after the first, e.g. 1234567 gives 2 and prints as
		// 1 234 567. It is 0 below 1000, or -1 for 0, and plain ToString is then used.
		int sufix = -1;
		for (int i = Math.Abs(number); i >= 1; i /= 1000)
			sufix++;

        if (sufix <= 0)
            return number.ToString();

		StringBuilder builder = new StringBuilder();

		string digits = Math.Abs(number).ToString();
		if (number < 0)
			builder.Append("-");
		int digitIndex;
		for (digitIndex = 0; digitIndex < digits.Length - sufix * 3; digitIndex++)
			builder.Append(digits[digitIndex]);


		for (int i = 0; i < sufix; i++)
		{
			builder.Append(" ");
			builder.Append(digits[digitIndex]);
			builder.Append(digits[digitIndex + 1]);
			builder.Append(digits[digitIndex + 2]);
			digitIndex += 3;
		}

		return builder.ToString();
	}

    /// <summary>Returns the number in K format.</summary>
    public static string Number(float number)
    {
        // Going through the float's round-trip string keeps its short decimal form, so 0.1f stays
        // 0.1 instead of 0.100000001490116.
        return Number(double.Parse(number.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
    }

    /// <summary>Returns the number in K format.</summary>
    public static string Number(double number)
    {
        // ToString uses the current culture and only '.' is looked for. The fraction text is
        // appended unchanged, e.g. 12345.5 gives 12 345.5.
        string numberString = number.ToString();
        if (!numberString.Contains("."))
            return Number((int)number);
        else
            return Number((int)number) + numberString.Substring(numberString.IndexOf("."));
    }

    private static string GetFontMaterialName(FontMaterialType fontMaterialType)
    {
        if (fontMaterialType == FontMaterialType.Default)
            return TMP_Settings.defaultFontAsset.name + "_default";
        else
            return TMP_Settings.defaultFontAsset.name + "_" + fontMaterialType.ToString();
    }

    /// <summary>
    /// Gives &lt;font="F" material="F_default"&gt;text&lt;/font&gt; for Default, where F is the
    /// default font asset's name.
    /// </summary>
    public static string GetTextmeshStringWithCustomFontMaterial(string text, FontMaterialType fontMaterialType)
    {
        return "<font=\"" + TMP_Settings.defaultFontAsset.name + "\" material=\"" + GetFontMaterialName(fontMaterialType) + "\">" + text + "</font>";
    }
}
