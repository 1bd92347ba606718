using System.Collections.Generic;
using Core.Enums;
using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "UpdateInventory": the changes of the heroes' equipment since the last update, per hero
/// package name and slot.
/// </summary>
public class UpdateInventoryRequest : Request
{
	public UpdateInventoryRequest(Dictionary<string, Dictionary<InventoryItemSlotType, User.InventoryItemAction>> changelog) : base("UpdateInventory")
	{
		AddJson("changelog", "json", JsonConvert.SerializeObject(changelog));
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
