using System;

/// <summary>
/// Marks a static method that plays a game flow state under the given path; the method gets the
/// callback to call when the state is finished.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class GameFlowStateCreateMethod : Attribute
{
	public string Path { get; private set; }

	public GameFlowStateCreateMethod(string path)
	{
		Path = path;
	}
}
