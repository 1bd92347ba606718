/*
 * Implements the clan avatar editor. GUIBuildClanMenuEditAvatarPanel is prepared with an avatar
 * and an optional callback; it collects the element and colour list panels under its containers,
 * inits each with itself as parent, then prepares each with the matching index from the avatar.
 * Element list panels build one entry per graphic in a fixed range, cycle through them with
 * wrap-around, and on every UpdateView push the shown choice to the parent, which applies it to
 * avatarPreview. Show disables the HUD buttons and Hide re-enables them. Saving passes
 * avatarPreview.Settings to the callback and then hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System;
using Core.Enums;
using TMPro;

/// <summary>
/// List entry that shows a single avatar layer. The preview is cleared, then only the banner,
/// pattern or sigil from its data model is set, and patterns are shown on their own. None leaves
/// the entry blank and any other type throws.
/// </summary>
public class GUIBuildClanMenuEditAvatarMenuAvatarElementPanel : UIPro.ProListElement
{
    public GUIClanAvatarController avatarController;
    private GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanel parent;
    private GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel dataModel;
    
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        this.parent = (GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanel) parent;
    }
    
    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        this.dataModel = (GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel) dataModel;
        avatarController.SetClearValues();
        switch (this.dataModel.ElementType)
        {
            case ClanAvatarElementType.None:
                break;
            case ClanAvatarElementType.Banner:
                avatarController.SetBannerIndex(this.dataModel.Index);
                break;
            case ClanAvatarElementType.Pattern:
                avatarController.SetPatternIndex(this.dataModel.Index);
                avatarController.SetShowOnlyPattern(true);
                break;
            case ClanAvatarElementType.Sigil:
                avatarController.SetSigilIndex(this.dataModel.Index);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}

/// <summary>
/// Read-only pair of layer type and graphic index describing one list entry.
/// </summary>
public class GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel : GUIDataModel
{
    private ClanAvatarElementType elementType;
    private int index;

    public GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel(ClanAvatarElementType elementType, int index)
    {
        this.elementType = elementType;
        this.index = index;
    }

    public ClanAvatarElementType ElementType => elementType;

    public int Index => index;
}

/// <summary>
/// Carousel for one avatar layer, chosen by the serialized elementType. dataModels holds the
/// entries and currentElementIndex is the zero-based position being shown.
/// </summary>
public class GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanel : GUIViewModel
{
    public GUIClanAvatarController clanAvatar;
    public TextMeshProUGUI numberText;
    public ClanAvatarElementType elementType;
    private List<GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel> dataModels;
    private int currentElementIndex;
    /// <summary>
    /// Graphic numbering starts at 1 for each layer, so a list position equals the graphic index
    /// minus 1.
    /// </summary>
    private readonly Dictionary<ClanAvatarElementType, int> avatarElementStartingIndexes = new Dictionary<ClanAvatarElementType, int>() {{ClanAvatarElementType.Banner, 1}, {ClanAvatarElementType.Pattern, 1}, {ClanAvatarElementType.Sigil, 1}};
    /// <summary>
    /// Number of graphics per layer, giving indexes 1..7 for banners, 1..12 for patterns and 1..14
    /// for sigils.
    /// </summary>
    private readonly Dictionary<ClanAvatarElementType, int> avatarElementsCount = new Dictionary<ClanAvatarElementType, int>() {{ClanAvatarElementType.Banner, 7}, {ClanAvatarElementType.Pattern, 12}, {ClanAvatarElementType.Sigil, 14}};
    private GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel dataModel;
    private GUIBuildClanMenuEditAvatarPanel parent;

    /// <summary>
    /// Draws the current entry on clanAvatar and writes a counter such as 3/7. It then reports the
    /// choice to the parent panel, so every navigation also updates the main preview. Prepare must
    /// have run to fill dataModels, and Init to set the parent.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        clanAvatar.SetClearValues();
        switch (dataModels[currentElementIndex].ElementType)
        {
            case ClanAvatarElementType.None:
                break;
            case ClanAvatarElementType.Banner:
                clanAvatar.SetBannerIndex(dataModels[currentElementIndex].Index);
                break;
            case ClanAvatarElementType.Pattern:
                clanAvatar.SetPatternIndex(dataModels[currentElementIndex].Index);
                clanAvatar.SetShowOnlyPattern(true);
                break;
            case ClanAvatarElementType.Sigil:
                clanAvatar.SetSigilIndex(dataModels[currentElementIndex].Index);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        numberText.text = string.Format("{0}/{1}", currentElementIndex + 1, dataModels.Count);
        OnSelectionChanged();
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        this.parent = (GUIBuildClanMenuEditAvatarPanel) parent;
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        this.dataModel = (GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel) dataModel;
        // Converts the saved graphic index to a list position, so banner 3 becomes 2. The index
        // must lie inside the layer's range, or the list lookup in UpdateView throws.
        currentElementIndex = this.dataModel.Index - avatarElementStartingIndexes[this.dataModel.ElementType];
        InitDataModels();
    }
    
    /// <summary>
    /// Wraps from the first entry to the last. A list with one entry does nothing.
    /// </summary>
    public void OnPreviousButtonClick()
    {
        if (dataModels.Count == 1)
        {
            return;
        }
        if (currentElementIndex == 0)
        {
            currentElementIndex = dataModels.Count - 1;
        }
        else
        {
            currentElementIndex--;
        }
        UpdateView();
    }
    
    /// <summary>
    /// Wraps from the last entry to the first: with 7 entries, position 6 goes to 0.
    /// </summary>
    public void OnNextButtonClick()
    {
        if (dataModels.Count == 1)
        {
            return;
        }

        if (currentElementIndex == dataModels.Count - 1)
        {
            currentElementIndex = 0;
        }
        else
        {
            currentElementIndex++;
        }
        UpdateView();
    }

    /// <summary>
    /// Unity's integer Random.Range excludes its maximum, so the pick falls in 0..Count-1.
    /// </summary>
    public void SelectRandom()
    {
        currentElementIndex = UnityEngine.Random.Range(0, dataModels.Count);
        UpdateView();
    }

    private void OnSelectionChanged()
    {
        parent.SelectElement(dataModels[currentElementIndex].ElementType, dataModels[currentElementIndex].Index);
    }

    /// <summary>
    /// Rebuilds the entries for the prepared layer, from its start index through start + count - 1,
    /// for example 1..7 for banners. The range comes from the data model's type, while each entry's
    /// type comes from the serialized elementType field.
    /// </summary>
    private void InitDataModels()
    {
        if (dataModels != null)
        {
            dataModels.Clear();
        }

        dataModels = new List<GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel>();
        for (var i = avatarElementStartingIndexes[dataModel.ElementType]; i < avatarElementStartingIndexes[dataModel.ElementType] + avatarElementsCount[dataModel.ElementType]; i++)
        {
            dataModels.Add(new GUIBuildClanMenuEditAvatarMenuAvatarElementPanelDataModel(elementType, i));
        }
    }
}

/// <summary>
/// Input to an element list panel: which layer it shows and the avatar's current 1-based graphic
/// index for that layer.
/// </summary>
public class GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel : GUIBuildDataModel
{
    private ClanAvatarElementType elementType;
    private int index;

    public GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel(ClanAvatarElementType elementType, int index)
    {
        this.elementType = elementType;
        this.index = index;
    }

    public ClanAvatarElementType ElementType => elementType;

    public int Index => index;
}

/// <summary>
/// Input to the editor: the avatar to start from and an optional callback. With no callback, saving
/// only hides the editor.
/// </summary>
public class GUIBuildClanMenuEditAvatarMenuDataModel : GUIBuildDataModel
{
    private ClanAvatarSettings avatarSettings;
    private Action<ClanAvatarSettings> onAvatarChangedCallback;

    public GUIBuildClanMenuEditAvatarMenuDataModel(ClanAvatarSettings avatarSettings, Action<ClanAvatarSettings> onAvatarChangedCallback = null)
    {
        this.avatarSettings = avatarSettings;
        this.onAvatarChangedCallback = onAvatarChangedCallback;
    }

    public ClanAvatarSettings AvatarSettings => avatarSettings;

    public Action<ClanAvatarSettings> OnAvatarChangedCallback => onAvatarChangedCallback;
}

/// <summary>
/// Editor window that holds the live preview. The child list panels write into avatarPreview
/// through SelectElement and SelectColor.
/// </summary>
public class GUIBuildClanMenuEditAvatarPanel : GUIViewModel
{
    public GUIClanAvatarController avatarPreview;
    public Transform panelsContainer;
    public Transform colorsPanelsContainer;
    private List<GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanel> elementsListPanels;
    private List<GUIBuildClanMenuEditAvatarPanelElementColorsListPanel> colorsListPanels;
    private GUIBuildClanMenu parent;
    private GUIBuildClanMenuEditAvatarMenuDataModel dataModel;

    private void UpdateColorsListsView()
    {
        foreach (var panel in colorsListPanels)
        {
            panel.UpdateView();
        }
    }

    private void UpdateElementsListsView()
    {
        foreach (var panel in elementsListPanels)
        {
            panel.UpdateView();
        }
    }

    #region Override methods

    /// <summary>
    /// Loads the starting avatar into the preview, then has each element and colour panel redraw,
    /// which re-applies their current choices onto the preview.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        avatarPreview.SetAvatarValues(dataModel.AvatarSettings);
        UpdateElementsListsView();
        UpdateColorsListsView();
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        this.parent = (GUIBuildClanMenu) parent;
    }

    /// <summary>
    /// The order matters: panels are fetched first, Init then gives them this panel as parent, and
    /// Prepare sets their starting index. Prepare does not redraw; UpdateView does.
    /// </summary>
    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        this.dataModel = (GUIBuildClanMenuEditAvatarMenuDataModel) dataModel;
        GetElementsListPanels();
        GetColorsListPanels();
        InitElementsLists();
        InitColorsLists();
        PrepareElementsLists();
        PrepareColorsLists();
    }

    public override void Show()
    {
        base.Show();
        
        // HUD buttons stay disabled while the editor is open and are re-enabled in Hide, which
        // saving also calls.
        PlayerHUD.instance.AreButtonsEnabled = false;
    }

    public override void Hide()
    {
        base.Hide();
        
        PlayerHUD.instance.AreButtonsEnabled = true;
    }

    #endregion
    
    /// <summary>
    /// Changes one layer of the preview only. None and unknown types log an error and leave the
    /// preview unchanged.
    /// </summary>
    public void SelectElement(ClanAvatarElementType elementType, int index)
    {
        switch (elementType)
        {
            case ClanAvatarElementType.None:
                Debug.LogError("None clanAvatarElementType in SelectElement() in GUIBuildClanMenuEditAvatarMenu!");
                break;
            case ClanAvatarElementType.Banner:
                avatarPreview.SetBannerIndex(index);
                break;
            case ClanAvatarElementType.Pattern:
                avatarPreview.SetPatternIndex(index);
                break;
            case ClanAvatarElementType.Sigil:
                avatarPreview.SetSigilIndex(index);
                break;
            default:
                Debug.LogError("Unexpected clanAvatarElementType in SelectElement() in GUIBuildClanMenuEditAvatarMenu!");
                break;
        }
    }

    /// <summary>
    /// PatternDouble sets both pattern colours at once and uses secondaryIndex for the second one,
    /// which defaults to -1 when not given. None does nothing.
    /// </summary>
    public void SelectColor(ClanAvatarElementColorType elementColorType, int index, int secondaryIndex = -1)
    {
        switch (elementColorType)
        {
            case ClanAvatarElementColorType.None:
                break;
            case ClanAvatarElementColorType.Border:
                avatarPreview.SetBorderColorIndex(index);
                break;
            case ClanAvatarElementColorType.Pattern1:
                avatarPreview.SetPatternColor1Index(index);
                break;
            case ClanAvatarElementColorType.Pattern2:
                avatarPreview.SetPatternColor2Index(index);
                break;
            case ClanAvatarElementColorType.Sigil:
                avatarPreview.SetSigilColorIndex(index);
                break;
            case ClanAvatarElementColorType.PatternDouble:
                avatarPreview.SetPatternColor1Index(index);
                avatarPreview.SetPatternColor2Index(secondaryIndex);
                break;
            default:
                Debug.LogError("Unexpected elementColorType in SelectColor() in GUIBuildClanMenuEditAvatarMenu!");
                break;
        }
    }
    
    /// <summary>
    /// Randomises every list. Element lists redraw and push their pick to the preview; colour lists
    /// run their own SelectRandom override, and the base version does nothing.
    /// </summary>
    public void OnRandomButtonClick()
    {
        foreach (var panel in elementsListPanels)
        {
            panel.SelectRandom();
        }
        foreach (var panel in colorsListPanels)
        {
            panel.SelectRandom();
        }
    }

    /// <summary>
    /// Hands the preview's current settings to the caller and hides. Because Settings is read from
    /// avatarPreview, what is saved is whatever the lists last pushed into it.
    /// </summary>
    public void OnSaveButtonClick()
    {
        if (dataModel.OnAvatarChangedCallback != null)
        {
            dataModel.OnAvatarChangedCallback.Invoke(avatarPreview.Settings);
        }

        Hide();
    }
    
    #region Private methods

    private void InitElementsLists()
    {
        foreach (var panel in elementsListPanels)
        {
            panel.Init(this);
        }
    }

    private void InitColorsLists()
    {
        foreach (var panel in colorsListPanels)
        {
            panel.Init(this);
        }
    }

    /// <summary>
    /// Each element panel starts at the avatar's graphic index for its layer. None panels are left
    /// unprepared and an unknown type throws.
    /// </summary>
    private void PrepareElementsLists()
    {
        foreach (var panel in elementsListPanels)
        {
            switch (panel.elementType)
            {
                case ClanAvatarElementType.None:
                    break;
                case ClanAvatarElementType.Banner:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel(panel.elementType, dataModel.AvatarSettings.BannerGraphicIndex));
                    break;
                case ClanAvatarElementType.Pattern:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel(panel.elementType, dataModel.AvatarSettings.PatternGraphicIndex));
                    break;
                case ClanAvatarElementType.Sigil:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanelDataModel(panel.elementType, dataModel.AvatarSettings.SigilGraphicIndex));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Colour panels start at the avatar's matching colour index. PatternDouble panels receive both
    /// pattern colours through the double-colour data model.
    /// </summary>
    private void PrepareColorsLists()
    {
        foreach (var panel in colorsListPanels)
        {
            switch (panel.elementColorType)
            {
                case ClanAvatarElementColorType.None:
                    break;
                case ClanAvatarElementColorType.Border:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel(panel.elementColorType, dataModel.AvatarSettings.BorderColorIndex));
                    break;
                case ClanAvatarElementColorType.Pattern1:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel(panel.elementColorType, dataModel.AvatarSettings.PatternColor1Index));
                    break;
                case ClanAvatarElementColorType.Pattern2:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel(panel.elementColorType, dataModel.AvatarSettings.PatternColor2Index));
                    break;
                case ClanAvatarElementColorType.Sigil:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel(panel.elementColorType, dataModel.AvatarSettings.SigilColorIndex));
                    break;
                case ClanAvatarElementColorType.PatternDouble:
                    panel.Prepare(new GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanelDataModel(panel.elementColorType, dataModel.AvatarSettings.PatternColor1Index, dataModel.AvatarSettings.PatternColor2Index));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Re-reads the panels under panelsContainer on every Prepare. GetComponentsInChildren called
    /// without arguments skips inactive objects and includes the container itself if it carries the
    /// component.
    /// </summary>
    private void GetElementsListPanels()
    {
        if (elementsListPanels != null)
        {
            elementsListPanels.Clear();
        }

        elementsListPanels = panelsContainer.GetComponentsInChildren<GUIBuildClanMenuEditAvatarMenuAvatarElementsListPanel>().ToList();
    }
    
    /// <summary>
    /// Runs the same lookup for colour panels under colorsPanelsContainer.
    /// </summary>
    private void GetColorsListPanels()
    {
        if (colorsListPanels != null)
        {
            colorsListPanels.Clear();
        }

        colorsListPanels = colorsPanelsContainer.GetComponentsInChildren<GUIBuildClanMenuEditAvatarPanelElementColorsListPanel>().ToList();
    }
    
    #endregion
}

/// <summary>
/// Base for the colour choosers. Init copies InitDataManager's AvatarColors into the panel's own
/// list, and UpdateView calls OnSelectionChanged, where subclasses report their colour to the
/// parent. SelectRandom and OnSelectionChanged do nothing in this base class.
/// </summary>
public abstract class GUIBuildClanMenuEditAvatarPanelElementColorsListPanel : GUIViewModel
{
    public TextMeshProUGUI numberText;
    public ClanAvatarElementColorType elementColorType;
    protected List<string> colors;
    protected GUIBuildClanMenuEditAvatarPanel parent;

    public override void UpdateView()
    {
        base.UpdateView();
        OnSelectionChanged();
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        colors = new List<string>(Core.InitData.InitDataManager.instance.AvatarColors);
        this.parent = (GUIBuildClanMenuEditAvatarPanel) parent;
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
    }

    public virtual void SelectRandom()
    {
    }

    protected virtual void OnSelectionChanged()
    {
    }
}

/// <summary>
/// Input to a single-colour list: the colour slot and the avatar's current colour index for it.
/// </summary>
public class GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel : GUIDataModel
{
    private ClanAvatarElementColorType colorType;
    private int index;

    public GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel(ClanAvatarElementColorType colorType, int index)
    {
        this.index = index;
        this.colorType = colorType;
    }

    public ClanAvatarElementColorType ColorType => colorType;

    public int Index => index;
}
