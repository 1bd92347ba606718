/*
 * Outdated-app popup: showing it sets the button label and nearly freezes game time, and the
 * button opens the store page for this app's bundle identifier.
 */
using UnityEngine;

public class GUICommonAppOutdated : GUIBasePopupWindow
{
    private string buttonText;

    public string ButtonText
    {
        get { return buttonText; }
        set
        {
            buttonText = value;
            NotifyProperty("ButtonText", ButtonText);
        }
    }

    public override void SilentShow()
    {
        base.SilentShow();
        ButtonText = "Go to store";

        Time.timeScale = 0.0001f;
    }

    public void OkButtonOnClick()
    {
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
    }
}
