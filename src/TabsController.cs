/*
 * Registers the TabViewModels on its direct children by Type and hides them, then on SelectTab
 * highlights the matching button and swaps the visible panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabsController : MonoBehaviour
{
    private Dictionary<int, TabViewModel> tabPanels;

    public StatesGroupProButton statesGroupProButton;

    private int selectedIndex;

    private void Awake()
    {
        tabPanels = new Dictionary<int, TabViewModel>();

        for (int i = 0; i < transform.childCount; i++)
        {
            var tabViewModel = transform.GetChild(i).GetComponent<TabViewModel>();

            if (tabViewModel)
            {
                tabPanels.Add(tabViewModel.Type, tabViewModel);
                tabViewModel.Hide();
            }
        }
    }

    public void SelectTab(int index)
    {
        //SelectButton
        statesGroupProButton.SelectButton(index);
        //ShowPanelForIndex
        ShowPanel(index);
    }
    
    private void ShowPanel(int index)
    {
        // selectedIndex starts at 0, so the first call hides the tab with Type 0; both it and the
        // new index must be registered keys.
        tabPanels[selectedIndex].Hide();
        tabPanels[index].Show();
        selectedIndex = index;
    }
}
