/// <summary>
/// Abstract base for build-screen data models, adding nothing to GUIDataModel.
/// </summary>
public abstract class GUIBuildDataModel : GUIDataModel
{
    protected GUIBuildDataModel() { }
}
