/*
 * Holds two slider values and raises a data-binding change notification for each on every
 * assignment, even when the value is unchanged.
 */
using Foundation.Databinding;
using UnityEngine;

public class DoubleSlider : ObservableBehaviour
{
    private float bgSliderValue;
    public float BgSliderValue
    {
        get { return bgSliderValue; }
        set
        {
            bgSliderValue = value;
            NotifyProperty("BgSliderValue", BgSliderValue);
        }
    }

    private float fgSliderValue;
    public float FgSliderValue
    {
        get { return fgSliderValue; }
        set
        {
            fgSliderValue = value;
            NotifyProperty("FgSliderValue", FgSliderValue);
        }
    }

    /// <summary>
    /// Sets the background first, then the foreground, so listeners see two separate notifications
    /// in that order.
    /// </summary>
    public void SetValues(float bgValue, float fgValue)
    {
        BgSliderValue = bgValue;
        FgSliderValue = fgValue;
    }
}
