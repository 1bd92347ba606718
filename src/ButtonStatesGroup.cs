using UnityEngine;

/// <summary>
/// Keeps exactly one button selected. Indices are array positions, and an index outside the array
/// deselects every button.
/// </summary>
public class ButtonStatesGroup : MonoBehaviour
{
    // References to the buttons and their states
    public ButtonStatesHelper[] buttons;

    // Current index
    private int selectedButtonIx = -1;


    // Public functions
    public void SelectButton(int ix)
    {
        selectedButtonIx = ix;

        // Every button is touched each call, so reselecting the same index reapplies its look.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == selectedButtonIx)
                buttons[i].SelectButton();
            else
                buttons[i].DeselectButton();
        }
    }

    // Unity functions
    void Start()
    {
        // SetGroup runs in Start. A click before this frame treats the button as ungrouped.
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SetGroup(this, i);
    }
}
