/*
 * Declares an empty data model deriving from GUIDataModel, with no members.
 */
using Core.InitData;

public class GUIBuildAchievementMenuDataModel : GUIDataModel
{
    
}
