/// <summary>
/// The context panels (button menus opened on a list entry): on a clan member, on a ranking entry.
/// </summary>
public enum GUIContextPanelPresetType
{
	Clan,
	Ranking
}
