using System;

/// <summary>
/// Marks a class whose static members BackendServices puts back on an application restart: fields
/// and properties tagged DefaultValueOnAppReset, static events, and methods tagged
/// DefaultValueOnAppResetMethod.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public class DefaultValueOnAppResetClass : Attribute
{
}
