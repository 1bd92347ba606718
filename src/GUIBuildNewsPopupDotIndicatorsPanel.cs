/*
 * Collects the dot indicator children once in Awake and keeps at most one of them active at a
 * time. SetActive deactivates the previously active dot before activating the dot at the given
 * index, which must be within the list. The popup separately shows or hides the dots' GameObjects
 * to match the page count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIBuildNewsPopupDotIndicatorsPanel : MonoBehaviour
{
    public List<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator> DotIndicatorsList
    {
        get { return this.dotIndicatorsList; }
    }

    private readonly List<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator> dotIndicatorsList = new List<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator>();

    private GUIBuildNewsPopupDotIndicatorsPanelDotIndicator currentActive;

    void GetDotIndicatorsFromChildren()
    {
        dotIndicatorsList.Clear();
        dotIndicatorsList.AddRange(transform.GetComponentsInChildren<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator>());
    }

    void Awake()
    {
        GetDotIndicatorsFromChildren();
    }

    public void SetActive(int index)
    {
        if (currentActive != null)
        {
            currentActive.Deactivate();
        }

        currentActive = dotIndicatorsList[index];
        currentActive.Activate();
    }
}
