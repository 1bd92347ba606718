/// <summary>
/// One entry of ProMenuController's navigation history: the menu and the data model it was opened
/// with (null when it was opened without one).
/// </summary>
public class MenuViewModelWithDataModel
{
	private readonly MenuViewModel menuViewModel;
	private readonly GUIBuildDataModel dataModel;

	public MenuViewModelWithDataModel(MenuViewModel menuViewModel, GUIBuildDataModel dataModel)
	{
		this.menuViewModel = menuViewModel;
		this.dataModel = dataModel;
	}

	public MenuViewModel MenuViewModel
	{
		get { return menuViewModel; }
	}

	public GUIBuildDataModel DataModel
	{
		get { return dataModel; }
	}
}
