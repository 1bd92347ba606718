/// <summary>
/// Holds clan search input (a name, an optional location, a minimum trophy count and a flag for
/// joinable clans only), filled in through the constructor; the fields stay public and writable.
/// </summary>
public class ClanSearchParametersGUI
{
    public string clanName;
    public int? location;
    public int minimumTrophies;
    public bool onlyICanJoin;

    public ClanSearchParametersGUI(string clanName, int? location, int minimumTrophies, bool onlyICanJoin)
    {
        this.clanName = clanName;
        this.location = location;
        this.minimumTrophies = minimumTrophies;
        this.onlyICanJoin = onlyICanJoin;
    }
}
