/*
 * Keeps one StatesHelperProButton selected out of a list: in Start each button learns its index,
 * and SelectButton selects that index, deselects the rest and reports the choice through
 * onButtonSelected.
 */
using UnityEngine;

public class StatesGroupProButton : MonoBehaviour
{
    // references to the buttons and their states
    public StatesHelperProButton[] buttons;

    // current index
    private int selectedButtonIx = -1;

    public System.Action<int> onButtonSelected;

    // public
    public void SelectButton(int ix)
    {
        selectedButtonIx = ix;

        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == selectedButtonIx)
            {
                buttons[i].SelectButton();
                // The callback fires only when ix matches a button, so an out-of-range index
                // deselects all without reporting.
                if (onButtonSelected != null) {
                    onButtonSelected(ix);
                }
            }
            else
                buttons[i].DeselectButton();
        }
    }

    // unity
    void Start()
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SetGroup(this, i);
    }
}
