using System;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// TypeConverter for an enum, so that text keys (e.g. of a dictionary read from json) turn into
/// the enum value: a name in any case or a number. The enum type is given by the TypeConverter
/// attribute through the constructor.
/// </summary>
public class EnumTypeConverter : EnumConverter
{
	public EnumTypeConverter(Type type) : base(type)
	{
	}

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		string text = value as string;
		if (text != null)
		{
			text = text.Trim();
			long number;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return Enum.ToObject(EnumType, number);
			}

			return Enum.Parse(EnumType, text, true);
		}

		return base.ConvertFrom(context, culture, value);
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
		{
			return value.ToString();
		}

		return base.ConvertTo(context, culture, value, destinationType);
	}
}
