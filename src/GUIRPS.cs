using Core.Enums;

/// <summary>
/// The faction badge of a card (which factions it is strong and weak against); it shows the
/// faction set on it.
/// </summary>
public class GUIRPS : GUIViewModel
{
	private EntityFraction faction;

	public EntityFraction Faction
	{
		get { return faction; }
		private set
		{
			faction = value;
			NotifyProperty("Faction", Faction);
		}
	}

	public void SetFaction(EntityFraction faction)
	{
		Faction = faction;
	}

	/// <summary>
	/// Sets the faction and shows the badge.
	/// </summary>
	public void ShowFaction(EntityFraction faction)
	{
		SetFaction(faction);
		Show();
	}
}
