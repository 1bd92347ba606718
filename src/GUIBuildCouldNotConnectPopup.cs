/*
 * Popup reporting a failed sign-in to the current social platform. Show picks its message from
 * SocialManager's platform type.
 */
using UnityEngine;

public class GUIBuildCouldNotConnectPopup : GUIBasePopupWindow
{
    private string descriptionText;
    public string DescriptionText
    {
        get { return descriptionText; }
        set { descriptionText = value; NotifyProperty("DescriptionText", DescriptionText); }
    }

    public override void Show()
    {
        base.Show();

        SocialPlatformType socialType = PersistentSingleton<SocialManager>.instance.CurrentPlatformType;
        if (socialType == SocialPlatformType.GameCenter)
        {
            DescriptionText = "Could not connect to game center";
        }
        else if (socialType == SocialPlatformType.GooglePlayGameServices)
        {
            DescriptionText = "Could not connect to Google Play";
        }
        else
        {
            // Any platform other than Game Center or Google Play gets this generic text.
            DescriptionText = "Could not connect to game service";
        }
    }

    public void OnTryAgainButtonClicked()
    {
        // Retries sign-in and closes at once without waiting for the result.
        PersistentSingleton<SocialManager>.instance.Login(false, false);
        Hide();
    }

    public void OnCancelButtonClicked()
    {
        Hide();
    }

    public void OnBGClicked2()
    {
        Hide();
    }
}
