/*
 * Read-only input for the double-colour panel: the avatar colour slot being edited and its current
 * primary and secondary colour indices, which the panel looks up together as one pair in its pair
 * list.
 */
using Core.Enums;


public class GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanelDataModel : GUIDataModel
{
    ClanAvatarElementColorType colorType;

    int primaryColorIndex;

    int secondaryColorIndex;

    public GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanelDataModel(ClanAvatarElementColorType colorType, int primaryColorIndex, int secondaryColorIndex)
    {
        this.primaryColorIndex = primaryColorIndex;
        this.secondaryColorIndex = secondaryColorIndex;
        this.colorType = colorType;
    }

    public ClanAvatarElementColorType ColorType
    {
        get { return colorType; }
    }

    public int PrimaryColorIndex
    {
        get { return primaryColorIndex; }
    }

    public int SecondaryColorIndex
    {
        get { return secondaryColorIndex; }
    }
}
