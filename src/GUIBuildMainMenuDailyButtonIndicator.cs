/*
 * Shows the indicator only while the local user has a free spin, re-checked on each enable.
 */
using UIPro;
using UnityEngine;

public class GUIBuildMainMenuDailyButtonIndicator : MonoBehaviour
{
    public ProImage indicatorImage;

    private void UpdateIndicatorVisiblity()
    {
        indicatorImage.gameObject.SetActive(User.LocalUser.HasFreeSpin());
    }

    private void OnEnable()
    {
        UpdateIndicatorVisiblity();
    }
}
