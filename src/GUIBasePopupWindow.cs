/*
 * Base for popup windows: Show and Hide record a priority and hand the window to PopupManager,
 * while SilentShow and SilentHide do the actual showing and hiding through the base view model.
 * The silent pair also raises GUICommon's popup show and hide callbacks. It turns PlayerHUD
 * buttons off while the popup is shown and back on when it is hidden. On destruction the window
 * reports itself to PopupManager when one exists.
 */
using UnityEngine;

public abstract class GUIBasePopupWindow : GUIViewModel
{
    [EnumFlag]
    [SerializeField]
    private PopupTargetView popupTargetView;
    public PopupTargetView PopupTargetView
    {
        // Zero (no flag chosen in the inspector) or a negative value falls back to GUICommon.
        get { return popupTargetView > 0 ? popupTargetView : global::PopupTargetView.GUICommon; }
    }
    public PopupType popupType;

    private PopupPriority priority;
    public PopupPriority Priority
    {
        get { return priority; }
    }

    protected override void OnDestroy()
    {
        if (PopupManager.instance != null)
        {
            PopupManager.instance.OnPopupDestroyed(this);
        }

        base.OnDestroy();
    }

    public override void Show()
    {
        // Priority is stored before the manager call, so Priority already reads Normal while
        // PopupManager handles the request.
        priority = PopupPriority.Normal;
        PopupManager.instance.Show(this, PopupPriority.Normal);
    }
    public void Show(PopupPriority priority)
    {
        this.priority = priority;
        PopupManager.instance.Show(this, priority);
    }

    public override void Hide()
    {
        PopupManager.instance.Hide(this);
    }

    /// <summary>
    /// Use instead of show for example in Popup Manager
    /// </summary>
    public virtual void SilentShow()
    {
        base.Show();

        if (GUICommon.instance != null)
        {
            if (GUICommon.instance.onPopupShow != null)
            {
                GUICommon.instance.onPopupShow(this);
            }
        }
        else
        {
            Debug.LogError("GUICommon.instance is null in GUIBasePopupWindow Show()!", this);
        }

        // PlayerHUD is tested through Unity's object truthiness, so a destroyed HUD counts as
        // missing and only logs an error.
        if (PlayerHUD.instance)
        {
            PlayerHUD.instance.AreButtonsEnabled = false;
        }
        else
        {
            Debug.LogError("PlayerHUD.instance is null in GUIBasePopupWindow Show()!", this);
        }
    }

    /// <summary>
    /// Use instead of hide for example in Popup Manager
    /// </summary>
    public virtual void SilentHide()
    {
        base.Hide();

        if (GUICommon.instance != null)
        {
            if (GUICommon.instance.onPopupHide != null)
            {
                GUICommon.instance.onPopupHide(this);
            }
        }
        else
        {
            Debug.LogError("GUICommon.instance is null in GUIBasePopupWindow Hide()!", this);
        }

        if (PlayerHUD.instance)
        {
            PlayerHUD.instance.AreButtonsEnabled = true;
        }
        else
        {
            Debug.LogError("PlayerHUD.instance is null in GUIBasePopupWindow Hide()!", this);
        }
    }
}
