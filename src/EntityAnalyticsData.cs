using Core.Enums;
using Core.InGameModels;

/// <summary>
/// Combat tally of one entity in a match (or, summed, of one card package): spawns, deaths, kills
/// and damage dealt and received, split into units and buildings.
/// </summary>
public class EntityAnalyticsData
{
	public Entity entity;

	public Rarity rarity;
	public CardCategory cardCategory;

	public int spawns = 0;
	public int deaths = 0;

	public int buildingKills = 0;
	public int unitsKills = 0;

	public float dmgToUnits = 0;
	public float dmgToBuildings = 0;
	public float dmgFromUnits = 0;
	public float dmgFromBuildings = 0;

	/// <summary>
	/// Damage dealt to units and buildings together.
	/// </summary>
	public float DmgDone
	{
		get { return dmgToUnits + dmgToBuildings; }
	}

	/// <summary>
	/// Damage received from units and buildings together.
	/// </summary>
	public float DmgRecv
	{
		get { return dmgFromUnits + dmgFromBuildings; }
	}
}
