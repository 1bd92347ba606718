/*
 * Single-colour version of the colour panel. It steps through the inherited colors list, tints
 * colorImage with the current entry and shows a one-based counter. Prepare starts at the data
 * model's Index, and OnSelectionChanged reports that index to the parent with -1 as the secondary
 * index.
 */
using System;
using UIPro;
using UnityEngine;

public class GUIBuildClanMenuEditAvatarPanelElementSingleColorsListPanel : GUIBuildClanMenuEditAvatarPanelElementColorsListPanel
{
    public ProImage colorImage;

    int currentColorIndex;

    GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel dataModel;

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = (GUIBuildClanMenuEditAvatarPanelElementColorsListPanelDataModel)dataModel;

        // Index must lie in 0 to colors.Count-1 for the lookup in UpdateView.
        currentColorIndex = this.dataModel.Index;
    }

    public override void UpdateView()
    {
        base.UpdateView();

        colorImage.color = colors[currentColorIndex].FromHexToColor();
        // For example, index 0 of 12 colours shows 1/12.
        numberText.text = string.Format("{0}/{1}", currentColorIndex + 1, colors.Count);
    }

    protected override void OnSelectionChanged()
    {
        parent.SelectColor(dataModel.ColorType, currentColorIndex, -1);
    }

    public void OnPreviousButtonClick()
    {
        if (colors.Count == 1)
        {
            return;
        }

        // Wraps from the first colour to the last, and next wraps from the last to the first.
        if (currentColorIndex == 0)
        {
            currentColorIndex = colors.Count - 1;
        }
        else
        {
            currentColorIndex--;
        }

        UpdateView();
    }

    public void OnNextButtonClick()
    {
        if (colors.Count == 1)
        {
            return;
        }

        if (currentColorIndex == colors.Count - 1)
        {
            currentColorIndex = 0;
        }
        else
        {
            currentColorIndex++;
        }

        UpdateView();
    }

    public override void SelectRandom()
    {
        currentColorIndex = UnityEngine.Random.Range(0, colors.Count);
        UpdateView();
    }
}
