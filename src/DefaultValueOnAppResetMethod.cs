using System;

/// <summary>
/// A static method of a DefaultValueOnAppResetClass that an application restart calls.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class DefaultValueOnAppResetMethod : Attribute
{
}
