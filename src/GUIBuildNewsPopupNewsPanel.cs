/*
 * Shows one page of news in the buttons found among this panel's children. The popup first stores
 * a list with UpdateNewsList, and nothing changes on screen until RefreshShownNews runs.
 * RefreshShownNews is called either directly or through MiddleOfChangingPanelAnimation, which also
 * re-enables the buttons disabled at the start of a page change. Each button gets a back reference
 * to this panel, and the panel gets one to the popup, so a button can check dragging and hide the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIBuildNewsPopupNewsPanel : MonoBehaviour
{
    public Animator Animator
    {
        get { return this.animator; }
    }

    public GUIBuildNewsPopup Parent
    {
        get { return this.parent; }
    }

    private List<News> newsList;

    private Animator animator;

    private GUIBuildNewsPopup parent;

    private readonly List<GUIBuildNewsPopupNewsPanelNewsButton> newsButtonsList = new List<GUIBuildNewsPopupNewsPanelNewsButton>();

    void Awake()
    {
        animator = GetComponent<Animator>();

        GetNewsButtonsInChildren();

        for (int i = 0; i < newsButtonsList.Count; i++)
        {
            newsButtonsList[i].SetParent(this);
        }
    }

    public void UpdateNewsList(List<News> newNewsList)
    {
        // Only the reference is stored, so the list is the same object held by its NewsContainer.
        newsList = newNewsList;
    }

    public void RefreshShownNews()
    {
        if (newsList.Count > newsButtonsList.Count)
        {
            Debug.LogError(string.Format("There are not enough buttons in {0} to initialize! Buttons: {1}, News: {2}",
                                        GetType().Name, newsButtonsList.Count, newsList.Count));
        }

        int newsListIndex = 0;
        // One button per news is activated and initialized, in order, and the leftover buttons are
        // hidden. For example, a page of 2 news with 5 buttons shows buttons 0 and 1.
        for (; newsListIndex < newsList.Count; newsListIndex++)
        {
            newsButtonsList[newsListIndex].gameObject.SetActive(true);
            newsButtonsList[newsListIndex].Initialize(newsList[newsListIndex]);
        }

        for (; newsListIndex < newsButtonsList.Count; newsListIndex++)
        {
            newsButtonsList[newsListIndex].gameObject.SetActive(false);
        }
    }

    public void MiddleOfChangingPanelAnimation()
    {
        RefreshShownNews();
        SetButtonsInteractable(true);
    }

    private void GetNewsButtonsInChildren()
    {
        newsButtonsList.Clear();
        newsButtonsList.AddRange(transform.GetComponentsInChildren<GUIBuildNewsPopupNewsPanelNewsButton>());
    }

    public void SetButtonsInteractable(bool value)
    {
        for (int i = 0; i < newsButtonsList.Count; i++)
        {
            newsButtonsList[i].SetInteractable(value);
        }
    }

    public void SetParent(GUIBuildNewsPopup newsPopup)
    {
        parent = newsPopup;
    }
}
