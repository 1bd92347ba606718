/// <summary>
/// A ranking tab with no behaviour beyond what RankingTabViewModel supplies.
/// </summary>
public class GUIBuildRankingMenuLeagueTab : RankingTabViewModel
{
}
