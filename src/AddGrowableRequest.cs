using Core.Settings;
using Newtonsoft.Json;

/// <summary>
/// Backend "AddGrowable": an obstacle that grew on the user's base.
/// </summary>
public class AddGrowableRequest : Request
{
	public AddGrowableRequest(BuildableEnvironmentInstance growable) : base("AddGrowable")
	{
		AddJson("growable", "json", JsonConvert.SerializeObject(growable, new Vector2Converter()));
	}
}
