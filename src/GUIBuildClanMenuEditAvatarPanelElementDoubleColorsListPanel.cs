/*
 * Lets the user step through primary/secondary colour pairs for an avatar element. It previews the
 * current pair on this panel's own copy of the image material and shows a one-based position
 * counter. Init copies the configured pairs, and Prepare finds the data model's pair in that list
 * or appends it. The previous and next buttons wrap around, and OnSelectionChanged sends both
 * colour indices to the parent. Init must run before Prepare, which uses colorPairs.
 */
using System.Collections.Generic;
using UIPro;
using UnityEngine;

public class GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanel : GUIBuildClanMenuEditAvatarPanelElementColorsListPanel
{
    public ProImage colorsImage;

    protected List<Core.InitData.AvatarColorsPair> colorPairs;

    int currentPairIndex;

    GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanelDataModel dataModel;

    protected override void Awake()
    {
        base.Awake();

        // Copying the material keeps the _Color1 and _Color2 changes on this panel from reaching
        // other images that share the original material.
        colorsImage.material = new Material(colorsImage.material);
    }

    public override void UpdateView()
    {
        base.UpdateView();

        // Pairs hold indices into colors, not colours, so both indices must be valid for colors.
        colorsImage.material.SetColor("_Color1", colors[colorPairs[currentPairIndex].primaryColorIndex].FromHexToColor());
        colorsImage.material.SetColor("_Color2", colors[colorPairs[currentPairIndex].secondaryColorIndex].FromHexToColor());

        numberText.text = string.Format("{0}/{1}", currentPairIndex + 1, colorPairs.Count);
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        // Copied so that pairs appended in Prepare do not change the list held by InitDataManager.
        colorPairs = new List<Core.InitData.AvatarColorsPair>(Core.InitData.InitDataManager.instance.AvatarColorsPairs);
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = (GUIBuildClanMenuEditAvatarPanelElementDoubleColorsListPanelDataModel)dataModel;

        Core.InitData.AvatarColorsPair pair = new Core.InitData.AvatarColorsPair(this.dataModel.PrimaryColorIndex, this.dataModel.SecondaryColorIndex);
        // Contains and IndexOf depend on AvatarColorsPair's equality. A pair that is not
        // configured is appended: with 10 configured pairs it takes index 10 and the counter reads
        // 11/11.
        if (colorPairs.Contains(pair))
        {
            currentPairIndex = colorPairs.IndexOf(pair);
        }
        else
        {
            colorPairs.Add(pair);
            currentPairIndex = colorPairs.Count - 1;
        }
    }

    public void OnPreviousButtonClick()
    {
        if (colorPairs.Count == 1)
        {
            return;
        }

        // Wraps from the first pair to the last.
        if (currentPairIndex == 0)
        {
            currentPairIndex = colorPairs.Count - 1;
        }
        else
        {
            currentPairIndex--;
        }

        UpdateView();
    }

    public void OnNextButtonClick()
    {
        if (colorPairs.Count == 1)
        {
            return;
        }

        if (currentPairIndex == colorPairs.Count - 1)
        {
            currentPairIndex = 0;
        }
        else
        {
            currentPairIndex++;
        }

        UpdateView();
    }

    public override void SelectRandom()
    {
        // The int overload of Random.Range excludes the upper bound, so the result is 0 to
        // Count-1.
        currentPairIndex = Random.Range(0, colorPairs.Count);
        UpdateView();
    }

    protected override void OnSelectionChanged()
    {
        parent.SelectColor(dataModel.ColorType, colorPairs[currentPairIndex].primaryColorIndex, colorPairs[currentPairIndex].secondaryColorIndex);
    }
}
