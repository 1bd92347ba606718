/*
 * Holds a tap prompt's text and visibility for data binding, notifying listeners on every
 * assignment; hiding keeps the last text.
 */
using Foundation.Databinding;
using UnityEngine;

public class TapTextContext : ObservableBehaviour
{
  private bool isTapTextVisible;
  private string tapText;
  
  public void ShowTapText (string text)
  {
    IsTapTextVisible = true;
    TapText = text;
  }

  public void HideTapText ()
  {
    IsTapTextVisible = false;
  }

  public bool IsTapTextVisible
  {
    get 
    { 
      return isTapTextVisible;
    }
    set 
    {
      isTapTextVisible = value;
      // Notifies even when the value is unchanged, so repeated hide calls still raise events.
      NotifyProperty("IsTapTextVisible", IsTapTextVisible);
    }
  }

  public string TapText
  {
    get 
    { 
      return tapText;
    }
    set 
    {
      tapText = value;
      NotifyProperty("TapText", TapText);
    }
  }
}
