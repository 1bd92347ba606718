using System.Collections.Generic;
using UnityEngine;
using Core.Settings;
using ZenleRix;
using Core;

/// <summary>
/// A set of attack & defend settings sent to the server in one batch.
/// </summary>
[System.Serializable]
public class AttackAndDefendSettingsBatch
{
	public Dictionary<string, UserAttackSettings> attackSettings = new Dictionary<string, UserAttackSettings>();	// Entity package names to their attack settings
	public Dictionary<string, List<string>> deckPackageNames = new Dictionary<string, List<string>>();			// Deck package names to the entities they contain
	public Dictionary<string, EntityInstance> entityInstancesUpdates = new Dictionary<string, EntityInstance>();// Updated instance settings per entity instance (defend settings & entity slots)
	/// <summary>
	/// Left null by default, so it serializes as null unless assigned, unlike the dictionaries.
	/// </summary>
	public List<EntityInstance> defendSettingsEntities;	    // Entities to update defense for
	public int deckId = -1;

	public string ToJson()
	{
        // Any Vector2 reached from this batch is written through Vector2Converter.
        var converters = new Newtonsoft.Json.JsonConverter[] { new Vector2Converter() };
		return Newtonsoft.Json.JsonConvert.SerializeObject(this, converters);
    }
}
