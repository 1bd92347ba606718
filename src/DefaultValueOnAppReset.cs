using System;

/// <summary>
/// The value a static field or property of a DefaultValueOnAppResetClass gets back on an
/// application restart. Without an argument the value is null (default of a value type).
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Event, Inherited = false)]
public class DefaultValueOnAppReset : Attribute
{
	public object DefaultValue { get; private set; }

	public DefaultValueOnAppReset()
	{
		DefaultValue = null;
	}

	public DefaultValueOnAppReset(object defaultValue)
	{
		DefaultValue = defaultValue;
	}
}
