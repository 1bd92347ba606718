/// <summary>
/// Abstract build-screen data model that keeps the MenuController it was created for, readable
/// through SourceMenu.
/// </summary>
public abstract class GUIBuildClanMenuDataModel : GUIBuildDataModel
{
	private MenuController sourceMenu;
	public MenuController SourceMenu
	{
		get { return sourceMenu; }
	}


	protected GUIBuildClanMenuDataModel(MenuController sourceMenu)
	{
		this.sourceMenu = sourceMenu;
	}
}
