/*
 * Toggles social linking from one button. When logged in, it unlinks the account. Otherwise it
 * starts a login and shows a floating "Logging in..." notice.
 */
using UnityEngine;

public class GUIBuildSocialMenu : GUIBuildViewModel
{
    private void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnConnectButtonClick()
    {
        // With no SocialManager instance, the click does nothing.
        if (PersistentSingleton<SocialManager>.instance != null)
        {
            if (PersistentSingleton<SocialManager>.instance.IsLoggedIn)
            {
                PersistentSingleton<SocialManager>.instance.UnlinkSocialAccount();
            }
            else
            {
                PersistentSingleton<SocialManager>.instance.Login(true, true);
                FloatingText.instance.Show("Logging in...", Color.red);
            }
        }
    }
}
