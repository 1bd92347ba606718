using System;

/// <summary>
/// Marks an enum that the backend's database stores too, so its names and order have to stay in
/// step with the backend.
/// </summary>
[AttributeUsage(AttributeTargets.Enum, Inherited = false)]
public class MongoEnumAttribute : Attribute
{
}
